/*
 * Sequential, 4-byte-packed struct of Linux cooked frame counters, size bounds and carried IPv4
 * and IPv6 packet counts after a magic and version pair, 36 bytes in all.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendLinuxCookedGeneralStats
    {
        public UInt32 magic;
        public UInt32 version;

        public UInt32 frameCount;
        public UInt32 framesParsed;
        public UInt32 framesSkipped;

        public UInt32 minFrameSize;
        public UInt32 maxFrameSize;

        public UInt32 ipv4PacketCount;
        public UInt32 ipv6PacketCount;
    };
}
