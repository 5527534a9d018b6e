using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    /// <summary>
    /// Explicit values fix the int passed for each member. Reordering members must not change them.
    /// </summary>
    public enum ePortsListType : int
    {
        sourcePorts = 0,
        destPorts = 1,
        sourceOnlyPorts = 2,
        destOnlyPorts = 3,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendTcpGeneralStats
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 packetCount;
        public UInt32 overIpv4PacketCount;
        public UInt32 overIpv6PacketCount;

        /// <summary>
        /// With Pack 4 this UInt64 sits at offset 20 with no padding. Natural 8-byte alignment
        /// would move it to 24 and shift every later field.
        /// </summary>
        public UInt64 overIpv4GrossTrafficInBytes;
        public UInt64 overIpv6GrossTrafficInBytes;

        /// <summary>
        /// The six per-link packet counts occupy offsets 36 to 56. The six UInt64 byte totals after
        /// them occupy offsets 60 to 100.
        /// </summary>
        public UInt32 packetCountOverIpv4OverEth;
        public UInt32 packetCountOverIpv4OverIeee80211;
        public UInt32 packetCountOverIpv4OverLinuxCooked;

        public UInt32 packetCountOverIpv6OverEth;
        public UInt32 packetCountOverIpv6OverIeee80211;
        public UInt32 packetCountOverIpv6OverLinuxCooked;

        public UInt64 overIpv4OverEthGrossTrafficInBytes;
        public UInt64 overIpv4OverIeee80211GrossTrafficInBytes;
        public UInt64 overIpv4OverLinuxCooked80211GrossTrafficInBytes;

        public UInt64 overIpv6OverEthGrossTrafficInBytes;
        public UInt64 overIpv6OverIeee80211GrossTrafficInBytes;
        public UInt64 overIpv6OverLinuxCooked80211GrossTrafficInBytes;

        /// <summary>
        /// The skip counters start at offset 108.
        /// </summary>
        public UInt32 overIpv4PacketSkippedNoHigherLevelPortMapping;
        public UInt32 overIpv6PacketSkippedNoHigherLevelPortMapping;
        public UInt32 overIpv4PacketSkippedUnsupported;
        public UInt32 overIpv6PacketSkippedUnsupported;
        public UInt32 overIpv4PacketSkippedUnhandled;
        public UInt32 overIpv6PacketSkippedUnhandled;

        public UInt32 fullStreamsSeen;
        public UInt32 streamsReset;

        public UInt32 tcpStreamsUnexpectedProtoFlow;

        public UInt32 tcpConnsWindowScalingOptionUsed;
        public UInt32 tcpConnsWindowScalingOptionOfferedNotUsed;
        public UInt32 tcpConnsWindowScalingOptionNotUsed;

        public UInt32 tcpConnsSackOptionUsed;
        public UInt32 tcpConnsSackOptionOfferedNotUsed;
        public UInt32 tcpConnsSackOptionNotUsed;

        public UInt32 tcpConnsTimestampsOptionUsed;
        public UInt32 tcpConnsTimestampsOptionOfferedNotUsed;
        public UInt32 tcpConnsTimestampsOptionNotUsed;

        /// <summary>
        /// These UInt64 latencies in microseconds sit at offsets 180 and 188, ending the struct at
        /// 196 bytes: 29 UInt32 plus 10 UInt64.
        /// </summary>
        public UInt64 tcpConnsMinLatencyInMicros;
        public UInt64 tcpConnsMaxLatencyInMicros;
    };

}
