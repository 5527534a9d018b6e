/*
 * Sequential, 4-byte-packed struct of IPv6 packet counters after a magic and version pair, 28
 * bytes in all.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIPv6GeneralStats
    {
        public UInt32 magic;
        public UInt32 version;

        public UInt32 packetCount;

        public UInt32 packetsInEthFramesCount;
        public UInt32 packetsInIeee80211FramesCount;
        public UInt32 packetsInLinuxCookedFramesCount;

        public UInt32 packetCountWithIpOptions;
    };
}
