/*
 * Checks the backend's DNS tables against a fixed capture of nine UDP messages: repeated and
 * failing lookups over IPv4 plus one query over IPv6. Each test parses the capture afresh through
 * parseDns, then reads counters, sorted name lists with per-name counts, filtered views, resolved
 * addresses, unresolved names and a reverse lookup. List reads follow one pattern: ask for a
 * count, then fetch each index into a struct or StringBuilder that is reused between calls.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace frontend_wpf.Tests
{
    public class DnsTests
    {
        const string MAC1 = "00:11:22:00:00:01", MAC2 = "00:11:22:00:00:02";
        const string CLIENT = "10.0.0.1", RESOLVER = "10.0.0.53";
        /// <summary>
        /// Match-mode codes give the case sensitivity and where the filter must sit in the name
        /// (anywhere, start, end); SUBSTRING and CASE_SENSITIVE share the value 0.
        /// </summary>
        const uint CASE_SENSITIVE = 0, CASE_INSENSITIVE = 1, SUBSTRING = 0, PREFIX = 1, SUFFIX = 2;

        static Packet dns(string src, string dst, int srcPort, int dstPort, byte[] message) =>
            new Packet(Captures.T0, Frames.Eth(MAC2, MAC1, Frames.IPV4, Frames.Ipv4(src, dst, Frames.UDP, Frames.Udp(srcPort, dstPort, message))));

        static IntPtr parseDns() => Backend.Parse(new[]
        {
            dns(CLIENT, RESOLVER, 5353, 53, Frames.DnsQuery("www.example.com")),
            dns(RESOLVER, CLIENT, 53, 5353, Frames.DnsReply("www.example.com", 0, "93.184.216.34", "93.184.216.35")),
            dns(CLIENT, RESOLVER, 5353, 53, Frames.DnsQuery("www.example.com")),
            dns(RESOLVER, CLIENT, 53, 5353, Frames.DnsReply("www.example.com", 0, "93.184.216.34")),
            dns(CLIENT, RESOLVER, 5353, 53, Frames.DnsQuery("nx.example.org")),
            dns(RESOLVER, CLIENT, 53, 5353, Frames.DnsReply("nx.example.org", 3)),
            dns(RESOLVER, CLIENT, 53, 5353, Frames.DnsReply("empty.example.net", 0)),
            dns(RESOLVER, CLIENT, 53, 5353, Frames.DnsReply("broken.example.net", 2)),
            new Packet(Captures.T0, Frames.Eth(MAC2, MAC1, Frames.IPV6,
                Frames.Ipv6("fe80::1", "fe80::53", Frames.UDP, Frames.Udp(5353, 53, Frames.DnsQuery("Host.Example.com"))))),
        });

        [Fact]
        public void DnsSummaryCounters()
        {
            var s = new BackendDnsGeneralStats();
            BackendInterface.initDnsGeneralStats(ref s);
            BackendInterface.backendGetDnsGeneralStats(parseDns(), ref s);
            Assert.Equal(0x39C24A83u, s.magic);
            // Eight messages travel over IPv4 and one over IPv6; four are queries and five are
            // replies.
            Assert.Equal((8u, 1u, 4u, 5u), (s.overUdpOverIpv4PacketCount, s.overUdpOverIpv6PacketCount, s.queryPacketCount, s.replyPacketCount));
            // The two www replies and the empty one carry return code 0, broken carries 2 (server
            // failure) and nx carries 3 (name error).
            Assert.Equal((3u, 0u, 1u, 1u, 0u, 0u), (s.replyCountNoErr, s.replyCountFormatErr, s.replyCountServerFailure, s.replyCountNameErr, s.replyCountNotImpl, s.replyCountRefused));
        }

        [Fact]
        public void QueriedNamesWithAndWithoutFilter()
        {
            IntPtr handle = parseDns();
            var name = new StringBuilder(256);

            Assert.Equal(3, BackendInterface.backendGetDnsQueriedNamesCount(handle));
            var all = Enumerable.Range(0, 3).Select(i =>
            {
                BackendInterface.backendGetDnsQueriedNamesAt(handle, name, name.Capacity, i);
                return (name.ToString(), BackendInterface.backendGetDnsQueriedNamesCountAt(handle, i));
            });
            Assert.Equal(new[] { ("Host.Example.com", 1u), ("nx.example.org", 1u), ("www.example.com", 2u) }, all);

            (string, uint)[] filtered(string filter, uint filterCase, uint matchPos) =>
                Enumerable.Range(0, BackendInterface.backendGetDnsQueriedNamesFilteredCount(handle, filter, (uint)filter.Length, filterCase, matchPos)).Select(i =>
                {
                    BackendInterface.backendGetDnsQueriedNamesFilteredAt(handle, name, name.Capacity, filter, (uint)filter.Length, filterCase, matchPos, i);
                    return (name.ToString(), BackendInterface.backendGetDnsQueriedNamesFilteredCountAt(handle, filter, (uint)filter.Length, filterCase, matchPos, i));
                }).ToArray();

            // Case-insensitive matching finds EXAMPLE.COM inside two names; case-sensitively, no
            // name contains it.
            Assert.Equal(new[] { ("Host.Example.com", 1u), ("www.example.com", 2u) }, filtered("EXAMPLE.COM", CASE_INSENSITIVE, SUBSTRING));
            Assert.Empty(filtered("EXAMPLE.COM", CASE_SENSITIVE, SUBSTRING));
            Assert.Equal(new[] { ("www.example.com", 2u) }, filtered("www", CASE_SENSITIVE, PREFIX));
            // Prefix matching looks only at the start, so "example" in the middle of a name does
            // not count.
            Assert.Empty(filtered("example", CASE_SENSITIVE, PREFIX));
            Assert.Equal(new[] { ("nx.example.org", 1u) }, filtered(".org", CASE_SENSITIVE, SUFFIX));
        }

        [Fact]
        public void ResolvedAndUnresolvedNames()
        {
            IntPtr handle = parseDns();
            var resolved = new BackendDnsIpv4ResolvedName();
            BackendInterface.initDnsIpv4ResolvedName(ref resolved);

            // Entries are kept per name and address: the address in both www replies counts 2, and
            // the one only in the first reply counts 1.
            Assert.Equal(2, BackendInterface.backendGetDnsResolvedNamesIpv4Count(handle));
            var all = Enumerable.Range(0, 2).Select(i =>
            {
                BackendInterface.backendGetDnsResolvedNamesIpv4At(handle, ref resolved, i);
                return (resolved.name, Utils.formatIpv4Addr(resolved.ipv4Addr), resolved.count);
            });
            Assert.Equal(new[] { ("www.example.com", "93.184.216.34", 2u), ("www.example.com", "93.184.216.35", 1u) }, all);

            Assert.Equal(2, BackendInterface.backendGetDnsResolvedNamesIpv4FilteredCount(handle, "WWW", 3, CASE_INSENSITIVE, SUBSTRING));
            Assert.Equal(0, BackendInterface.backendGetDnsResolvedNamesIpv4FilteredCount(handle, "org", 3, CASE_INSENSITIVE, SUBSTRING));
            // Index 1 of the filtered list is the second matching entry, the address that appears
            // only in the first reply.
            BackendInterface.backendGetDnsResolvedNamesFilteredAt(handle, ref resolved, "WWW", 3, CASE_INSENSITIVE, SUBSTRING, 1);
            Assert.Equal("93.184.216.35", Utils.formatIpv4Addr(resolved.ipv4Addr));

            // NXDOMAIN, or a reply without answers
            var unresolved = new BackendDnsUnresolvedName();
            BackendInterface.initDnsUnresolvedName(ref unresolved);
            // Unresolved names are listed alphabetically and each counts once; broken.example.net
            // has return code 2 and no answers.
            Assert.Equal(3, BackendInterface.backendGetDnsUnresolvedNamesCount(handle));
            var names = Enumerable.Range(0, 3).Select(i =>
            {
                BackendInterface.backendGetDnsUnresolvedNamesAt(handle, ref unresolved, i);
                return (unresolved.name, unresolved.count);
            });
            Assert.Equal(new[] { ("broken.example.net", 1u), ("empty.example.net", 1u), ("nx.example.org", 1u) }, names);
        }

        [Fact]
        public void ReverseLookupFromTraffic()
        {
            IntPtr handle = parseDns();
            var resolved = new BackendDnsIpv4ResolvedName();
            BackendInterface.initDnsIpv4ResolvedName(ref resolved);

            // 0x5DB8D823 packs the second answer of the first reply with its first octet in the
            // high byte; the lookup returns nonzero and fills in the name.
            Assert.NotEqual(0, BackendInterface.backendDnsReverseLookupFromTrafficIpv4(handle, ref resolved, 0x5DB8D823));
            Assert.Equal("www.example.com", resolved.name);
            // 0x0A000001 packs CLIENT, which no reply returns as an answer, so the lookup returns
            // 0.
            Assert.Equal(0, BackendInterface.backendDnsReverseLookupFromTrafficIpv4(handle, ref resolved, 0x0A000001));
        }
    }
}
