/*
 * Builds raw network frames byte by byte and writes them into pcap or pcapng files for the backend
 * to parse. Frames nests headers by concatenation: each helper takes the inner payload as bytes
 * and prepends its own header, so a test composes Eth(Ipv4(Udp(...))) from the inside out. Packet
 * pairs a frame with a microsecond timestamp, and Captures writes a list of them into a fresh
 * temporary directory that is removed when the process exits. Header fields are big-endian through
 * Be16, while BinaryWriter writes the file headers little-endian.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace frontend_wpf.Tests
{
    // Builds the frames and the capture files (pcap, pcapng) that the tests parse.
    static class Frames
    {
        public const ushort IPV4 = 0x0800, IPV6 = 0x86DD, ARP = 0x0806, RARP = 0x8035;
        public const byte TCP = 6, UDP = 17, ICMP = 1;
        public const byte FIN = 0x01, SYN = 0x02, RST = 0x04, PSH = 0x08, ACK = 0x10;

        public static byte[] Mac(string mac) => mac.Split(':').Select(x => Convert.ToByte(x, 16)).ToArray();

        public static byte[] Addr(string addr) => IPAddress.Parse(addr).GetAddressBytes();

        /// <summary>
        /// Gives a big-endian 16-bit field, keeping only the low 16 bits of v: 0x0806 becomes bytes
        /// 0x08 then 0x06.
        /// </summary>
        static byte[] Be16(int v) => new[] { (byte)(v >> 8), (byte)v };

        public static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        public static byte[] Eth(string dst, string src, ushort etherType, byte[] payload, params ushort[] tagTypes)
        {
            // Each tag type is followed by a tag control field of 100 plus its position, so two
            // tags carry IDs 100 and 101; the tags sit between the source MAC and the final
            // EtherType.
            var tags = tagTypes.SelectMany((t, i) => Cat(Be16(t), Be16(100 + i))).ToArray();
            return Cat(Mac(dst), Mac(src), tags, Be16(etherType), payload);
        }

        /// <summary>
        /// Linux cooked header: packet type 0, hardware type 1, address length 6, the 6-byte
        /// address padded to 8 bytes, then the protocol.
        /// </summary>
        public static byte[] Sll(ushort protocol, byte[] payload) =>
            Cat(Be16(0), Be16(1), Be16(6), Mac("02:00:00:00:00:01"), new byte[2], Be16(protocol), payload);

        // IEEE 802.11 data frame with LLC/SNAP
        public static byte[] Wlan(ushort etherType, byte[] payload) =>
            Cat(new byte[] { 0x08, 0x01 }, new byte[2], Mac("02:00:00:00:00:0a"), Mac("02:00:00:00:00:0b"), Mac("02:00:00:00:00:0c"),
                new byte[2], new byte[] { 0xAA, 0xAA, 0x03, 0, 0, 0 }, Be16(etherType), payload);

        public static byte[] Ipv4(string src, string dst, byte proto, byte[] payload,
            bool dontFrag = false, byte[] options = null, bool badChecksum = false, int fragOffset = 0, bool moreFrags = false)
        {
            options ??= new byte[0];
            // The header length goes into the low nibble in 4-byte units, so options must be a
            // multiple of 4 bytes; the 4 option bytes used in IpTests give 24 bytes and a nibble
            // of 6.
            int headerLen = 20 + options.Length;
            // The DF bit 0x4000 and MF bit 0x2000 share the field with the offset, which is taken
            // as the raw value in 8-byte units, so fragOffset 2 marks data starting at byte 16.
            int frag = (dontFrag ? 0x4000 : 0) | (moreFrags ? 0x2000 : 0) | fragOffset;
            byte[] h = Cat(new[] { (byte)(0x40 | headerLen / 4), (byte)0 }, Be16(headerLen + payload.Length), Be16(1), Be16(frag),
                new[] { (byte)64, proto }, new byte[2], Addr(src), Addr(dst), options);
            // The checksum field is still zero here, so summing every 16-bit word and folding the
            // carries back in gives the header's ones' complement sum; inverting it yields the
            // value that makes a receiver's sum come out as 0xFFFF.
            int sum = 0;
            for (int i = 0; i < h.Length; i += 2) sum += (h[i] << 8) | h[i + 1];
            while ((sum >> 16) != 0) sum = (sum & 0xFFFF) + (sum >> 16);
            // & binds tighter than ^, so badChecksum flips only the lowest bit of the correct
            // checksum, leaving it off by one.
            int checksum = ~sum & 0xFFFF ^ (badChecksum ? 1 : 0);
            h[10] = (byte)(checksum >> 8);
            h[11] = (byte)checksum;
            return Cat(h, payload);
        }

        public static byte[] Ipv6(string src, string dst, byte next, byte[] payload, bool hopByHop = false)
        {
            // Hop-by-hop header: its next-header byte carries the original protocol, and length 0
            // means 8 bytes, followed by a PadN option of 4 zero bytes. The fixed header's next
            // header becomes 0, and its payload length includes these 8 bytes.
            if (hopByHop) payload = Cat(new byte[] { next, 0, 1, 4, 0, 0, 0, 0 }, payload);
            return Cat(new byte[] { 0x60, 0, 0, 0 }, Be16(payload.Length), new[] { hopByHop ? (byte)0 : next, (byte)64 }, Addr(src), Addr(dst), payload);
        }

        public static byte[] Tcp(int srcPort, int dstPort, byte flags, byte[] payload = null, byte[] options = null)
        {
            options ??= new byte[0];
            payload ??= new byte[0];
            // Sequence and acknowledgement numbers are zero, and the data offset in 4-byte words
            // sits in the high nibble (20 bytes give 0x50). The window is 65535, and the checksum
            // and urgent pointer stay zero.
            return Cat(Be16(srcPort), Be16(dstPort), new byte[8], new[] { (byte)((20 + options.Length) / 4 << 4), flags },
                Be16(65535), new byte[4], options, payload);
        }

        public static byte[] Http(string text) => Encoding.ASCII.GetBytes(text);

        // TCP options of a SYN: window scaling, SACK permitted, timestamps (padded to 4 bytes)
        public static byte[] TcpOptions(bool windowScaling, bool sack, bool timestamps)
        {
            var o = new List<byte>();
            // NOPs (kind 1) pad each option to a 4-byte group, so any combination keeps the option
            // length the multiple of 4 that Tcp's data offset needs. The options are window scale
            // shift 7, SACK permitted, and timestamps with value 1 and echo 0.
            if (windowScaling) o.AddRange(new byte[] { 1, 3, 3, 7 });
            if (sack) o.AddRange(new byte[] { 1, 1, 4, 2 });
            if (timestamps) o.AddRange(new byte[] { 1, 1, 8, 10, 0, 0, 0, 1, 0, 0, 0, 0 });
            return o.ToArray();
        }

        /// <summary>
        /// The UDP length covers the 8-byte header plus the payload; a zero checksum means none
        /// under IPv4.
        /// </summary>
        public static byte[] Udp(int srcPort, int dstPort, byte[] payload) =>
            Cat(Be16(srcPort), Be16(dstPort), Be16(8 + payload.Length), new byte[2], payload);

        /// <summary>
        /// ARP for Ethernet and IPv4: hardware type 1, protocol type 0x0800, address lengths 6 and
        /// 4, then the sender and target pairs.
        /// </summary>
        public static byte[] Arp(int op, string senderMac, string senderIp, string targetMac, string targetIp) =>
            Cat(Be16(1), Be16(IPV4), new byte[] { 6, 4 }, Be16(op), Mac(senderMac), Addr(senderIp), Mac(targetMac), Addr(targetIp));

        static byte[] DnsName(string name) =>
            Cat(name.Split('.').Select(l => Cat(new[] { (byte)l.Length }, Encoding.ASCII.GetBytes(l))).SelectMany(l => l).ToArray(), new byte[1]);

        /// <summary>
        /// Query header: a fixed ID, the recursion-desired flag, one question and no other records;
        /// the question asks for type A, class IN.
        /// </summary>
        public static byte[] DnsQuery(string name) =>
            Cat(Be16(0x1234), Be16(0x0100), Be16(1), Be16(0), Be16(0), Be16(0), DnsName(name), Be16(1), Be16(1));

        // reply to one question; each answer is an A record whose name points to the question (compressed)
        public static byte[] DnsReply(string name, int rcode, params string[] answerAddrs) =>
            Cat(Be16(0x1234), Be16(0x8180 | rcode), Be16(1), Be16(answerAddrs.Length), Be16(0), Be16(0), DnsName(name), Be16(1), Be16(1),
                answerAddrs.Select(a => Cat(new byte[] { 0xC0, 12 }, Be16(1), Be16(1), new byte[] { 0, 0, 0, 60 }, Be16(4), Addr(a))).SelectMany(a => a).ToArray());
    }

    /// <summary>
    /// One captured frame with its timestamp in microseconds since the Unix epoch.
    /// </summary>
    class Packet
    {
        public long TsUs;
        public byte[] Frame;

        public Packet(long tsUs, byte[] frame)
        {
            TsUs = tsUs;
            Frame = frame;
        }
    }

    static class Captures
    {
        /// <summary>
        /// Standard link-layer header type numbers, written into the capture file headers.
        /// </summary>
        public const int LINKTYPE_ETHERNET = 1, LINKTYPE_IEEE802_11 = 105, LINKTYPE_LINUX_SLL = 113;

        // 2024-03-01 12:00:00 UTC
        public const long T0 = 1709294400L * 1000000;

        public static string NewDir()
        {
            // A GUID per call keeps the directories of separate calls apart; each one is deleted
            // with its contents at process exit.
            string dir = Path.Combine(Path.GetTempPath(), "frontend_wpf_tests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(dir, true);
            return dir;
        }

        public static string WritePcap(IEnumerable<Packet> packets, int linkType = LINKTYPE_ETHERNET, string path = null)
        {
            path ??= Path.Combine(NewDir(), "capture.pcap");
            using var w = new BinaryWriter(File.Create(path));
            // Standard pcap global header: the magic, whose byte order tells readers the file is
            // little-endian, then version 2.4, zone and accuracy 0, snap length 65535 and the link
            // type.
            w.Write(0xA1B2C3D4u);
            w.Write((ushort)2);
            w.Write((ushort)4);
            w.Write(0);
            w.Write(0u);
            w.Write(65535u);
            w.Write((uint)linkType);
            foreach (var p in packets)
            {
                // Each record splits the microsecond timestamp into whole seconds and remaining
                // microseconds, so T0 + 10250000 becomes T0's seconds + 10 and 250000 µs. Captured
                // and original lengths are equal, so no frame is truncated.
                w.Write((uint)(p.TsUs / 1000000));
                w.Write((uint)(p.TsUs % 1000000));
                w.Write((uint)p.Frame.Length);
                w.Write((uint)p.Frame.Length);
                w.Write(p.Frame);
            }
            return path;
        }

        public static string WritePcapNg(IEnumerable<Packet> packets, int linkType = LINKTYPE_ETHERNET)
        {
            string path = Path.Combine(NewDir(), "capture.pcapng");
            using var w = new BinaryWriter(File.Create(path));
            void block(uint type, byte[] body)
            {
                // Bodies are padded to 4 bytes, and the total length, written before and after the
                // body, also counts the 12 bytes of type and both lengths: a 7-byte body pads to
                // 8, for a total of 20.
                int padded = (body.Length + 3) / 4 * 4;
                w.Write(type);
                w.Write((uint)(12 + padded));
                w.Write(body);
                w.Write(new byte[padded - body.Length]);
                w.Write((uint)(12 + padded));
            }
            // Section header block: byte-order magic, version 1.0, and section length -1, meaning
            // unspecified.
            block(0x0A0D0D0A, Frames.Cat(BitConverter.GetBytes(0x1A2B3C4Du), BitConverter.GetBytes((ushort)1), BitConverter.GetBytes((ushort)0), BitConverter.GetBytes(-1L)));
            // Interface description block: link type, reserved bytes and snap length. With no
            // timestamp resolution option, packet times are read as microseconds.
            block(1, Frames.Cat(BitConverter.GetBytes((ushort)linkType), new byte[2], BitConverter.GetBytes(65535u)));
            foreach (var p in packets)
            {
                // Enhanced packet block on interface 0, with the 64-bit microsecond timestamp
                // split into its high and low 32-bit halves.
                block(6, Frames.Cat(BitConverter.GetBytes(0u), BitConverter.GetBytes((uint)(p.TsUs >> 32)), BitConverter.GetBytes((uint)p.TsUs),
                    BitConverter.GetBytes((uint)p.Frame.Length), BitConverter.GetBytes((uint)p.Frame.Length), p.Frame));
            }
            return path;
        }
    }
}
