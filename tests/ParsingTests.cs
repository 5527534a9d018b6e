/*
 * Drives the backend's file parsing the way the UI does. Captures are written to disk, added by
 * path or wildcard pattern, and parsed through a context whose callbacks receive progress and are
 * polled for pause and cancel. The tests check the progress reports, the pause and cancel
 * behaviour, how unreadable files affect the result, which files a pattern picks up, and that pcap
 * and pcapng inputs give the same statistics. After each parse, frame counts are read back from
 * the Ethernet general stats.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace frontend_wpf.Tests
{
    public class ParsingTests
    {
        /// <summary>
        /// Identical Ethernet/IPv4/UDP packets spaced 1000 timestamp units apart. In the pcapng
        /// test an offset of 5000000 prints as five seconds, so the unit is microseconds.
        /// </summary>
        static Packet[] udpPackets(int count) =>
            Enumerable.Range(0, count).Select(i => new Packet(Captures.T0 + i * 1000,
                Frames.Eth("00:11:22:00:00:02", "00:11:22:00:00:01", Frames.IPV4,
                    Frames.Ipv4("10.0.0.1", "10.0.0.2", Frames.UDP, Frames.Udp(5000, 6000, new byte[10]))))).ToArray();

        static uint ethFrameCount(IntPtr handle)
        {
            var stats = new BackendEthernetGeneralStats();
            BackendInterface.initEthernetGeneralStats(ref stats);
            BackendInterface.backendGetL2EthernetGeneralStats(handle, ref stats);
            return stats.ethFrameCount;
        }

        /// <summary>
        /// The callbacks only forward to the given delegates, and progress may be null when a test
        /// ignores it. The backend's return value is passed straight back; these tests expect 0 on
        /// success.
        /// </summary>
        static int parse(IntPtr handle, Func<bool> isPaused, Func<bool> isCanceled,
            List<(ulong num, ulong denom, uint packets, string path)> progress = null)
        {
            var ctx = new BackendInterface.BackendParsingCtx();
            BackendInterface.initBackendParsingCtx(ref ctx);
            ctx.cbProgress = (nint h, ulong num, ulong denom, uint packets, string path) => progress?.Add((num, denom, packets, path));
            ctx.cbIsPaused = (nint h) => isPaused();
            ctx.cbIsCanceled = (nint h) => isCanceled();
            return BackendInterface.backendParseCaptureFilesWithContext(handle, ref ctx);
        }

        [Fact]
        public void ParsesAddedFilesWithProgress()
        {
            string file = Captures.WritePcap(udpPackets(2500));
            IntPtr handle = BackendInterface.backendInit();
            Assert.NotEqual(0, BackendInterface.backendCheckFileSupported(handle, file));
            BackendInterface.backendAddCaptureFile(handle, file);

            var progress = new List<(ulong num, ulong denom, uint packets, string path)>();
            // The callbacks run during this call, so progress is complete once it returns.
            Assert.Equal(0, parse(handle, () => false, () => false, progress));

            Assert.Equal(2500u, ethFrameCount(handle));
            ulong size = (ulong)new FileInfo(file).Length;
            // Progress arrives every 1000 packets and once more at the end, hence 1000, 2000 and
            // 2500 for 2500 packets.
            Assert.Equal(new uint[] { 1000, 2000, 2500 }, progress.Select(p => p.packets));
            // num and denom are byte positions: denom is the file size, and num grows until it
            // reaches that size in the final report, which also names the file.
            Assert.All(progress, p => Assert.Equal(size, p.denom));
            Assert.True(progress[0].num > 0 && progress[0].num < progress[1].num && progress[1].num < size);
            Assert.Equal((size, file), (progress[2].num, progress[2].path));
        }

        [Fact]
        public void WaitsWhilePausedAndStopsWhenCanceled()
        {
            string file = Captures.WritePcap(udpPackets(50));

            // paused for a while, then continued: every packet is parsed
            IntPtr handle = BackendInterface.backendInit();
            BackendInterface.backendAddCaptureFile(handle, file);
            var watch = Stopwatch.StartNew();
            // isPaused stays true for the first 300 ms. Parsing waits instead of skipping, so the
            // call takes at least that long and still parses all 50 packets.
            Assert.Equal(0, parse(handle, () => watch.ElapsedMilliseconds < 300, () => false));
            Assert.True(watch.ElapsedMilliseconds >= 300);
            Assert.Equal(50u, ethFrameCount(handle));

            // canceled after 10 packets
            handle = BackendInterface.backendInit();
            BackendInterface.backendAddCaptureFile(handle, file);
            int calls = 0;
            // isCanceled turns true on its eleventh call, and exactly 10 frames end up counted.
            parse(handle, () => false, () => ++calls > 10);
            Assert.Equal(10u, ethFrameCount(handle));

            // canceled while paused (Cancel -> Yes leaves the pause flag set)
            handle = BackendInterface.backendInit();
            BackendInterface.backendAddCaptureFile(handle, file);
            calls = 0;
            // With the pause never lifting, isCanceled is still polled, and the cancel after 3
            // polls ends parsing before any frame is counted.
            parse(handle, () => true, () => ++calls > 3);
            Assert.Equal(0u, ethFrameCount(handle));
        }

        [Fact]
        public void UnsupportedFilesAreRefusedAndFailTheParsing()
        {
            string dir = Captures.NewDir();
            string text = Path.Combine(dir, "notes.pcap");
            File.WriteAllText(text, "this is not a capture file");
            string capture = Captures.WritePcap(udpPackets(3));

            IntPtr handle = BackendInterface.backendInit();
            // A non-capture file and a path that does not exist are both reported as unsupported
            // with 0.
            Assert.Equal(0, BackendInterface.backendCheckFileSupported(handle, text));
            Assert.Equal(0, BackendInterface.backendCheckFileSupported(handle, Path.Combine(dir, "missing.pcap")));

            BackendInterface.backendAddCaptureFile(handle, text);
            BackendInterface.backendAddCaptureFile(handle, capture);
            // The unreadable file makes the overall result nonzero, yet the valid capture added
            // after it is still parsed.
            Assert.NotEqual(0, parse(handle, () => false, () => false));
            Assert.Equal(3u, ethFrameCount(handle));  // the other files are parsed still
        }

        [Fact]
        public void PatternAddsTheMatchingFilesOfTheDirectory()
        {
            string dir = Captures.NewDir();
            Captures.WritePcap(udpPackets(2), path: Path.Combine(dir, "a1.pcap"));
            Captures.WritePcap(udpPackets(3), path: Path.Combine(dir, "b.pcap"));
            Captures.WritePcap(udpPackets(5), path: Path.Combine(dir, "a2.cap"));

            IntPtr handle = BackendInterface.backendInit();
            // *.pcap picks a1.pcap and b.pcap, so 2 + 3 = 5 frames.
            BackendInterface.backendAddCaptureFilesPattern(handle, Path.Combine(dir, "*.pcap"));
            Assert.Equal(0, parse(handle, () => false, () => false));
            Assert.Equal(5u, ethFrameCount(handle));

            // A fresh handle keeps counts from adding up across the two parses.
            handle = BackendInterface.backendInit();
            // a?.* picks a1.pcap and a2.cap, so 2 + 5 = 7 frames.
            BackendInterface.backendAddCaptureFilesPattern(handle, Path.Combine(dir, "a?.*"));
            Assert.Equal(0, parse(handle, () => false, () => false));
            Assert.Equal(7u, ethFrameCount(handle));
        }

        [Fact]
        public void PcapngGivesTheSameStatsAsPcap()
        {
            var packets = udpPackets(4).Append(new Packet(Captures.T0 + 5000000,
                Frames.Eth("00:11:22:00:00:01", "00:11:22:00:00:02", Frames.IPV4,
                    Frames.Ipv4("10.0.0.2", "10.0.0.1", Frames.TCP, Frames.Tcp(80, 40000, Frames.ACK))))).ToArray();

            IntPtr pcap = Backend.Parse(Captures.WritePcap(packets));
            IntPtr pcapng = Backend.Parse(Captures.WritePcapNg(packets));

            foreach (var handle in new[] { pcap, pcapng })
            {
                Assert.Equal(5u, ethFrameCount(handle));
                Assert.Equal(2, BackendInterface.backendGetIpv4AddrListCount(handle, eBackendAddrListType.SourceAddresses));
                var addr = new BackendIPv4Addr();
                BackendInterface.initIPv4Addr(ref addr);
                var first = new System.Text.StringBuilder(64);
                var last = new System.Text.StringBuilder(64);
                BackendInterface.backendGetIpv4AddrListAt(handle, ref addr, eBackendAddrListType.SourceAddresses, first, first.Capacity, last, last.Capacity, 1);
                Assert.Equal("10.0.0.2", Utils.formatIpv4Addr(addr.addr));
                Assert.Equal("2024-03-01 12:00:05.000000", last.ToString());
            }
        }
    }
}
