/*
 * Sequential, 4-byte-packed structs mirroring backend IPv4 statistics: overall packet counters,
 * counters for traffic between an address pair, and per-address sent and received counters. Each
 * starts with a magic and version pair.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIPv4GeneralStats
    {
        public UInt32 magic;
        public UInt32 version;

        public UInt32 packetCount;

        public UInt32 packetsInEthFramesCount;
        public UInt32 packetsInIeee80211FramesCount;
        public UInt32 packetsInLinuxCookedFramesCount;

        public UInt32 packetCountWrongChecksum;
        public UInt32 packetCountDontFrag;
        public UInt32 packetCountFrags;
        public UInt32 packetCountWithIpOptions;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIPv4InterAddrGeneralStats
    {
        public UInt32 magic;
        public UInt32 version;

        public UInt32 ipv4PacketCount;
        public UInt32 tcpPktsExchanged;
        public UInt32 udpPktsExchanged;
        public UInt32 icmpv4PacketsExchanged;

        /// <summary>
        /// Packet counts are 32-bit, while traffic totals are 64-bit. Six 32-bit fields end at
        /// offset 24, so the four 64-bit fields sit at 24, 32, 40 and 48, giving 56 bytes.
        /// </summary>
        public UInt64 gTrafficExchanged;
        public UInt64 tcpGTrafficExchanged;
        public UInt64 udpGTrafficExchanged;
        public UInt64 icmpv4GTrafficExchanged;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIPv4PerAddrGeneralStats
    {
        public UInt32 magic;
        public UInt32 version;

        public UInt32 tcpPktsSent;
        public UInt32 tcpPktsRcvd;
        public UInt32 udpPktsSent;
        public UInt32 udpPktsRcvd;

        public UInt64 tcpGTrafficSent;
        public UInt64 tcpGTrafficRcvd;
        public UInt64 udpGTrafficSent;
        public UInt64 udpGTrafficRcvd;
    };
}
