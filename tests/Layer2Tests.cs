/*
 * Builds small synthetic captures in memory, parses them through the backend and checks the
 * layer-2 statistics it reports: Ethernet frame counts, sizes and VLAN tagging, per-address MAC
 * lists with manufacturer names, Linux cooked capture counts and ARP address mappings. Each test
 * gets a handle from Backend.Parse. It then either fills a stats struct after running its init
 * function, or walks a list or histogram with the same count/at or next-size/entry calls the UI
 * pages use. Every frame carries the Captures.T0 timestamp, so only frame content and sizes affect
 * the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace frontend_wpf.Tests
{
    public class Layer2Tests
    {
        /// <summary>
        /// Three unicast addresses; HOST3's manufacturer is expected to come back empty in the
        /// lists below, unlike the other two.
        /// </summary>
        const string HOST1 = "00:11:22:00:00:01", HOST2 = "aa:bb:cc:00:00:02", HOST3 = "02:00:00:00:00:03";
        /// <summary>
        /// Group addresses; frames that carry them show up in the multi/broadcast lists and not in
        /// the unicast source or destination lists.
        /// </summary>
        const string BROADCAST = "ff:ff:ff:ff:ff:ff", MULTICAST = "01:00:5e:00:00:fb";

        /// <summary>
        /// IPv4/UDP packet with a payload of the given size; wrapped in an untagged Ethernet frame
        /// it is 14 + 20 + 8 + payloadLen bytes, e.g. 52 for payloadLen 10, which is how the sizes
        /// asserted below add up.
        /// </summary>
        static byte[] ipv4(int payloadLen) =>
            Frames.Ipv4("10.0.0.1", "10.0.0.2", Frames.UDP, Frames.Udp(5000, 6000, new byte[payloadLen]));

        [Fact]
        public void EthernetGeneralStatsAndFrameSizeHistogram()
        {
            // Five frames: two untagged IPv4, one with a single 0x8100 tag, one with 0x88A8 and
            // 0x8100 tags around a larger payload, and one IPv6.
            IntPtr handle = Backend.Parse(new[]
            {
                new Packet(Captures.T0, Frames.Eth(HOST2, HOST1, Frames.IPV4, ipv4(10))),
                new Packet(Captures.T0, Frames.Eth(HOST2, HOST1, Frames.IPV4, ipv4(10), 0x8100)),
                new Packet(Captures.T0, Frames.Eth(HOST2, HOST1, Frames.IPV4, ipv4(100), 0x88A8, 0x8100)),
                new Packet(Captures.T0, Frames.Eth(HOST1, HOST2, Frames.IPV6, Frames.Ipv6("fe80::1", "fe80::2", Frames.UDP, Frames.Udp(1, 2, new byte[4])))),
                new Packet(Captures.T0, Frames.Eth(HOST1, HOST2, Frames.IPV4, ipv4(10))),
            });

            var stats = new BackendEthernetGeneralStats();
            // The init call runs before the backend fills the struct, and the magic value the
            // struct carries is asserted next.
            BackendInterface.initEthernetGeneralStats(ref stats);
            BackendInterface.backendGetL2EthernetGeneralStats(handle, ref stats);
            Assert.Equal(0x33F6A411u, stats.magic);
            Assert.Equal((5u, 5u, 0u), (stats.ethFrameCount, stats.ethFramesParsed, stats.ethFramesSkipped));
            // Untagged ipv4(10) is 52, one tag adds 4 for 56, two tags with ipv4(100) give 14 + 8
            // + 20 + 8 + 100 = 150, and the IPv6 frame is 14 + 40 + 8 + 4 = 66.
            Assert.Equal((52u, 150u), (stats.minEthFrameSize, stats.maxEthFrameSize));
            Assert.Equal((3u, 1u, 1u), (stats.untaggedEthFrameCount, stats.singleTaggedEthFrameCount, stats.doubleTaggedEthFrameCount));
            // Tagged frames still count toward the IPv4 total, giving 4 IPv4 frames and 1 IPv6.
            Assert.Equal((4u, 1u), (stats.ipv4PacketCount, stats.ipv6PacketCount));

            // walked as FrameSizeHistoPage does
            var histo = new List<(uint size, uint count)>();
            // NextSize(0) returns the smallest seen size, each later call returns the next larger
            // one, and 0 ends the walk, so the list comes out sorted by size.
            for (uint size = BackendInterface.backendGetL2EthernetFrameSizeHistoNextSize(handle, 0); size > 0;
                 size = BackendInterface.backendGetL2EthernetFrameSizeHistoNextSize(handle, size))
                histo.Add((size, BackendInterface.backendGetL2EthernetFrameSizeHistoEntry(handle, size)));
            Assert.Equal(new[] { (52u, 2u), (56u, 1u), (66u, 1u), (150u, 1u) }, histo);
            // A size with no frames, such as 53, reads as a count of 0.
            Assert.Equal(0u, BackendInterface.backendGetL2EthernetFrameSizeHistoEntry(handle, 53));
        }

        [Fact]
        public void MacAddressListsWithManufacturer()
        {
            // HOST1 sends twice and HOST2 and HOST3 once each; the multicast address appears once
            // as source and once as destination, and the broadcast address appears only as
            // destination.
            IntPtr handle = Backend.Parse(new[]
            {
                new Packet(Captures.T0, Frames.Eth(HOST2, HOST1, Frames.IPV4, ipv4(10))),
                new Packet(Captures.T0, Frames.Eth(HOST3, HOST1, Frames.IPV4, ipv4(10))),
                new Packet(Captures.T0, Frames.Eth(BROADCAST, HOST2, Frames.ARP, Frames.Arp(1, HOST2, "10.0.0.2", "00:00:00:00:00:00", "10.0.0.1"))),
                new Packet(Captures.T0, Frames.Eth(MULTICAST, HOST3, Frames.IPV4, ipv4(10))),
                new Packet(Captures.T0, Frames.Eth(HOST1, MULTICAST, Frames.IPV4, ipv4(10))),
            });

            // Reads a whole list through its count and at functions. The one-element array lets
            // the lambda pass the element by ref, which an Action delegate parameter cannot carry
            // directly. The count is queried again on every loop pass.
            List<(ulong, uint, string)> read(Func<IntPtr, int> count, Action<IntPtr, BackendEthernetAddressStats[], int> at)
            {
                var result = new List<(ulong, uint, string)>();
                for (int i = 0; i < count(handle); i++)
                {
                    var s = new BackendEthernetAddressStats[1];
                    // Each row starts from a freshly initialised struct.
                    BackendInterface.initBackendEthernetAddressStats(ref s[0]);
                    at(handle, s, i);
                    result.Add((s[0].macAddr, s[0].count, s[0].mfg));
                }
                return result;
            }

            // Rows are ordered by the 48-bit address value and counted per role: HOST1 has 2 as
            // source but 1 as destination, and the group addresses are absent here.
            Assert.Equal(new[] { (0x001122000001ul, 2u, "Test Vendor One"), (0x020000000003ul, 1u, ""), (0xaabbcc000002ul, 1u, "Test Vendor Two") },
                read(BackendInterface.backendGetSeenSourceEthAddressesStatsCount, (h, s, i) => BackendInterface.backendGetSeenSourceEthAddressesStatsAt(h, ref s[0], i)));
            Assert.Equal(new[] { (0x001122000001ul, 1u, "Test Vendor One"), (0x020000000003ul, 1u, ""), (0xaabbcc000002ul, 1u, "Test Vendor Two") },
                read(BackendInterface.backendGetSeenDestEthAddressesStatsCount, (h, s, i) => BackendInterface.backendGetSeenDestEthAddressesStatsAt(h, ref s[0], i)));
            // Only group addresses land in these lists; 0xffffffffffff sorts after 0x01005e0000fb.
            Assert.Equal(new[] { (0x01005e0000fbul, 1u, "") },
                read(BackendInterface.backendGetSeenSourceMultiBroadcastEthAddressesStatsCount, (h, s, i) => BackendInterface.backendGetSeenSourceMultiBroadcastEthAddressesStatsAt(h, ref s[0], i)));
            Assert.Equal(new[] { (0x01005e0000fbul, 1u, ""), (0xfffffffffffful, 1u, "") },
                read(BackendInterface.backendGetSeenDestMultiBroadcastEthAddressesStatsCount, (h, s, i) => BackendInterface.backendGetSeenDestMultiBroadcastEthAddressesStatsAt(h, ref s[0], i)));

            // an index outside the list leaves the output as it is (the pages ask for 10 rows)
            var stats = new BackendEthernetAddressStats();
            BackendInterface.initBackendEthernetAddressStats(ref stats);
            stats.macAddr = 42;
            // Index 3 equals the source list's length, so it lies just outside the list.
            BackendInterface.backendGetSeenSourceEthAddressesStatsAt(handle, ref stats, 3);
            Assert.Equal(42ul, stats.macAddr);
        }

        [Fact]
        public void LinuxCookedStatsAndFrameSizeHistogram()
        {
            // Three SLL frames plus a 10-byte frame, shorter than the 16-byte cooked header, all
            // under LINKTYPE_LINUX_SLL.
            IntPtr handle = Backend.Parse(new[]
            {
                new Packet(Captures.T0, Frames.Sll(Frames.IPV4, ipv4(10))),
                new Packet(Captures.T0, Frames.Sll(Frames.IPV4, ipv4(10))),
                new Packet(Captures.T0, Frames.Sll(Frames.IPV6, Frames.Ipv6("::1", "::2", Frames.UDP, Frames.Udp(1, 2, new byte[0])))),
                new Packet(Captures.T0, new byte[10]),
            }, Captures.LINKTYPE_LINUX_SLL);

            var stats = new BackendLinuxCookedGeneralStats();
            BackendInterface.initLinuxCookedGeneralStats(ref stats);
            BackendInterface.backendGetL2LinuxCookedGeneralStats(handle, ref stats);
            // The short frame is counted and skipped, and its 10 bytes still set the minimum size.
            Assert.Equal((4u, 3u, 1u), (stats.frameCount, stats.framesParsed, stats.framesSkipped));
            // With the 16-byte cooked header, ipv4(10) gives 16 + 20 + 8 + 10 = 54 and the IPv6
            // frame gives 16 + 40 + 8 = 64.
            Assert.Equal((10u, 64u), (stats.minFrameSize, stats.maxFrameSize));
            Assert.Equal((2u, 1u), (stats.ipv4PacketCount, stats.ipv6PacketCount));

            // The histogram includes the skipped 10-byte frame as its first size.
            Assert.Equal(10u, BackendInterface.backendGetL2LinuxCookedFrameSizeHistoNextSize(handle, 0));
            Assert.Equal(54u, BackendInterface.backendGetL2LinuxCookedFrameSizeHistoNextSize(handle, 10));
            Assert.Equal(2u, BackendInterface.backendGetL2LinuxCookedFrameSizeHistoEntry(handle, 54));
            // Asking past the largest size ends the walk with 0, and the Ethernet histogram stays
            // empty for this link type.
            Assert.Equal(0u, BackendInterface.backendGetL2LinuxCookedFrameSizeHistoNextSize(handle, 64));
            Assert.Equal(0u, BackendInterface.backendGetL2EthernetFrameSizeHistoNextSize(handle, 0));
        }

        [Fact]
        public void ArpStatsAndAddressMappings()
        {
            IntPtr handle = Backend.Parse(new[]
            {
                new Packet(Captures.T0, Frames.Eth(BROADCAST, HOST1, Frames.ARP, Frames.Arp(1, HOST1, "10.0.0.1", "00:00:00:00:00:00", "10.0.0.2"))),
                new Packet(Captures.T0, Frames.Eth(HOST1, HOST2, Frames.ARP, Frames.Arp(2, HOST2, "10.0.0.2", HOST1, "10.0.0.1"))),
                new Packet(Captures.T0, Frames.Eth(BROADCAST, HOST1, Frames.ARP, Frames.Arp(1, HOST1, "10.0.0.1", "00:00:00:00:00:00", "10.0.0.3"))),
                new Packet(Captures.T0, Frames.Eth(BROADCAST, HOST3, Frames.RARP, Frames.Arp(3, HOST3, "0.0.0.0", HOST3, "0.0.0.0"))),
            });

            var stats = new BackendArpGeneralStats();
            BackendInterface.initArpGeneralStats(ref stats);
            BackendInterface.backendGetArpGeneralStats(handle, ref stats);
            // Requests, replies and RARP are counted separately, and their sum gives packetCount
            // 4.
            Assert.Equal((4u, 2u, 1u, 1u), (stats.packetCount, stats.requestPacketCount, stats.replyPacketCount, stats.rarpPacketCount));

            Assert.Equal(3, BackendInterface.backendGetArpAddressMappingsCount(handle));
            var mappings = Enumerable.Range(0, 3).Select(i =>
            {
                var m = new BackendArpAddressMapping();
                BackendInterface.initArpAddressMapping(ref m);
                BackendInterface.backendGetArpAddressMappingAt(handle, ref m, i);
                return (Utils.formatMacAddr(m.macAddr), Utils.formatIpv4Addr(m.ipv4Addr), m.mfg);
            });
            Assert.Equal(new[] { ("00-11-22-00-00-01", "10.0.0.1", "Test Vendor One"), ("02-00-00-00-00-03", "0.0.0.0", ""), ("aa-bb-cc-00-00-02", "10.0.0.2", "Test Vendor Two") }, mappings);
        }
    }
}
