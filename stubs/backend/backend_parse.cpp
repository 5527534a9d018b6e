// Stand-in for backend.dll: dissection of the frames that libpcap reads from the capture
// files (Ethernet, Linux cooked, IEEE 802.11 data frames; ARP, IPv4, IPv6, TCP, UDP,
// DNS over UDP port 53, HTTP/1.x over TCP port 80), counted into the State.
#include "backend.h"

#include <pcap/dlt.h>

#include <algorithm>
#include <cstring>

namespace
{

uint16_t rd16(const uint8_t* p) { return (uint16_t)((p[0] << 8) | p[1]); }
uint32_t rd32(const uint8_t* p) { return ((uint32_t)rd16(p) << 16) | rd16(p + 2); }
uint64_t rd48(const uint8_t* p) { return ((uint64_t)rd16(p) << 32) | rd32(p + 2); }

struct Packet
{
    int link;
    int64_t tsUs;
    uint32_t frameLen;
};

void countFrame(L2Stats& l2, uint32_t frameLen)
{
    if (l2.frames == 0 || frameLen < l2.minSize) l2.minSize = frameLen;
    if (frameLen > l2.maxSize) l2.maxSize = frameLen;
    l2.frames++;
    l2.sizeHisto[frameLen]++;
}

void noteRole(AddrRole& role, int64_t tsUs)
{
    if (!role.seen || tsUs < role.firstUs) role.firstUs = tsUs;
    if (!role.seen || tsUs > role.lastUs) role.lastUs = tsUs;
    role.seen = true;

    int64_t sec = tsUs / 1000000;
    if (role.seconds.empty() || role.seconds.back() != sec) role.seconds.push_back(sec);
}

// ---- DNS ----

// reads a (possibly compressed) name at off; returns false when it is malformed
bool readDnsName(const uint8_t* d, uint32_t len, uint32_t& off, std::string& name)
{
    name.clear();
    uint32_t pos = off;
    bool jumped = false;
    for (int hops = 0; hops < 64; hops++)
    {
        if (pos >= len) return false;
        uint8_t labelLen = d[pos];
        if ((labelLen & 0xC0) == 0xC0)
        {
            if (pos + 1 >= len) return false;
            if (!jumped) off = pos + 2;
            jumped = true;
            pos = ((labelLen & 0x3F) << 8) | d[pos + 1];
            continue;
        }
        if (labelLen == 0)
        {
            if (!jumped) off = pos + 1;
            return true;
        }
        if (labelLen > 63 || pos + 1 + labelLen > len) return false;
        if (!name.empty()) name += '.';
        name.append((const char*)d + pos + 1, labelLen);
        pos += 1 + labelLen;
    }
    return false;
}

void dissectDns(State& s, bool overIpv6, const uint8_t* d, uint32_t len)
{
    if (len < 12) return;

    (overIpv6 ? s.dns.overUdpOverIpv6PacketCount : s.dns.overUdpOverIpv4PacketCount)++;

    bool isReply = (d[2] & 0x80) != 0;
    uint32_t rcode = d[3] & 0x0F;
    uint16_t questionCount = rd16(d + 4), answerCount = rd16(d + 6);

    std::vector<std::string> questions;
    uint32_t off = 12;
    std::string name;
    for (int i = 0; i < questionCount; i++)
    {
        if (!readDnsName(d, len, off, name) || off + 4 > len) break;
        questions.push_back(name);
        off += 4;
    }

    if (!isReply)
    {
        s.dns.queryPacketCount++;
        for (auto& q : questions) s.dnsQueried[q]++;
        return;
    }

    s.dns.replyPacketCount++;
    if (rcode < 6) s.dns.replyCount[rcode]++;

    for (int i = 0; i < answerCount; i++)
    {
        if (!readDnsName(d, len, off, name) || off + 10 > len) break;
        uint16_t type = rd16(d + off), cls = rd16(d + off + 2), rdLen = rd16(d + off + 8);
        off += 10;
        if (off + rdLen > len) break;
        if (type == 1 && cls == 1 && rdLen == 4)
        {
            uint32_t addr = rd32(d + off);
            s.dnsResolved[{name, addr}]++;
            s.dnsReverse.emplace(addr, name);
        }
        off += rdLen;
    }

    if (rcode == 3 || answerCount == 0)
    {
        for (auto& q : questions) s.dnsUnresolved[q]++;
    }
}

// ---- HTTP ----

std::string trim(const std::string& str)
{
    size_t b = str.find_first_not_of(" \t"), e = str.find_last_not_of(" \t");
    return (b == std::string::npos) ? "" : str.substr(b, e - b + 1);
}

bool equalsNoCase(const std::string& a, const char* b)
{
    if (a.size() != strlen(b)) return false;
    for (size_t i = 0; i < a.size(); i++)
    {
        if (tolower((unsigned char)a[i]) != tolower((unsigned char)b[i])) return false;
    }
    return true;
}

// value of a header in the head of an HTTP message ("" when it is not there)
std::string httpHeader(const std::vector<std::string>& lines, const char* headerName)
{
    for (size_t i = 1; i < lines.size(); i++)
    {
        size_t colon = lines[i].find(':');
        if (colon != std::string::npos && equalsNoCase(trim(lines[i].substr(0, colon)), headerName))
            return trim(lines[i].substr(colon + 1));
    }
    return "";
}

// returns false when the payload isn't the start of an HTTP/1.x request or response
bool dissectHttp(State& s, const Packet& pk, bool isRequest, uint32_t clientIpv4, bool overIpv4,
                 const uint8_t* d, uint32_t len)
{
    std::string text((const char*)d, len);
    size_t headEnd = text.find("\r\n\r\n");
    if (headEnd != std::string::npos) text.resize(headEnd);

    std::vector<std::string> lines;
    for (size_t pos = 0; pos <= text.size();)
    {
        size_t eol = text.find("\r\n", pos);
        if (eol == std::string::npos) eol = text.size();
        lines.push_back(text.substr(pos, eol - pos));
        pos = eol + 2;
    }
    const std::string& first = lines[0];

    if (isRequest)
    {
        size_t sp1 = first.find(' '), sp2 = first.rfind(' ');
        if (sp1 == std::string::npos || sp1 == 0 || sp2 <= sp1 || first.compare(sp2 + 1, 7, "HTTP/1.") != 0) return false;
        for (size_t i = 0; i < sp1; i++)
        {
            if (first[i] < 'A' || first[i] > 'Z') return false;
        }

        HttpRequestEntry entry{pk.tsUs, httpHeader(lines, "Host"), first.substr(sp1 + 1, sp2 - sp1 - 1), httpHeader(lines, "User-Agent")};
        s.httpRequestTargets[{entry.host, entry.target}]++;
        if (!entry.userAgent.empty()) s.httpUserAgents[entry.userAgent]++;
        if (overIpv4) s.httpPerClient[clientIpv4].push_back(entry);
        return true;
    }

    if (first.compare(0, 7, "HTTP/1.") != 0 || first.size() < 12 || first[8] != ' ') return false;
    for (int i = 9; i < 12; i++)
    {
        if (first[i] < '0' || first[i] > '9') return false;
    }
    s.httpStatusCodes[(uint32_t)std::stoul(first.substr(9, 3))]++;

    std::string server = httpHeader(lines, "Server"), contentType = httpHeader(lines, "Content-Type");
    if (!server.empty()) s.httpServerSoftware[server]++;
    if (!contentType.empty()) s.httpContentTypes[contentType]++;
    return true;
}

// ---- TCP, UDP ----

const int OPT_WINDOW_SCALING = 1, OPT_SACK_PERMITTED = 2, OPT_TIMESTAMPS = 4;

uint8_t tcpOptions(const uint8_t* opt, uint32_t optLen)
{
    uint8_t found = 0;
    for (uint32_t i = 0; i < optLen;)
    {
        uint8_t kind = opt[i];
        if (kind == 0) break;
        if (kind == 1) { i++; continue; }
        if (i + 1 >= optLen || opt[i + 1] < 2) break;
        if (kind == 3) found |= OPT_WINDOW_SCALING;
        if (kind == 4) found |= OPT_SACK_PERMITTED;
        if (kind == 8) found |= OPT_TIMESTAMPS;
        i += opt[i + 1];
    }
    return found;
}

void trackTcpConnection(State& s, const Packet& pk, const std::string& srcEndpoint, const std::string& dstEndpoint,
                        uint8_t flags, uint8_t options, uint32_t payloadLen)
{
    const uint8_t FIN = 0x01, SYN = 0x02, RST = 0x04, ACK = 0x10;
    bool syn = flags & SYN, ack = flags & ACK, rst = flags & RST;

    std::string key = std::min(srcEndpoint, dstEndpoint) + std::max(srcEndpoint, dstEndpoint);
    bool isNew = s.tcpConns.find(key) == s.tcpConns.end();
    TcpConn& c = s.tcpConns[key];
    if (isNew) c.clientEndpoint = (syn && ack) ? dstEndpoint : srcEndpoint;
    bool fromClient = (srcEndpoint == c.clientEndpoint);

    bool unexpected = (c.reset && !rst);
    if (syn && !ack)
    {
        if (c.synAckSeen) unexpected = true;
        else if (!c.synSeen) { c.synSeen = true; c.synOptions = options; c.synUs = pk.tsUs; }
    }
    else if (syn && ack)
    {
        if (!c.synSeen) unexpected = true;
        else if (!c.synAckSeen) { c.synAckSeen = true; c.synAckOptions = options; c.synAckUs = pk.tsUs; }
    }
    else if (!rst)
    {
        if (!c.synAckSeen) unexpected = true;
        if (payloadLen > 0 && (fromClient ? c.finFromClient : c.finFromServer)) unexpected = true;
    }

    if (flags & FIN) (fromClient ? c.finFromClient : c.finFromServer) = true;
    if (rst) c.reset = true;
    if (unexpected) s.tcp.tcpStreamsUnexpectedProtoFlow++;
}

// src and dst are 16 bytes (IPv4 addresses in the first 4)
void dissectTcp(State& s, const Packet& pk, bool overIpv6, const uint8_t* src, const uint8_t* dst,
                const uint8_t* d, uint32_t len)
{
    BackendTcpGeneralStats& t = s.tcp;
    t.packetCount++;
    if (overIpv6)
    {
        t.overIpv6PacketCount++;
        t.overIpv6GrossTrafficInBytes += pk.frameLen;
        t.packetCountOverIpv6[pk.link]++;
        t.overIpv6GrossTrafficInBytesPerLink[pk.link] += pk.frameLen;
    }
    else
    {
        t.overIpv4PacketCount++;
        t.overIpv4GrossTrafficInBytes += pk.frameLen;
        t.packetCountOverIpv4[pk.link]++;
        t.overIpv4GrossTrafficInBytesPerLink[pk.link] += pk.frameLen;
    }

    uint32_t headerLen = (len >= 20) ? (d[12] >> 4) * 4u : 0;
    if (headerLen < 20 || headerLen > len)
    {
        (overIpv6 ? t.overIpv6PacketSkippedUnhandled : t.overIpv4PacketSkippedUnhandled)++;
        return;
    }

    uint16_t srcPort = rd16(d), dstPort = rd16(d + 2);
    s.tcpSourcePorts[srcPort] = true;
    s.tcpDestPorts[dstPort] = true;

    size_t addrLen = overIpv6 ? 16 : 4;
    std::string srcEndpoint = std::string((const char*)src, addrLen) + std::string((const char*)d, 2);
    std::string dstEndpoint = std::string((const char*)dst, addrLen) + std::string((const char*)d + 2, 2);
    uint32_t payloadLen = len - headerLen;
    trackTcpConnection(s, pk, srcEndpoint, dstEndpoint, d[13], tcpOptions(d + 20, headerLen - 20), payloadLen);

    if (srcPort == 80 || dstPort == 80)
    {
        if (payloadLen > 0 && !dissectHttp(s, pk, dstPort == 80, overIpv6 ? 0 : rd32(src), !overIpv6, d + headerLen, payloadLen))
            (overIpv6 ? t.overIpv6PacketSkippedUnhandled : t.overIpv4PacketSkippedUnhandled)++;
    }
    else if (srcPort == 53 || dstPort == 53)
        (overIpv6 ? t.overIpv6PacketSkippedUnsupported : t.overIpv4PacketSkippedUnsupported)++;  // DNS over TCP
    else
        (overIpv6 ? t.overIpv6PacketSkippedNoHigherLevelPortMapping : t.overIpv4PacketSkippedNoHigherLevelPortMapping)++;
}

void dissectUdp(State& s, bool overIpv6, const uint8_t* d, uint32_t len)
{
    if (len < 8) return;
    if (rd16(d) == 53 || rd16(d + 2) == 53) dissectDns(s, overIpv6, d + 8, len - 8);
}

// ---- IP, ARP ----

void dissectIpv4(State& s, const Packet& pk, const uint8_t* d, uint32_t len)
{
    if (len < 20 || (d[0] >> 4) != 4) return;
    uint32_t headerLen = (d[0] & 0x0F) * 4u;
    if (headerLen < 20 || headerLen > len) return;

    BackendIPv4GeneralStats& st = s.ipv4;
    st.packetCount++;
    (pk.link == LINK_ETH ? st.packetsInEthFramesCount :
     pk.link == LINK_IEEE80211 ? st.packetsInIeee80211FramesCount : st.packetsInLinuxCookedFramesCount)++;

    uint32_t sum = 0;
    for (uint32_t i = 0; i < headerLen; i += 2) sum += rd16(d + i);
    while (sum >> 16) sum = (sum & 0xFFFF) + (sum >> 16);
    if (sum != 0xFFFF) st.packetCountWrongChecksum++;

    uint16_t fragField = rd16(d + 6);
    bool isFragment = (fragField & 0x2000) || (fragField & 0x1FFF);
    if (fragField & 0x4000) st.packetCountDontFrag++;
    if (isFragment) st.packetCountFrags++;
    if (headerLen > 20) st.packetCountWithIpOptions++;

    uint8_t proto = d[9];
    uint32_t src = rd32(d + 12), dst = rd32(d + 16);
    Ipv4AddrInfo& srcInfo = s.ipv4Addrs[src];
    Ipv4AddrInfo& dstInfo = s.ipv4Addrs[dst];
    noteRole(srcInfo.asSource, pk.tsUs);
    noteRole(dstInfo.asDest, pk.tsUs);

    BackendIPv4InterAddrGeneralStats& inter = s.ipv4InterAddr[{std::min(src, dst), std::max(src, dst)}];
    inter.ipv4PacketCount++;
    inter.gTrafficExchanged += pk.frameLen;
    if (proto == 6)
    {
        srcInfo.tcpPktsSent++; srcInfo.tcpBytesSent += pk.frameLen;
        dstInfo.tcpPktsRcvd++; dstInfo.tcpBytesRcvd += pk.frameLen;
        inter.tcpPktsExchanged++; inter.tcpGTrafficExchanged += pk.frameLen;
    }
    else if (proto == 17)
    {
        srcInfo.udpPktsSent++; srcInfo.udpBytesSent += pk.frameLen;
        dstInfo.udpPktsRcvd++; dstInfo.udpBytesRcvd += pk.frameLen;
        inter.udpPktsExchanged++; inter.udpGTrafficExchanged += pk.frameLen;
    }
    else if (proto == 1)
    {
        inter.icmpv4PacketsExchanged++; inter.icmpv4GTrafficExchanged += pk.frameLen;
    }

    if (fragField & 0x1FFF) return;  // no transport header in later fragments

    uint32_t totalLen = std::min<uint32_t>(rd16(d + 2), len);
    if (totalLen < headerLen) return;
    uint8_t srcBytes[16] = {}, dstBytes[16] = {};
    memcpy(srcBytes, d + 12, 4);
    memcpy(dstBytes, d + 16, 4);
    if (proto == 6) dissectTcp(s, pk, false, srcBytes, dstBytes, d + headerLen, totalLen - headerLen);
    if (proto == 17) dissectUdp(s, false, d + headerLen, totalLen - headerLen);
}

void dissectIpv6(State& s, const Packet& pk, const uint8_t* d, uint32_t len)
{
    if (len < 40 || (d[0] >> 4) != 6) return;

    BackendIPv6GeneralStats& st = s.ipv6;
    st.packetCount++;
    (pk.link == LINK_ETH ? st.packetsInEthFramesCount :
     pk.link == LINK_IEEE80211 ? st.packetsInIeee80211FramesCount : st.packetsInLinuxCookedFramesCount)++;

    uint32_t end = std::min<uint32_t>(40 + rd16(d + 4), len);
    uint8_t next = d[6];
    uint32_t off = 40;
    bool hasExtHeaders = false, laterFragment = false;
    while ((next == 0 || next == 43 || next == 44 || next == 51 || next == 60) && off + 8 <= end)
    {
        hasExtHeaders = true;
        uint32_t extLen = (next == 44) ? 8 : (next == 51) ? (d[off + 1] + 2) * 4u : (d[off + 1] + 1) * 8u;
        if (next == 44 && (rd16(d + off + 2) & 0xFFF8)) laterFragment = true;
        next = d[off];
        off += extLen;
    }
    if (hasExtHeaders) st.packetCountWithIpOptions++;
    if (laterFragment || off > end) return;

    if (next == 6) dissectTcp(s, pk, true, d + 8, d + 24, d + off, end - off);
    if (next == 17) dissectUdp(s, true, d + off, end - off);
}

void dissectArp(State& s, bool isRarp, const uint8_t* d, uint32_t len)
{
    s.arp.packetCount++;
    if (len < 8) return;

    uint16_t op = rd16(d + 6);
    if (isRarp || op == 3 || op == 4) s.arp.rarpPacketCount++;
    else if (op == 1) s.arp.requestPacketCount++;
    else if (op == 2) s.arp.replyPacketCount++;

    // Ethernet / IPv4 sender pair
    if (len >= 28 && rd16(d) == 1 && rd16(d + 2) == 0x0800 && d[4] == 6 && d[5] == 4)
        s.arpMappings.insert({rd48(d + 8), rd32(d + 14)});
}

void dissectEthertype(State& s, const Packet& pk, uint16_t etherType, const uint8_t* d, uint32_t len)
{
    switch (etherType)
    {
        case 0x0800: dissectIpv4(s, pk, d, len); break;
        case 0x86DD: dissectIpv6(s, pk, d, len); break;
        case 0x0806: dissectArp(s, false, d, len); break;
        case 0x8035: dissectArp(s, true, d, len); break;
    }
}

void countEtherType(L2Stats& l2, uint16_t etherType)
{
    if (etherType == 0x0800) l2.ipv4++;
    if (etherType == 0x86DD) l2.ipv6++;
}

void dissectEthernet(State& s, const Packet& pk, const uint8_t* d, uint32_t len)
{
    countFrame(s.eth, pk.frameLen);
    if (len < 14)
    {
        s.eth.skipped++;
        return;
    }
    s.eth.parsed++;

    uint64_t dstMac = rd48(d), srcMac = rd48(d + 6);
    const uint64_t GROUP_BIT = 0x010000000000ull;
    ((dstMac & GROUP_BIT) ? s.ethDestGroup : s.ethDest)[dstMac]++;
    ((srcMac & GROUP_BIT) ? s.ethSourceGroup : s.ethSource)[srcMac]++;

    uint16_t etherType = rd16(d + 12);
    uint32_t off = 14, tags = 0;
    while ((etherType == 0x8100 || etherType == 0x88A8 || etherType == 0x9100) && off + 4 <= len)
    {
        tags++;
        etherType = rd16(d + off + 2);
        off += 4;
    }
    (tags == 0 ? s.eth.untagged : tags == 1 ? s.eth.singleTagged : s.eth.doubleTagged)++;

    countEtherType(s.eth, etherType);
    dissectEthertype(s, pk, etherType, d + off, len - off);
}

void dissectLinuxCooked(State& s, const Packet& pk, const uint8_t* d, uint32_t len)
{
    countFrame(s.linuxCooked, pk.frameLen);
    if (len < 16)
    {
        s.linuxCooked.skipped++;
        return;
    }
    s.linuxCooked.parsed++;

    uint16_t protocol = rd16(d + 14);
    countEtherType(s.linuxCooked, protocol);
    dissectEthertype(s, pk, protocol, d + 16, len - 16);
}

void dissectIeee80211(State& s, const Packet& pk, const uint8_t* d, uint32_t len)
{
    if (len < 24) return;
    uint8_t fc0 = d[0], fc1 = d[1];
    uint8_t type = (fc0 >> 2) & 3, subtype = fc0 >> 4;
    if (type != 2 || (subtype & 4) || (fc1 & 0x40)) return;  // data frames with data, not protected

    uint32_t off = 24;
    if ((fc1 & 3) == 3) off += 6;  // 4th address
    if (subtype & 8)               // QoS data
    {
        off += 2;
        if (fc1 & 0x80) off += 4;  // HT control
    }
    if (off + 8 > len || d[off] != 0xAA || d[off + 1] != 0xAA || d[off + 2] != 0x03) return;  // LLC/SNAP

    dissectEthertype(s, pk, rd16(d + off + 6), d + off + 8, len - off - 8);
}

} // namespace

void dissectFrame(State& s, int linkType, int64_t tsUs, uint32_t frameLen, const uint8_t* d, uint32_t capLen)
{
    switch (linkType)
    {
        case DLT_EN10MB: dissectEthernet(s, Packet{LINK_ETH, tsUs, frameLen}, d, capLen); break;
        case DLT_LINUX_SLL: dissectLinuxCooked(s, Packet{LINK_LINUXCOOKED, tsUs, frameLen}, d, capLen); break;
        case DLT_IEEE802_11: dissectIeee80211(s, Packet{LINK_IEEE80211, tsUs, frameLen}, d, capLen); break;
    }
}
