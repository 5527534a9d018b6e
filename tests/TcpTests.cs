/*
 * Feeds hand-built TCP segments, mostly over Ethernet and IPv4 with one over IPv6, to the backend
 * and checks its TCP statistics. These cover connection outcomes, option negotiation and handshake
 * latency, skipped packets by reason with their gross byte totals, and the 65536-bit port masks.
 * Each segment comes from seg with a microsecond offset from Captures.T0, the unit the latency
 * figures use.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace frontend_wpf.Tests
{
    public class TcpTests
    {
        const string MAC1 = "00:11:22:00:00:01", MAC2 = "00:11:22:00:00:02";
        const string CLIENT = "10.0.0.1", SERVER = "10.0.0.2";

        /// <summary>
        /// Every segment uses the same MAC pair whatever its direction, so only the IP addresses
        /// and ports tell the two sides apart.
        /// </summary>
        static Packet seg(long us, string src, string dst, int srcPort, int dstPort, byte flags, byte[] payload = null, byte[] options = null) =>
            new Packet(Captures.T0 + us, Frames.Eth(MAC2, MAC1, Frames.IPV4, Frames.Ipv4(src, dst, Frames.TCP, Frames.Tcp(srcPort, dstPort, flags, payload, options))));

        static BackendTcpGeneralStats stats(IntPtr handle)
        {
            var s = new BackendTcpGeneralStats();
            BackendInterface.initTcpGeneralStats(ref s);
            BackendInterface.backendGetTcpGeneralStats(handle, ref s);
            return s;
        }

        [Fact]
        public void GeneralStatsTrackConnections()
        {
            byte[] data = new byte[100];
            // Four port pairs against port 22: 40000 closes normally, 40001 is reset, and 40002
            // and 40003 start without a handshake.
            IntPtr handle = Backend.Parse(new[]
            {
                // full connection: SYN offers all three options, SYN/ACK takes window scaling and timestamps
                seg(0, CLIENT, SERVER, 40000, 22, Frames.SYN, options: Frames.TcpOptions(true, true, true)),
                seg(1500, SERVER, CLIENT, 22, 40000, Frames.SYN | Frames.ACK, options: Frames.TcpOptions(true, false, true)),
                seg(2000, CLIENT, SERVER, 40000, 22, Frames.ACK),
                seg(3000, CLIENT, SERVER, 40000, 22, Frames.ACK | Frames.PSH, data),
                seg(4000, CLIENT, SERVER, 40000, 22, Frames.FIN | Frames.ACK),
                seg(5000, SERVER, CLIENT, 22, 40000, Frames.FIN | Frames.ACK),
                seg(6000, CLIENT, SERVER, 40000, 22, Frames.ACK),
                // reset connection without options, then a segment that doesn't fit
                seg(10000, CLIENT, SERVER, 40001, 22, Frames.SYN),
                seg(13000, SERVER, CLIENT, 22, 40001, Frames.SYN | Frames.ACK),
                seg(14000, CLIENT, SERVER, 40001, 22, Frames.RST),
                seg(15000, CLIENT, SERVER, 40001, 22, Frames.ACK, data),
                // mid-stream segment of an unseen connection, SYN/ACK without SYN
                seg(20000, CLIENT, SERVER, 40002, 22, Frames.ACK, data),
                seg(21000, SERVER, CLIENT, 22, 40003, Frames.SYN | Frames.ACK),
            });

            var s = stats(handle);
            Assert.Equal(0xF3A1CC53u, s.magic);
            Assert.Equal((13u, 13u, 0u), (s.packetCount, s.overIpv4PacketCount, s.overIpv6PacketCount));
            Assert.Equal(13u, s.packetCountOverIpv4OverEth);
            // The three unexpected flows are the data after the RST on 40001, the mid-stream data
            // on 40002 and the lone SYN/ACK on 40003.
            Assert.Equal((1u, 1u, 3u), (s.fullStreamsSeen, s.streamsReset, s.tcpStreamsUnexpectedProtoFlow));
            // Option counts come from the two connections whose SYN was seen. The first offers all
            // three options and its SYN/ACK takes window scaling and timestamps but not SACK. The
            // second offers none, and the 40003 SYN/ACK adds to no column.
            Assert.Equal((1u, 0u, 1u), (s.tcpConnsWindowScalingOptionUsed, s.tcpConnsWindowScalingOptionOfferedNotUsed, s.tcpConnsWindowScalingOptionNotUsed));
            Assert.Equal((0u, 1u, 1u), (s.tcpConnsSackOptionUsed, s.tcpConnsSackOptionOfferedNotUsed, s.tcpConnsSackOptionNotUsed));
            Assert.Equal((1u, 0u, 1u), (s.tcpConnsTimestampsOptionUsed, s.tcpConnsTimestampsOptionOfferedNotUsed, s.tcpConnsTimestampsOptionNotUsed));
            // Latency runs from SYN to SYN/ACK: 1500 - 0 = 1500 µs for 40000 and 13000 - 10000 =
            // 3000 µs for 40001.
            Assert.Equal((1500ul, 3000ul), (s.tcpConnsMinLatencyInMicros, s.tcpConnsMaxLatencyInMicros));
            // Port 22 has no higher-level parser mapped, so all 13 segments are also counted under
            // this skip reason.
            Assert.Equal(13u, s.overIpv4PacketSkippedNoHigherLevelPortMapping);
        }

        [Fact]
        public void SkippedPacketsByReason()
        {
            // One segment per skip case; both HTTP segments use port 80, but only the request's
            // payload is parsed.
            IntPtr handle = Backend.Parse(new[]
            {
                seg(0, CLIENT, SERVER, 40000, 80, Frames.ACK),                                           // HTTP port, no payload: parsed
                seg(0, CLIENT, SERVER, 40000, 80, Frames.ACK, Frames.Http("GET / HTTP/1.1\r\n\r\n")),   // parsed
                seg(0, SERVER, CLIENT, 80, 40000, Frames.ACK, Frames.Http("...body...")),               // payload not parsed
                seg(0, CLIENT, SERVER, 40000, 53, Frames.ACK, new byte[20]),                            // DNS over TCP: not supported
                seg(0, CLIENT, SERVER, 40000, 443, Frames.ACK),                                         // no parser for the ports
                new Packet(Captures.T0, Frames.Eth(MAC2, MAC1, Frames.IPV4, Frames.Ipv4(CLIENT, SERVER, Frames.TCP, new byte[12]))),  // truncated header
                new Packet(Captures.T0, Frames.Eth(MAC2, MAC1, Frames.IPV6, Frames.Ipv6("fe80::1", "fe80::2", Frames.TCP, Frames.Tcp(40000, 443, Frames.SYN)))),
            });

            var s = stats(handle);
            Assert.Equal((7u, 6u, 1u), (s.packetCount, s.overIpv4PacketCount, s.overIpv6PacketCount));
            // The two unhandled IPv4 packets are the HTTP body segment and the truncated header.
            Assert.Equal((1u, 1u, 2u), (s.overIpv4PacketSkippedNoHigherLevelPortMapping, s.overIpv4PacketSkippedUnsupported, s.overIpv4PacketSkippedUnhandled));
            Assert.Equal((1u, 0u, 0u), (s.overIpv6PacketSkippedNoHigherLevelPortMapping, s.overIpv6PacketSkippedUnsupported, s.overIpv6PacketSkippedUnhandled));
            // Gross bytes are whole frames including the 14-byte Ethernet header. For IPv4 that is
            // 54 + 72 + 64 + 74 + 54 + 46 = 364: 54 per empty segment, plus 18 and 10 bytes of
            // HTTP, 20 of DNS, and 14 + 20 + 12 for the truncated one. For IPv6 it is 14 + 40 + 20
            // = 74.
            Assert.Equal((364ul, 74ul), (s.overIpv4GrossTrafficInBytes, s.overIpv6GrossTrafficInBytes));
        }

        [Fact]
        public void PortsSeenMasks()
        {
            IntPtr handle = Backend.Parse(new[]
            {
                seg(0, CLIENT, SERVER, 40000, 22, Frames.SYN),
                seg(0, SERVER, CLIENT, 22, 40000, Frames.SYN | Frames.ACK),
                seg(0, CLIENT, SERVER, 65535, 0, Frames.SYN),
            });

            // read as PortsTablePage does: bit b of index i is port i * 64 + b
            List<int> ports(ePortsListType type)
            {
                var result = new List<int>();
                // All 1024 entries are read, and since indices and bits ascend, the ports come out
                // sorted.
                for (int i = 0; i < 1024; i++)
                {
                    ulong mask = BackendInterface.backendGetTcpPortsSeenMaskAt(handle, type, i);
                    for (int b = 0; b < 64; b++)
                        if ((mask & (1ul << b)) != 0) result.Add(i * 64 + b);
                }
                return result;
            }

            // Port 65535 is index 1023 bit 63 and port 0 is index 0 bit 0, the two ends of the
            // mask array.
            Assert.Equal(new[] { 22, 40000, 65535 }, ports(ePortsListType.sourcePorts));
            Assert.Equal(new[] { 0, 22, 40000 }, ports(ePortsListType.destPorts));
            // Only ports seen in a single role appear in the only-lists: 65535 as a source and 0
            // as a destination.
            Assert.Equal(new[] { 65535 }, ports(ePortsListType.sourceOnlyPorts));
            Assert.Equal(new[] { 0 }, ports(ePortsListType.destOnlyPorts));
        }
    }
}
