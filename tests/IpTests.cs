/*
 * Checks the backend's IP tables: summary counters across Ethernet, Linux cooked and 802.11
 * captures, address lists with first and last seen times, octet filters, time windows, and
 * per-address and per-pair counters. Most tests share the four-packet capture from parseAddresses,
 * where A talks to B and C and is reached from D an hour later. The list readers ask for a count
 * and fetch each index, then format address and timestamps into one string per entry so whole
 * lists compare at once.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace frontend_wpf.Tests
{
    public class IpTests
    {
        const string MAC1 = "00:11:22:00:00:01", MAC2 = "00:11:22:00:00:02";
        const string A = "10.0.0.1", B = "10.0.0.2", C = "10.0.0.3", D = "192.168.1.5";
        /// <summary>
        /// Timestamps are in microseconds, so one second is a million of them.
        /// </summary>
        const long SECOND = 1000000;

        /// <summary>
        /// MAC1 sends to MAC2 in every frame; the EtherType defaults to IPv4.
        /// </summary>
        static Packet eth(long tsUs, byte[] ipPacket, ushort etherType = Frames.IPV4) => new Packet(tsUs, Frames.Eth(MAC2, MAC1, etherType, ipPacket));

        /// <summary>
        /// With the default 10-byte payload a frame is 14 + 20 + 8 + 10 = 52 bytes, and these
        /// whole-frame sizes are what the traffic totals count.
        /// </summary>
        static Packet udp(long tsUs, string src, string dst, int payloadLen = 10) =>
            eth(tsUs, Frames.Ipv4(src, dst, Frames.UDP, Frames.Udp(5000, 6000, new byte[payloadLen])));

        /// <summary>
        /// A bare ACK with no payload makes a 14 + 20 + 20 = 54-byte frame.
        /// </summary>
        static Packet tcp(long tsUs, string src, string dst) =>
            eth(tsUs, Frames.Ipv4(src, dst, Frames.TCP, Frames.Tcp(40000, 22, Frames.ACK)));

        // A -> B, B -> A (10 s), A -> C (20 s), D -> A (1 h)
        static IntPtr parseAddresses() => Backend.Parse(new[]
        {
            tcp(Captures.T0, A, B),
            udp(Captures.T0 + 10 * SECOND + 250000, B, A),
            udp(Captures.T0 + 20 * SECOND, A, C),
            eth(Captures.T0 + 3600 * SECOND, Frames.Ipv4(D, A, Frames.ICMP, new byte[8])),
        });

        /// <summary>
        /// For each index, the address and the first-seen and last-seen texts are read and joined
        /// with spaces; the builders are reused across indices.
        /// </summary>
        static string[] list(IntPtr handle, eBackendAddrListType type)
        {
            var addr = new BackendIPv4Addr();
            BackendInterface.initIPv4Addr(ref addr);
            var first = new StringBuilder(64);
            var last = new StringBuilder(64);
            return Enumerable.Range(0, BackendInterface.backendGetIpv4AddrListCount(handle, type)).Select(i =>
            {
                BackendInterface.backendGetIpv4AddrListAt(handle, ref addr, type, first, first.Capacity, last, last.Capacity, i);
                return Utils.formatIpv4Addr(addr.addr) + " " + first + " " + last;
            }).ToArray();
        }

        [Fact]
        public void IpSummaryCountsIpv4AndIpv6Packets()
        {
            // There are seven Ethernet frames. Each of the five IPv4 ones sets a different
            // feature: don't fragment, 4 option bytes, a bad checksum, more fragments, a nonzero
            // offset. The two IPv6 ones differ by a hop-by-hop header.
            IntPtr ethHandle = Backend.Parse(new[]
            {
                eth(Captures.T0, Frames.Ipv4(A, B, Frames.UDP, Frames.Udp(1, 2, new byte[0]), dontFrag: true)),
                eth(Captures.T0, Frames.Ipv4(A, B, Frames.UDP, Frames.Udp(1, 2, new byte[0]), options: new byte[] { 1, 1, 1, 0 })),
                eth(Captures.T0, Frames.Ipv4(A, B, Frames.UDP, Frames.Udp(1, 2, new byte[0]), badChecksum: true)),
                eth(Captures.T0, Frames.Ipv4(A, B, Frames.UDP, new byte[16], moreFrags: true)),
                eth(Captures.T0, Frames.Ipv4(A, B, Frames.UDP, new byte[16], fragOffset: 2)),
                eth(Captures.T0, Frames.Ipv6("fe80::1", "fe80::2", Frames.UDP, Frames.Udp(1, 2, new byte[0])), Frames.IPV6),
                eth(Captures.T0, Frames.Ipv6("fe80::1", "fe80::2", Frames.UDP, Frames.Udp(1, 2, new byte[0]), hopByHop: true), Frames.IPV6),
            });
            // Each link type needs its own handle, because a pcap file carries one link type for
            // all its records.
            IntPtr sll = Backend.Parse(new[] { new Packet(Captures.T0, Frames.Sll(Frames.IPV4, Frames.Ipv4(A, B, Frames.ICMP, new byte[8]))) }, Captures.LINKTYPE_LINUX_SLL);
            IntPtr wlan = Backend.Parse(new[]
            {
                new Packet(Captures.T0, Frames.Wlan(Frames.IPV4, Frames.Ipv4(A, B, Frames.ICMP, new byte[8]))),
                new Packet(Captures.T0, Frames.Wlan(Frames.IPV6, Frames.Ipv6("::1", "::2", Frames.UDP, Frames.Udp(1, 2, new byte[0])))),
            }, Captures.LINKTYPE_IEEE802_11);

            BackendIPv4GeneralStats v4(IntPtr h)
            {
                var s = new BackendIPv4GeneralStats();
                BackendInterface.initIPv4GeneralStats(ref s);
                BackendInterface.backendGetIpv4GeneralStats(h, ref s);
                return s;
            }
            BackendIPv6GeneralStats v6(IntPtr h)
            {
                var s = new BackendIPv6GeneralStats();
                BackendInterface.initIPv6GeneralStats(ref s);
                BackendInterface.backendGetIpv6GeneralStats(h, ref s);
                return s;
            }

            var s4 = v4(ethHandle);
            // All five IPv4 packets arrive in Ethernet frames.
            Assert.Equal((5u, 5u, 0u, 0u), (s4.packetCount, s4.packetsInEthFramesCount, s4.packetsInIeee80211FramesCount, s4.packetsInLinuxCookedFramesCount));
            // The more-fragments packet and the offset-2 packet both count as fragments, giving 2;
            // each other feature counts once.
            Assert.Equal((1u, 1u, 2u, 1u), (s4.packetCountWrongChecksum, s4.packetCountDontFrag, s4.packetCountFrags, s4.packetCountWithIpOptions));
            var s6 = v6(ethHandle);
            // Only the packet with the hop-by-hop header counts as having options.
            Assert.Equal((2u, 2u, 1u), (s6.packetCount, s6.packetsInEthFramesCount, s6.packetCountWithIpOptions));

            Assert.Equal((1u, 1u), (v4(sll).packetCount, v4(sll).packetsInLinuxCookedFramesCount));
            Assert.Equal((1u, 1u), (v4(wlan).packetCount, v4(wlan).packetsInIeee80211FramesCount));
            Assert.Equal((1u, 1u), (v6(wlan).packetCount, v6(wlan).packetsInIeee80211FramesCount));
        }

        [Fact]
        public void AddressListsWithFirstAndLastSeen()
        {
            IntPtr handle = parseAddresses();
            const string t0 = "2024-03-01 12:00:00.000000", t10 = "2024-03-01 12:00:10.250000", t20 = "2024-03-01 12:00:20.000000", t3600 = "2024-03-01 13:00:00.000000";

            // A is first sent at T0 and last at 20 s, B only at 10.25 s and D only at the hour.
            // Lists run in numeric address order, so D, with first octet 192, comes last.
            Assert.Equal(new[] { $"{A} {t0} {t20}", $"{B} {t10} {t10}", $"{D} {t3600} {t3600}" }, list(handle, eBackendAddrListType.SourceAddresses));
            Assert.Equal(new[] { $"{A} {t10} {t3600}", $"{B} {t0} {t0}", $"{C} {t20} {t20}" }, list(handle, eBackendAddrListType.DestAddresses));
            // Addresses seen in both roles take their first and last times across both: A spans T0
            // to the hour, B spans T0 to 10.25 s.
            Assert.Equal(new[] { $"{A} {t0} {t3600}", $"{B} {t0} {t10}" }, list(handle, eBackendAddrListType.SourceAndDestAddresses));
            // D only sends and C only receives.
            Assert.Equal(new[] { $"{D} {t3600} {t3600}" }, list(handle, eBackendAddrListType.SourceOnlyAddresses));
            Assert.Equal(new[] { $"{C} {t20} {t20}" }, list(handle, eBackendAddrListType.DestOnlyAddresses));

            // an index outside the list leaves the outputs as they are
            var addr = new BackendIPv4Addr { addr = 7 };
            var first = new StringBuilder("unchanged", 64);
            // DestOnlyAddresses has one entry, so index 1 is outside it; the same builder serves
            // as both text outputs.
            BackendInterface.backendGetIpv4AddrListAt(handle, ref addr, eBackendAddrListType.DestOnlyAddresses, first, first.Capacity, first, first.Capacity, 1);
            Assert.Equal((7u, "unchanged"), (addr.addr, first.ToString()));

            // buffers are cut to their size
            var small = new StringBuilder(11);
            // A capacity of 11 leaves room for 10 characters plus the terminator, so only the date
            // part of A's first-seen time is written.
            BackendInterface.backendGetIpv4AddrListAt(handle, ref addr, eBackendAddrListType.SourceAddresses, small, 11, small, 11, 0);
            Assert.Equal("2024-03-01", small.ToString());
        }

        [Fact]
        public void AddressFilterMatchesTheTypedOctets()
        {
            IntPtr handle = parseAddresses();
            string[] filtered(uint filter, uint mask, eBackendAddrListType type = eBackendAddrListType.SourceAddresses)
            {
                // encoded as IpAddressesTablePage does: octets in place, bit 3 of the mask for the first octet
                var f = new BackendIPv4AddrFilter();
                BackendInterface.initIPv4AddrFilter(ref f);
                f.filter = filter;
                f.mask = mask;
                var addr = new BackendIPv4Addr();
                BackendInterface.initIPv4Addr(ref addr);
                return Enumerable.Range(0, BackendInterface.backendGetIPv4AddrListCountFiltered(handle, type, ref f)).Select(i =>
                {
                    BackendInterface.backendGetIpv4AddrListAtFiltered(handle, ref addr, type, ref f, i);
                    return Utils.formatIpv4Addr(addr.addr);
                }).ToArray();
            }

            // Mask 0b1100 requires the first two octets to be 10 and 0, which A and B match among
            // the sources A, B and D.
            Assert.Equal(new[] { A, B }, filtered(0x0A000000, 0b1100));
            Assert.Equal(new[] { D }, filtered(0xC0000000, 0b1000));
            // All four mask bits set demand B's exact address.
            Assert.Equal(new[] { B }, filtered(0x0A000002, 0b1111));
            // Mask 0b0001 tests only the last octet, 3, which among the destinations A, B and C
            // only C has.
            Assert.Equal(new[] { C }, filtered(0x00000003, 0b0001, eBackendAddrListType.DestAddresses));
            // No source has first octet 11.
            Assert.Empty(filtered(0x0B000000, 0b1000));
        }

        [Fact]
        public void TimeWindowKeepsAddressesWithTrafficInside()
        {
            IntPtr handle = parseAddresses();
            string[] inWindow(eBackendAddrListType type, int startSecond, int endSecond, int endHour = 12)
            {
                // fielded as IpAddressesTimeWindowTablePage does: month and day count from 0
                var w = new BackendTimeWindow();
                BackendInterface.initTimeWindow(ref w);
                // Start and end fall on the capture's day, at hour 12 with the given seconds
                // unless endHour moves the end.
                w.start = new BackendTimestampFielded { year = 2024, month = 2, dayOfMonth = 0, hour = 12, minute = 0, second = (uint)startSecond };
                w.end = new BackendTimestampFielded { year = 2024, month = 2, dayOfMonth = 0, hour = (uint)endHour, minute = 0, second = (uint)endSecond };
                var addr = new BackendIPv4Addr();
                var first = new StringBuilder(64);
                var last = new StringBuilder(64);
                return Enumerable.Range(0, BackendInterface.backendGetIpv4AddrListInTimeWindowCount(handle, type, ref w)).Select(i =>
                {
                    BackendInterface.backendGetIpv4AddrListInTimeWindowAt(handle, ref addr, first, first.Capacity, last, last.Capacity, type, ref w, i);
                    return Utils.formatIpv4Addr(addr.addr) + " " + first;
                }).ToArray();
            }

            // Between seconds 5 and 15 only B sends, at 10.25 s, and the first-seen time printed
            // is B's.
            Assert.Equal(new[] { $"{B} 2024-03-01 12:00:10.250000" }, inWindow(eBackendAddrListType.SourceAddresses, 5, 15));
            // A is received at 10.25 s and is expected inside a window from second 10 to second
            // 10, so the end second counts as a whole.
            Assert.Equal(new[] { A }, inWindow(eBackendAddrListType.DestAddresses, 10, 10).Select(s => s.Split(' ')[0]));
            // From 20 s up to 13:00:00 the destinations are C at 20 s and A at exactly one hour,
            // so both ends are inclusive; B, received at T0, is left out.
            Assert.Equal(new[] { A, C }, inWindow(eBackendAddrListType.DestAddresses, 20, 0, 13).Select(s => s.Split(' ')[0]));
            // A last sends at 20 s, just before this window opens.
            Assert.Empty(inWindow(eBackendAddrListType.SourceAddresses, 21, 59));
        }

        [Fact]
        public void PerAddressAndInterAddressStats()
        {
            // Two TCP packets go from A to B, UDP from B to A with 20 payload bytes and from A to
            // C with 10, and ICMP from B to A.
            IntPtr handle = Backend.Parse(new[]
            {
                tcp(Captures.T0, A, B),
                tcp(Captures.T0, A, B),
                udp(Captures.T0, B, A, 20),
                udp(Captures.T0, A, C),
                eth(Captures.T0, Frames.Ipv4(B, A, Frames.ICMP, new byte[8])),
            });
            var a = new BackendIPv4Addr();
            BackendInterface.initIPv4Addr(ref a);
            // 0x0A000001 packs A and 0x0A000002 packs B, with the first octet in the high byte.
            a.addr = 0x0A000001;
            var b = a;
            b.addr = 0x0A000002;

            var perAddr = new BackendIPv4PerAddrGeneralStats();
            BackendInterface.initIPv4PerAddrGeneralStats(ref perAddr);
            BackendInterface.backendGetIpv4PerAddrGeneralStats(handle, ref perAddr, ref a);
            // From A's side: two TCP packets sent and none received; one UDP packet sent to C and
            // one received from B.
            Assert.Equal((2u, 0u, 1u, 1u), (perAddr.tcpPktsSent, perAddr.tcpPktsRcvd, perAddr.udpPktsSent, perAddr.udpPktsRcvd));
            // Traffic counts whole frames: TCP sent is 2 × 54 = 108, UDP sent is 14 + 20 + 8 + 10
            // = 52, and UDP received, with 20 payload bytes, is 62.
            Assert.Equal((108ul, 0ul, 52ul, 62ul), (perAddr.tcpGTrafficSent, perAddr.tcpGTrafficRcvd, perAddr.udpGTrafficSent, perAddr.udpGTrafficRcvd));

            var inter = new BackendIPv4InterAddrGeneralStats();
            BackendInterface.initIPv4InterAddrGeneralStats(ref inter);
            BackendInterface.backendGetIpv4InterAddrGeneralStats(handle, ref inter, ref b, ref a);
            Assert.Equal(0xFE39A2BEu, inter.magic);
            // Between B and A in either direction there are 2 TCP, 1 UDP and 1 ICMP packets, 4 in
            // all; the packet to C is excluded.
            Assert.Equal((4u, 2u, 1u, 1u), (inter.ipv4PacketCount, inter.tcpPktsExchanged, inter.udpPktsExchanged, inter.icmpv4PacketsExchanged));
            // 108 + 62 + 42 = 212, the ICMP frame being 14 + 20 + 8 = 42 bytes.
            Assert.Equal((212ul, 108ul, 62ul, 42ul), (inter.gTrafficExchanged, inter.tcpGTrafficExchanged, inter.udpGTrafficExchanged, inter.icmpv4GTrafficExchanged));
        }
    }
}
