/*
 * Sequential, 4-byte-packed structs mirroring backend Ethernet records: per-MAC counts with a
 * manufacturer string, and general frame counters. Each starts with a magic and version pair.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendEthernetAddressStats
    {
        public UInt32 magic;
        public UInt32 version;
        /// <summary>
        /// The 48-bit MAC needs a 64-bit field. It lands at offset 8, followed by count at 16 and
        /// the 256-byte mfg buffer at 20, so the struct is 276 bytes.
        /// </summary>
        public UInt64 macAddr;
        public UInt32 count;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string mfg;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendEthernetGeneralStats
    {
        public UInt32 magic;
        public UInt32 version;

        public UInt32 ethFrameCount;
        public UInt32 ethFramesParsed;
        public UInt32 ethFramesSkipped;

        public UInt32 minEthFrameSize;
        public UInt32 maxEthFrameSize;

        public UInt32 untaggedEthFrameCount;
        public UInt32 singleTaggedEthFrameCount;
        public UInt32 doubleTaggedEthFrameCount;

        public UInt32 ipv4PacketCount;
        public UInt32 ipv6PacketCount;
    };
}
