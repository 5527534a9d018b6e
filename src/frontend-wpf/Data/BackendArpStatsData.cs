/*
 * Sequential structs packed to 4 bytes that mirror backend records for ARP address mappings and
 * ARP counters. Each starts with a magic and version pair, and mfg is an inline 256-byte ANSI
 * buffer holding at most 255 characters.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendArpAddressMapping
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt64 macAddr;
        public UInt32 ipv4Addr;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string mfg;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendArpGeneralStats
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 packetCount;

        public UInt32 requestPacketCount;
        public UInt32 replyPacketCount;
        public UInt32 rarpPacketCount;
    };
}
