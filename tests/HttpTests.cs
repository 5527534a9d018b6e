/*
 * Checks the backend's HTTP tables against a capture of six IPv4 messages, three requests and
 * their responses from two clients, plus one IPv6 request with no response. Each test reparses the
 * capture through parseHttp, then reads lists by count and index into reusable structs. The lists
 * cover request targets with host and target filters, user agents, status codes, server software,
 * content types, and requests grouped by client address.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace frontend_wpf.Tests
{
    public class HttpTests
    {
        const string MAC1 = "00:11:22:00:00:01", MAC2 = "00:11:22:00:00:02";
        const string CLIENT1 = "10.0.0.1", CLIENT2 = "10.0.0.3", SERVER = "10.0.0.80";

        /// <summary>
        /// Every message fits in one TCP segment with ACK and PSH set, timestamped us microseconds
        /// after T0.
        /// </summary>
        static Packet http(long us, string src, string dst, int srcPort, int dstPort, string text) =>
            new Packet(Captures.T0 + us, Frames.Eth(MAC2, MAC1, Frames.IPV4,
                Frames.Ipv4(src, dst, Frames.TCP, Frames.Tcp(srcPort, dstPort, Frames.ACK | Frames.PSH, Frames.Http(text)))));

        /// <summary>
        /// The cdn.example.org request writes its header names in lower case, and the tests expect
        /// its host and user agent to be picked up like the capitalised ones.
        /// </summary>
        static IntPtr parseHttp() => Backend.Parse(new[]
        {
            http(0, CLIENT1, SERVER, 50000, 80, "GET /index.html HTTP/1.1\r\nHost: example.com\r\nUser-Agent: curl/8.0\r\nAccept: */*\r\n\r\n"),
            http(1000, SERVER, CLIENT1, 80, 50000, "HTTP/1.1 200 OK\r\nServer: nginx\r\nContent-Type: text/html\r\n\r\n<html></html>"),
            http(2000, CLIENT2, SERVER, 50001, 80, "GET /img.png HTTP/1.1\r\nhost: cdn.example.org\r\nuser-agent: Mozilla/5.0\r\n\r\n"),
            http(3000, SERVER, CLIENT2, 80, 50001, "HTTP/1.1 404 Not Found\r\nServer: nginx\r\nContent-Type: text/plain\r\n\r\n"),
            http(4000, CLIENT1, SERVER, 50002, 80, "POST /index.html HTTP/1.0\r\nHost: example.com\r\nUser-Agent: curl/8.0\r\n\r\nform=1"),
            http(5000, SERVER, CLIENT1, 80, 50002, "HTTP/1.0 200 OK\r\n\r\n"),
            new Packet(Captures.T0, Frames.Eth(MAC2, MAC1, Frames.IPV6, Frames.Ipv6("fe80::1", "fe80::80", Frames.TCP,
                Frames.Tcp(50003, 80, Frames.ACK, Frames.Http("GET /v6 HTTP/1.1\r\nHost: example.com\r\n\r\n"))))),
        });

        [Fact]
        public void RequestTargetsWithEachFilter()
        {
            IntPtr handle = parseHttp();
            var target = new BackendHttpRequestTarget();
            BackendInterface.initHttpRequestTarget(ref target);

            (string, string, uint) read() => (target.hostHeaderVal, target.requestTarget, target.count);

            // There are three distinct host/target pairs: the GET and the POST of /index.html on
            // example.com merge into one entry with count 2. The list is ordered by host then
            // target, and the IPv6 request is included.
            Assert.Equal(3, BackendInterface.backendGetHttpRequestTargetsCount(handle));
            var all = Enumerable.Range(0, 3).Select(i => { BackendInterface.backendGetHttpRequestTargetsAt(handle, ref target, i); return read(); });
            Assert.Equal(new[] { ("cdn.example.org", "/img.png", 1u), ("example.com", "/index.html", 2u), ("example.com", "/v6", 1u) }, all);

            // Of the three entries, the two on example.com match; index 1 is /v6 because
            // /index.html sorts first.
            Assert.Equal(2, BackendInterface.backendGetHttpRequestTargetsFilteredByHostCount(handle, "example.com"));
            BackendInterface.backendGetHttpRequestTargetsFilteredByHostAt(handle, ref target, "example.com", 1);
            Assert.Equal(("example.com", "/v6", 1u), read());

            Assert.Equal(1, BackendInterface.backendGetHttpRequestTargetsFilteredByReqTargetCount(handle, ".png"));
            BackendInterface.backendGetHttpRequestTargetsFilteredByReqTargetAt(handle, ref target, ".png", 0);
            Assert.Equal(("cdn.example.org", "/img.png", 1u), read());

            // "example" matches the host example.com, so the host filter is not an exact
            // comparison. Both filters must match, so cdn together with index finds nothing.
            Assert.Equal(1, BackendInterface.backendGetHttpRequestTargetsFilteredByHostAndReqTargetCount(handle, "example", "index"));
            BackendInterface.backendGetHttpRequestTargetsFilteredByHostAndReqTargetAt(handle, ref target, "example", "index", 0);
            Assert.Equal(("example.com", "/index.html", 2u), read());
            Assert.Equal(0, BackendInterface.backendGetHttpRequestTargetsFilteredByHostAndReqTargetCount(handle, "cdn", "index"));
        }

        [Fact]
        public void UserAgentsStatusCodesServerSoftwareAndContentTypes()
        {
            IntPtr handle = parseHttp();

            var ua = new BackendHttpUserAgent();
            BackendInterface.initHttpUserAgent(ref ua);
            // Sorting is ordinal, so "Mozilla/5.0" comes before "curl/8.0"; curl sent two
            // requests.
            Assert.Equal(2, BackendInterface.backendGetHttpUserAgentsCount(handle));
            var agents = Enumerable.Range(0, 2).Select(i => { BackendInterface.backendGetHttpUserAgentsAt(handle, ref ua, i); return (ua.userAgent, ua.count); });
            Assert.Equal(new[] { ("Mozilla/5.0", 1u), ("curl/8.0", 2u) }, agents);

            var code = new BackendHttpStatusCode();
            BackendInterface.initHttpStatusCode(ref code);
            // Two 200 responses and one 404, each with a 64-bit count.
            Assert.Equal(2, BackendInterface.backendGetHttpStatusCodeCount(handle));
            var codes = Enumerable.Range(0, 2).Select(i => { BackendInterface.backendGetHttpStatusCodeAt(handle, ref code, i); return (code.statusCode, code.count); });
            Assert.Equal(new[] { (200u, 2ul), (404u, 1ul) }, codes);

            var server = new BackendHttpServerSoftware();
            BackendInterface.initHttpServerSoftware(ref server);
            // Only two responses carry a Server header, both nginx; the HTTP/1.0 response has no
            // headers at all.
            Assert.Equal(1, BackendInterface.backendGetHttpServerSoftwareCount(handle));
            BackendInterface.backendGetHttpServerSoftwareAt(handle, ref server, 0);
            Assert.Equal(("nginx", 2ul), (server.serverSoftware, server.count));

            var type = new BackendHttpContentType();
            BackendInterface.initHttpContentType(ref type);
            // text/html and text/plain appear once each; the response without Content-Type adds
            // nothing.
            Assert.Equal(2, BackendInterface.backendGetHttpContentTypesCount(handle));
            var types = Enumerable.Range(0, 2).Select(i => { BackendInterface.backendGetHttpContentTypesAt(handle, ref type, i); return (type.contentType, type.count); });
            Assert.Equal(new[] { ("text/html", 1ul), ("text/plain", 1ul) }, types);
        }

        [Fact]
        public void PerClientRequestTargets()
        {
            IntPtr handle = parseHttp();
            var addr = new BackendIPv4Addr();
            var target = new BackendHttpRequestTarget();
            var ua = new BackendHttpUserAgent();
            BackendInterface.initIPv4Addr(ref addr);
            BackendInterface.initHttpRequestTarget(ref target);
            BackendInterface.initHttpUserAgent(ref ua);
            var ts = new StringBuilder(32);

            // IPv4 clients only, in address order, each with its requests in capture order
            Assert.Equal(2, BackendInterface.backendGetHttpPerClientHostEntryHostCount(handle));
            // CLIENT1 sent two requests, the GET at T0 and the POST 4000 µs later, and CLIENT2
            // sent one; the IPv6 client is left out.
            Assert.Equal(2, BackendInterface.backendGetHttpPerClientHostEntryCountHostAt(handle, 0));
            Assert.Equal(1, BackendInterface.backendGetHttpPerClientHostEntryCountHostAt(handle, 1));

            string entry(int host, int index)
            {
                // Fills the address, timestamp text, target and user agent for the index-th
                // request of the host-th client. The timestamp keeps microseconds, so 4000 µs
                // after T0 prints as .004000.
                BackendInterface.backendGetHttpPerClientHostEntryAt(handle, ref addr, ts, ts.Capacity, ref target, ref ua, host, index);
                return $"{Utils.formatIpv4Addr(addr.addr)} {ts} {target.hostHeaderVal}{target.requestTarget} {ua.userAgent}";
            }
            Assert.Equal("10.0.0.1 2024-03-01 12:00:00.000000 example.com/index.html curl/8.0", entry(0, 0));
            Assert.Equal("10.0.0.1 2024-03-01 12:00:00.004000 example.com/index.html curl/8.0", entry(0, 1));
            Assert.Equal("10.0.0.3 2024-03-01 12:00:00.002000 cdn.example.org/img.png Mozilla/5.0", entry(1, 0));
            Assert.Equal("10.0.0.3 2024-03-01 12:00:00.002000 cdn.example.org/img.png Mozilla/5.0", entry(1, 1));  // outside: unchanged
        }
    }
}
