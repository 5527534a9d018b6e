// Stand-in for backend.dll: the functions that frontend_wpf calls through
// BackendInterface.cs (extern "C", cdecl). Each ...At call with an index outside its
// list leaves the output as it is; each struct keeps the magic and version the caller set.
#include "backend.h"

#include <pcap/pcap.h>

#include <algorithm>
#include <chrono>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <filesystem>
#include <fstream>
#include <thread>

namespace
{

const uint32_t PROGRESS_INTERVAL = 1000;  // packets between two progress callbacks

Backend* be(void* handle) { return static_cast<Backend*>(handle); }

std::string utf8FromUtf16(const char16_t* str)
{
    std::string out;
    for (; str && *str; str++)
    {
        uint32_t c = *str;
        if (c >= 0xD800 && c < 0xDC00 && str[1] >= 0xDC00 && str[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++str - 0xDC00);
        if (c < 0x80) out += (char)c;
        else if (c < 0x800) { out += (char)(0xC0 | (c >> 6)); out += (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { out += (char)(0xE0 | (c >> 12)); out += (char)(0x80 | ((c >> 6) & 0x3F)); out += (char)(0x80 | (c & 0x3F)); }
        else { out += (char)(0xF0 | (c >> 18)); out += (char)(0x80 | ((c >> 12) & 0x3F)); out += (char)(0x80 | ((c >> 6) & 0x3F)); out += (char)(0x80 | (c & 0x3F)); }
    }
    return out;
}

// string buffers are always written: at most size - 1 chars and a NUL
void copyStr(char* out, int64_t size, const std::string& str)
{
    if (!out || size <= 0) return;
    size_t n = std::min<size_t>(str.size(), (size_t)size - 1);
    memcpy(out, str.data(), n);
    out[n] = '\0';
}

// days since 1970-01-01 of a proleptic Gregorian date, and the reverse
int64_t daysFromCivil(int64_t y, unsigned m, unsigned d)
{
    y -= m <= 2;
    int64_t era = (y >= 0 ? y : y - 399) / 400;
    unsigned yoe = (unsigned)(y - era * 400);
    unsigned doy = (153 * (m > 2 ? m - 3 : m + 9) + 2) / 5 + d - 1;
    unsigned doe = yoe * 365 + yoe / 4 - yoe / 100 + doy;
    return era * 146097 + (int64_t)doe - 719468;
}

void civilFromDays(int64_t z, int64_t& y, unsigned& m, unsigned& d)
{
    z += 719468;
    int64_t era = (z >= 0 ? z : z - 146096) / 146097;
    unsigned doe = (unsigned)(z - era * 146097);
    unsigned yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
    unsigned doy = doe - (365 * yoe + yoe / 4 - yoe / 100);
    unsigned mp = (5 * doy + 2) / 153;
    d = doy - (153 * mp + 2) / 5 + 1;
    m = mp < 10 ? mp + 3 : mp - 9;
    y = (int64_t)yoe + era * 400 + (m <= 2);
}

// "yyyy-mm-dd HH:mm:ss.uuuuuu", UTC
std::string formatTimestamp(int64_t tsUs)
{
    int64_t secs = tsUs / 1000000, days = secs / 86400, rem = secs % 86400;
    int64_t y;
    unsigned m, d;
    civilFromDays(days, y, m, d);
    char buf[64];
    snprintf(buf, sizeof(buf), "%04lld-%02u-%02u %02lld:%02lld:%02lld.%06lld", (long long)y, m, d,
             (long long)(rem / 3600), (long long)(rem / 60 % 60), (long long)(rem % 60), (long long)(tsUs % 1000000));
    return buf;
}

int64_t secondsFromFielded(const BackendTimestampFielded& t)
{
    return daysFromCivil(t.year, t.month + 1, t.dayOfMonth + 1) * 86400 + t.hour * 3600 + t.minute * 60 + t.second;
}

// manufacturer registry: IEEE oui.txt, path given by the environment variable BACKEND_OUI_FILE
std::string manufacturer(uint64_t mac)
{
    static std::map<uint32_t, std::string> registry;
    static bool loaded = false;
    if (!loaded)
    {
        loaded = true;
        const char* path = getenv("BACKEND_OUI_FILE");
        std::ifstream in(path ? path : "");
        std::string line;
        while (std::getline(in, line))
        {
            unsigned a, b, c;
            size_t hex = line.find("(hex)");
            if (hex == std::string::npos || sscanf(line.c_str(), "%2x-%2x-%2x", &a, &b, &c) != 3) continue;
            size_t name = line.find_first_not_of(" \t", hex + 5);
            size_t end = line.find_last_not_of(" \t\r");
            registry[(a << 16) | (b << 8) | c] = (name == std::string::npos) ? "" : line.substr(name, end - name + 1);
        }
    }
    auto it = registry.find((uint32_t)(mac >> 24));
    return (it == registry.end()) ? "" : it->second;
}

bool wildcardMatch(const char* pattern, const char* name)
{
    if (*pattern == '\0') return *name == '\0';
    if (*pattern == '*') return wildcardMatch(pattern + 1, name) || (*name && wildcardMatch(pattern, name + 1));
    return *name && (*pattern == '?' || *pattern == *name) && wildcardMatch(pattern + 1, name + 1);
}

// true when the parsing has to stop; waits while it is paused
bool stopRequested(void* handle, BackendParsingCtx* ctx)
{
    if (ctx->cbIsCanceled && ctx->cbIsCanceled(handle)) return true;
    while (ctx->cbIsPaused && ctx->cbIsPaused(handle))
    {
        if (ctx->cbIsCanceled && ctx->cbIsCanceled(handle)) return true;
        std::this_thread::sleep_for(std::chrono::milliseconds(20));
    }
    return false;
}

// the entries of a map that pass pred, in map order; kept until the next parsing so that
// the pages can page through them with Count, then At
template <class Map, class Pred>
const std::vector<const void*>& listOf(Backend* b, const std::string& key, const Map& map, Pred pred)
{
    auto it = b->lists.find(key);
    if (it == b->lists.end())
    {
        std::vector<const void*> list;
        for (auto& entry : map)
        {
            if (pred(entry)) list.push_back(&entry);
        }
        it = b->lists.emplace(key, std::move(list)).first;
    }
    return it->second;
}

template <class Map>
const std::vector<const void*>& listOf(Backend* b, const std::string& key, const Map& map)
{
    return listOf(b, key, map, [](const typename Map::value_type&) { return true; });
}

template <class Map>
const typename Map::value_type* at(const std::vector<const void*>& list, const Map&, int index)
{
    return (index < 0 || (size_t)index >= list.size()) ? nullptr : static_cast<const typename Map::value_type*>(list[index]);
}

template <class Map>
const typename Map::value_type* entryAt(Backend* b, const char* key, const Map& map, int index)
{
    return at(listOf(b, key, map), map, index);
}

// ---- IPv4 address lists ----

// eBackendAddrListType
enum { SOURCE_ADDRESSES, DEST_ADDRESSES, SOURCE_AND_DEST_ADDRESSES, SOURCE_ONLY_ADDRESSES, DEST_ONLY_ADDRESSES };

bool inList(const Ipv4AddrInfo& info, int listType)
{
    bool src = info.asSource.seen, dst = info.asDest.seen;
    switch (listType)
    {
        case SOURCE_ADDRESSES: return src;
        case DEST_ADDRESSES: return dst;
        case SOURCE_AND_DEST_ADDRESSES: return src && dst;
        case SOURCE_ONLY_ADDRESSES: return src && !dst;
        case DEST_ONLY_ADDRESSES: return dst && !src;
    }
    return false;
}

// at least one packet inside the window (bounds included), in a role that puts the address in the list
bool inTimeWindow(const Ipv4AddrInfo& info, int listType, int64_t start, int64_t end)
{
    auto hasTraffic = [&](const AddrRole& role) {
        return std::any_of(role.seconds.begin(), role.seconds.end(), [&](int64_t sec) { return sec >= start && sec <= end; });
    };
    return (listType != DEST_ADDRESSES && hasTraffic(info.asSource)) || (listType != SOURCE_ADDRESSES && hasTraffic(info.asDest));
}

bool passesFilter(uint32_t addr, const BackendIPv4AddrFilter& f)
{
    for (int i = 0; i < 4; i++)  // bit 3 of the mask: first octet ... bit 0: last octet
    {
        if ((f.mask & (1u << i)) && ((addr >> (i * 8)) & 0xFF) != ((f.filter >> (i * 8)) & 0xFF)) return false;
    }
    return true;
}

// addresses of a list in ascending order; filter and time window are optional
const std::vector<const void*>& ipv4List(Backend* b, int listType, const BackendIPv4AddrFilter* filter, const BackendTimeWindow* window)
{
    int64_t start = window ? secondsFromFielded(window->start) : 0, end = window ? secondsFromFielded(window->end) : 0;
    std::string key = "ipv4/" + std::to_string(listType) +
        (filter ? "/filter/" + std::to_string(filter->mask) + "/" + std::to_string(filter->filter) : "") +
        (window ? "/window/" + std::to_string(start) + "/" + std::to_string(end) : "");
    return listOf(b, key, b->s.ipv4Addrs, [&](const std::pair<const uint32_t, Ipv4AddrInfo>& entry) {
        return inList(entry.second, listType) && (!filter || passesFilter(entry.first, *filter)) &&
               (!window || inTimeWindow(entry.second, listType, start, end));
    });
}

void ipv4ListEntryOut(Backend* b, int listType, const BackendIPv4AddrFilter* filter, const BackendTimeWindow* window,
    int index, BackendIPv4Addr* addrOut, char* firstSeenOut, int firstSeenSize, char* lastSeenOut, int lastSeenSize)
{
    auto entry = at(ipv4List(b, listType, filter, window), b->s.ipv4Addrs, index);
    if (!entry) return;
    addrOut->addr = entry->first;

    // source and dest list: either role; the others: the role that puts the address in the list
    const AddrRole& src = entry->second.asSource;
    const AddrRole& dst = entry->second.asDest;
    const AddrRole& role = (listType == DEST_ADDRESSES || listType == DEST_ONLY_ADDRESSES) ? dst : src;
    bool bothRoles = (listType == SOURCE_AND_DEST_ADDRESSES);
    int64_t first = bothRoles ? std::min(src.firstUs, dst.firstUs) : role.firstUs;
    int64_t last = bothRoles ? std::max(src.lastUs, dst.lastUs) : role.lastUs;
    copyStr(firstSeenOut, firstSeenSize, formatTimestamp(first));
    copyStr(lastSeenOut, lastSeenSize, formatTimestamp(last));
}

// ---- ethernet addresses ----

int ethAddrCount(Backend* b, const char* key, const std::map<uint64_t, uint32_t>& addrs)
{
    return (int)listOf(b, key, addrs).size();
}

void ethAddrAt(Backend* b, const char* key, const std::map<uint64_t, uint32_t>& addrs, BackendEthernetAddressStats* out, int index)
{
    auto entry = at(listOf(b, key, addrs), addrs, index);
    if (!entry) return;
    out->macAddr = entry->first;
    out->count = entry->second;
    copyStr(out->mfg, sizeof(out->mfg), manufacturer(entry->first));
}

// ---- name filters (DNS) ----

bool nameMatches(const std::string& name, const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos)
{
    std::string f(filter ? filter : "", filter ? strnlen(filter, filterSize) : 0), n = name;
    if (filterCase == 1)
    {
        std::transform(f.begin(), f.end(), f.begin(), ::tolower);
        std::transform(n.begin(), n.end(), n.begin(), ::tolower);
    }
    if (f.size() > n.size()) return false;
    if (matchPos == 1) return n.compare(0, f.size(), f) == 0;
    if (matchPos == 2) return n.compare(n.size() - f.size(), f.size(), f) == 0;
    return n.find(f) != std::string::npos;
}

using DnsQueried = std::map<std::string, uint32_t>::value_type;
using DnsResolved = std::map<std::pair<std::string, uint32_t>, uint32_t>::value_type;

void resolvedNameOut(const DnsResolved* entry, BackendDnsIpv4ResolvedName* out)
{
    if (!entry) return;
    out->ipv4Addr = entry->first.second;
    out->count = entry->second;
    copyStr(out->name, sizeof(out->name), entry->first.first);
}

// ---- HTTP request targets ----

using HttpReqTarget = std::map<std::pair<std::string, std::string>, uint32_t>::value_type;

const std::vector<const void*>& requestTargets(Backend* b, const char* hostFilter, const char* reqTargetFilter)
{
    std::string key = std::string("http/") + (hostFilter ? hostFilter : "") + "\n" + (hostFilter ? "1" : "0") +
        (reqTargetFilter ? reqTargetFilter : "") + "\n" + (reqTargetFilter ? "1" : "0");
    return listOf(b, key, b->s.httpRequestTargets, [&](const HttpReqTarget& e) {
        return (!hostFilter || e.first.first.find(hostFilter) != std::string::npos) &&
               (!reqTargetFilter || e.first.second.find(reqTargetFilter) != std::string::npos);
    });
}

void requestTargetOut(const HttpReqTarget* entry, BackendHttpRequestTarget* out)
{
    if (!entry) return;
    out->count = entry->second;
    copyStr(out->hostHeaderVal, sizeof(out->hostHeaderVal), entry->first.first);
    copyStr(out->requestTarget, sizeof(out->requestTarget), entry->first.second);
}

} // namespace

// ---- capture files and parsing ----

BACKEND_API void* backendInit()
{
    return new Backend();
}

BACKEND_API void backendAddCaptureFile(void* handle, const char16_t* filePath)
{
    be(handle)->files.push_back(utf8FromUtf16(filePath));
}

// a directory and a file name pattern with * and ?, joined as one path
BACKEND_API void backendAddCaptureFilesPattern(void* handle, const char16_t* filenamePattern)
{
    std::string path = utf8FromUtf16(filenamePattern);
    size_t sep = path.find_last_of("/\\");
    std::string dir = (sep == std::string::npos) ? "." : path.substr(0, sep + 1);
    std::string pattern = (sep == std::string::npos) ? path : path.substr(sep + 1);

    std::vector<std::string> matches;
    std::error_code ec;
    for (auto& entry : std::filesystem::directory_iterator(std::filesystem::u8path(dir), ec))
    {
        std::string name = entry.path().filename().u8string();
        if (entry.is_regular_file(ec) && wildcardMatch(pattern.c_str(), name.c_str()))
            matches.push_back(entry.path().u8string());
    }
    std::sort(matches.begin(), matches.end());
    be(handle)->files.insert(be(handle)->files.end(), matches.begin(), matches.end());
}

BACKEND_API int backendCheckFileSupported(void* /*handle*/, const char16_t* filePath)
{
    char errbuf[PCAP_ERRBUF_SIZE];
    pcap_t* p = pcap_open_offline(utf8FromUtf16(filePath).c_str(), errbuf);
    if (!p) return 0;
    pcap_close(p);
    return 1;
}

// parses every added file; 0 when all of them were parsed (or the parsing was canceled)
BACKEND_API int backendParseCaptureFilesWithContext(void* handle, BackendParsingCtx* ctx)
{
    Backend* b = be(handle);
    b->s = State();
    b->lists.clear();
    std::vector<std::string> files;
    files.swap(b->files);

    uint64_t totalBytes = 0, bytesBefore = 0;
    std::vector<uint64_t> sizes;
    for (auto& file : files)
    {
        std::error_code ec;
        uint64_t size = std::filesystem::file_size(std::filesystem::u8path(file), ec);
        sizes.push_back(ec ? 0 : size);
        totalBytes += sizes.back();
    }

    int result = 0;
    uint32_t packets = 0;
    for (size_t i = 0; i < files.size(); i++)
    {
        const std::string& file = files[i];
        char errbuf[PCAP_ERRBUF_SIZE];
        pcap_t* p = pcap_open_offline_with_tstamp_precision(file.c_str(), PCAP_TSTAMP_PRECISION_MICRO, errbuf);
        if (!p)
        {
            result = 1;
            continue;
        }

        int linkType = pcap_datalink(p);
        struct pcap_pkthdr* hdr;
        const u_char* data;
        int rc;
        while (true)
        {
            if (stopRequested(handle, ctx))
            {
                pcap_close(p);
                return 0;
            }
            rc = pcap_next_ex(p, &hdr, &data);
            if (rc != 1) break;

            dissectFrame(b->s, linkType, (int64_t)hdr->ts.tv_sec * 1000000 + hdr->ts.tv_usec, hdr->len, data, hdr->caplen);
            packets++;
            if (ctx->cbProgress && packets % PROGRESS_INTERVAL == 0)
                ctx->cbProgress(handle, bytesBefore + (uint64_t)ftell(pcap_file(p)), totalBytes, packets, file.c_str());
        }
        if (rc == PCAP_ERROR) result = 1;

        bytesBefore += sizes[i];
        if (ctx->cbProgress) ctx->cbProgress(handle, bytesBefore, totalBytes, packets, file.c_str());
        pcap_close(p);
    }
    return result;
}

// ---- layer 2 ----

BACKEND_API void backendGetL2EthernetGeneralStats(void* handle, BackendEthernetGeneralStats* out)
{
    const L2Stats& l2 = be(handle)->s.eth;
    out->ethFrameCount = l2.frames;
    out->ethFramesParsed = l2.parsed;
    out->ethFramesSkipped = l2.skipped;
    out->minEthFrameSize = l2.minSize;
    out->maxEthFrameSize = l2.maxSize;
    out->untaggedEthFrameCount = l2.untagged;
    out->singleTaggedEthFrameCount = l2.singleTagged;
    out->doubleTaggedEthFrameCount = l2.doubleTagged;
    out->ipv4PacketCount = l2.ipv4;
    out->ipv6PacketCount = l2.ipv6;
}

BACKEND_API void backendGetL2LinuxCookedGeneralStats(void* handle, BackendLinuxCookedGeneralStats* out)
{
    const L2Stats& l2 = be(handle)->s.linuxCooked;
    out->frameCount = l2.frames;
    out->framesParsed = l2.parsed;
    out->framesSkipped = l2.skipped;
    out->minFrameSize = l2.minSize;
    out->maxFrameSize = l2.maxSize;
    out->ipv4PacketCount = l2.ipv4;
    out->ipv6PacketCount = l2.ipv6;
}

// the smallest frame size greater than curSize that was seen, 0 when there is none
static uint32_t histoNextSize(const L2Stats& l2, uint32_t curSize)
{
    auto it = l2.sizeHisto.upper_bound(curSize);
    return (it == l2.sizeHisto.end()) ? 0 : it->first;
}

static uint32_t histoEntry(const L2Stats& l2, uint32_t size)
{
    auto it = l2.sizeHisto.find(size);
    return (it == l2.sizeHisto.end()) ? 0 : it->second;
}

BACKEND_API uint32_t backendGetL2EthernetFrameSizeHistoNextSize(void* handle, uint32_t curSize) { return histoNextSize(be(handle)->s.eth, curSize); }
BACKEND_API uint32_t backendGetL2EthernetFrameSizeHistoEntry(void* handle, uint32_t size) { return histoEntry(be(handle)->s.eth, size); }
BACKEND_API uint32_t backendGetL2LinuxCookedFrameSizeHistoNextSize(void* handle, uint32_t curSize) { return histoNextSize(be(handle)->s.linuxCooked, curSize); }
BACKEND_API uint32_t backendGetL2LinuxCookedFrameSizeHistoEntry(void* handle, uint32_t size) { return histoEntry(be(handle)->s.linuxCooked, size); }

BACKEND_API int backendGetSeenSourceEthAddressesStatsCount(void* handle) { return ethAddrCount(be(handle), "ethSource", be(handle)->s.ethSource); }
BACKEND_API void backendGetSeenSourceEthAddressesStatsAt(void* handle, BackendEthernetAddressStats* out, int index) { ethAddrAt(be(handle), "ethSource", be(handle)->s.ethSource, out, index); }
BACKEND_API int backendGetSeenDestEthAddressesStatsCount(void* handle) { return ethAddrCount(be(handle), "ethDest", be(handle)->s.ethDest); }
BACKEND_API void backendGetSeenDestEthAddressesStatsAt(void* handle, BackendEthernetAddressStats* out, int index) { ethAddrAt(be(handle), "ethDest", be(handle)->s.ethDest, out, index); }
BACKEND_API int backendGetSeenSourceMultiBroadcastEthAddressesStatsCount(void* handle) { return ethAddrCount(be(handle), "ethSourceGroup", be(handle)->s.ethSourceGroup); }
BACKEND_API void backendGetSeenSourceMultiBroadcastEthAddressesStatsAt(void* handle, BackendEthernetAddressStats* out, int index) { ethAddrAt(be(handle), "ethSourceGroup", be(handle)->s.ethSourceGroup, out, index); }
BACKEND_API int backendGetSeenDestMultiBroadcastEthAddressesStatsCount(void* handle) { return ethAddrCount(be(handle), "ethDestGroup", be(handle)->s.ethDestGroup); }
BACKEND_API void backendGetSeenDestMultiBroadcastEthAddressesStatsAt(void* handle, BackendEthernetAddressStats* out, int index) { ethAddrAt(be(handle), "ethDestGroup", be(handle)->s.ethDestGroup, out, index); }

// ---- ARP ----

BACKEND_API void backendGetArpGeneralStats(void* handle, BackendArpGeneralStats* out)
{
    const BackendArpGeneralStats& arp = be(handle)->s.arp;
    out->packetCount = arp.packetCount;
    out->requestPacketCount = arp.requestPacketCount;
    out->replyPacketCount = arp.replyPacketCount;
    out->rarpPacketCount = arp.rarpPacketCount;
}

BACKEND_API int backendGetArpAddressMappingsCount(void* handle)
{
    return (int)be(handle)->s.arpMappings.size();
}

BACKEND_API void backendGetArpAddressMappingAt(void* handle, BackendArpAddressMapping* out, int index)
{
    auto entry = entryAt(be(handle), "arpMappings", be(handle)->s.arpMappings, index);
    if (!entry) return;
    out->macAddr = entry->first;
    out->ipv4Addr = entry->second;
    copyStr(out->mfg, sizeof(out->mfg), manufacturer(entry->first));
}

// ---- IP ----

// copies the counters that follow magic and version
template <class T>
static void statsOut(T* out, const T& stats)
{
    memcpy((char*)out + 8, (const char*)&stats + 8, sizeof(T) - 8);
}

BACKEND_API void backendGetIpv4GeneralStats(void* handle, BackendIPv4GeneralStats* out) { statsOut(out, be(handle)->s.ipv4); }
BACKEND_API void backendGetIpv6GeneralStats(void* handle, BackendIPv6GeneralStats* out) { statsOut(out, be(handle)->s.ipv6); }

BACKEND_API int backendGetIpv4AddrListCount(void* handle, int listType)
{
    return (int)ipv4List(be(handle), listType, nullptr, nullptr).size();
}

BACKEND_API void backendGetIpv4AddrListAt(void* handle, BackendIPv4Addr* addrOut, int listType,
    char* firstSeenOut, int firstSeenSize, char* lastSeenOut, int lastSeenSize, int index)
{
    ipv4ListEntryOut(be(handle), listType, nullptr, nullptr, index, addrOut, firstSeenOut, firstSeenSize, lastSeenOut, lastSeenSize);
}

BACKEND_API int backendGetIPv4AddrListCountFiltered(void* handle, int listType, BackendIPv4AddrFilter* filter)
{
    return (int)ipv4List(be(handle), listType, filter, nullptr).size();
}

BACKEND_API void backendGetIpv4AddrListAtFiltered(void* handle, BackendIPv4Addr* addrOut, int listType, BackendIPv4AddrFilter* filter, int index)
{
    ipv4ListEntryOut(be(handle), listType, filter, nullptr, index, addrOut, nullptr, 0, nullptr, 0);
}

BACKEND_API int backendGetIpv4AddrListInTimeWindowCount(void* handle, int listType, BackendTimeWindow* window)
{
    return (int)ipv4List(be(handle), listType, nullptr, window).size();
}

BACKEND_API void backendGetIpv4AddrListInTimeWindowAt(void* handle, BackendIPv4Addr* addrOut,
    char* firstSeenOut, int firstSeenSize, char* lastSeenOut, int lastSeenSize, int listType, BackendTimeWindow* window, int index)
{
    ipv4ListEntryOut(be(handle), listType, nullptr, window, index, addrOut, firstSeenOut, firstSeenSize, lastSeenOut, lastSeenSize);
}

BACKEND_API void backendGetIpv4PerAddrGeneralStats(void* handle, BackendIPv4PerAddrGeneralStats* out, BackendIPv4Addr* addr)
{
    auto& addrs = be(handle)->s.ipv4Addrs;
    auto it = addrs.find(addr->addr);
    static const Ipv4AddrInfo unseen;
    const Ipv4AddrInfo& info = (it == addrs.end()) ? unseen : it->second;
    out->tcpPktsSent = info.tcpPktsSent;
    out->tcpPktsRcvd = info.tcpPktsRcvd;
    out->udpPktsSent = info.udpPktsSent;
    out->udpPktsRcvd = info.udpPktsRcvd;
    out->tcpGTrafficSent = info.tcpBytesSent;
    out->tcpGTrafficRcvd = info.tcpBytesRcvd;
    out->udpGTrafficSent = info.udpBytesSent;
    out->udpGTrafficRcvd = info.udpBytesRcvd;
}

BACKEND_API void backendGetIpv4InterAddrGeneralStats(void* handle, BackendIPv4InterAddrGeneralStats* out,
    BackendIPv4Addr* addr1, BackendIPv4Addr* addr2)
{
    auto& inter = be(handle)->s.ipv4InterAddr;
    auto it = inter.find({std::min(addr1->addr, addr2->addr), std::max(addr1->addr, addr2->addr)});
    statsOut(out, (it == inter.end()) ? BackendIPv4InterAddrGeneralStats() : it->second);
}

// ---- TCP ----

BACKEND_API void backendGetTcpGeneralStats(void* handle, BackendTcpGeneralStats* out)
{
    BackendTcpGeneralStats t = be(handle)->s.tcp;
    bool latencySeen = false;
    for (auto& entry : be(handle)->s.tcpConns)
    {
        const TcpConn& c = entry.second;
        if (c.synSeen && c.synAckSeen && c.finFromClient && c.finFromServer) t.fullStreamsSeen++;
        if (c.reset) t.streamsReset++;
        if (!c.synSeen) continue;

        const int USED = 0, OFFERED_NOT_USED = 1, NOT_USED = 2;
        for (int opt = 0; opt < 3; opt++)
        {
            uint8_t bit = (uint8_t)(1 << opt);
            bool offered = c.synOptions & bit, taken = c.synAckSeen && (c.synAckOptions & bit);
            t.optionUsed[opt][!offered ? NOT_USED : taken ? USED : OFFERED_NOT_USED]++;
        }
        if (c.synAckSeen)
        {
            uint64_t latency = (uint64_t)(c.synAckUs - c.synUs);
            if (!latencySeen || latency < t.tcpConnsMinLatencyInMicros) t.tcpConnsMinLatencyInMicros = latency;
            if (!latencySeen || latency > t.tcpConnsMaxLatencyInMicros) t.tcpConnsMaxLatencyInMicros = latency;
            latencySeen = true;
        }
    }
    statsOut(out, t);
}

// bit b of index i: port i * 64 + b was seen (source, dest, source only, dest only)
BACKEND_API uint64_t backendGetTcpPortsSeenMaskAt(void* handle, int portsListType, int index)
{
    const State& s = be(handle)->s;
    uint64_t mask = 0;
    for (int bit = 0; index >= 0 && index < 1024 && bit < 64; bit++)
    {
        int port = index * 64 + bit;
        bool src = s.tcpSourcePorts[port], dst = s.tcpDestPorts[port];
        bool seen = (portsListType == 0) ? src : (portsListType == 1) ? dst : (portsListType == 2) ? (src && !dst) : (dst && !src);
        if (seen) mask |= 1ull << bit;
    }
    return mask;
}

// ---- DNS ----

BACKEND_API void backendGetDnsGeneralStats(void* handle, BackendDnsGeneralStats* out) { statsOut(out, be(handle)->s.dns); }

BACKEND_API int backendGetDnsQueriedNamesCount(void* handle) { return (int)be(handle)->s.dnsQueried.size(); }

BACKEND_API void backendGetDnsQueriedNamesAt(void* handle, char* nameOut, int nameOutSize, int index)
{
    auto entry = entryAt(be(handle), "dnsQueried", be(handle)->s.dnsQueried, index);
    if (entry) copyStr(nameOut, nameOutSize, entry->first);
}

BACKEND_API uint32_t backendGetDnsQueriedNamesCountAt(void* handle, int index)
{
    auto entry = entryAt(be(handle), "dnsQueried", be(handle)->s.dnsQueried, index);
    return entry ? entry->second : 0;
}

static std::string nameFilterKey(const char* list, const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos)
{
    return std::string(list) + "/" + std::to_string(filterCase) + "/" + std::to_string(matchPos) + "/" +
           std::string(filter ? filter : "", filter ? strnlen(filter, filterSize) : 0);
}

static const std::vector<const void*>& queriedFiltered(void* handle, const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos)
{
    return listOf(be(handle), nameFilterKey("dnsQueried", filter, filterSize, filterCase, matchPos), be(handle)->s.dnsQueried,
        [&](const DnsQueried& e) { return nameMatches(e.first, filter, filterSize, filterCase, matchPos); });
}

BACKEND_API int backendGetDnsQueriedNamesFilteredCount(void* handle, const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos)
{
    return (int)queriedFiltered(handle, filter, filterSize, filterCase, matchPos).size();
}

BACKEND_API void backendGetDnsQueriedNamesFilteredAt(void* handle, char* nameOut, int nameOutSize,
    const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos, int index)
{
    auto entry = at(queriedFiltered(handle, filter, filterSize, filterCase, matchPos), be(handle)->s.dnsQueried, index);
    if (entry) copyStr(nameOut, nameOutSize, entry->first);
}

BACKEND_API uint32_t backendGetDnsQueriedNamesFilteredCountAt(void* handle,
    const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos, int index)
{
    auto entry = at(queriedFiltered(handle, filter, filterSize, filterCase, matchPos), be(handle)->s.dnsQueried, index);
    return entry ? entry->second : 0;
}

BACKEND_API int backendGetDnsResolvedNamesIpv4Count(void* handle) { return (int)be(handle)->s.dnsResolved.size(); }

BACKEND_API void backendGetDnsResolvedNamesIpv4At(void* handle, BackendDnsIpv4ResolvedName* out, int index)
{
    resolvedNameOut(entryAt(be(handle), "dnsResolved", be(handle)->s.dnsResolved, index), out);
}

static const std::vector<const void*>& resolvedFiltered(void* handle, const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos)
{
    return listOf(be(handle), nameFilterKey("dnsResolved", filter, filterSize, filterCase, matchPos), be(handle)->s.dnsResolved,
        [&](const DnsResolved& e) { return nameMatches(e.first.first, filter, filterSize, filterCase, matchPos); });
}

BACKEND_API int backendGetDnsResolvedNamesIpv4FilteredCount(void* handle, const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos)
{
    return (int)resolvedFiltered(handle, filter, filterSize, filterCase, matchPos).size();
}

BACKEND_API void backendGetDnsResolvedNamesFilteredAt(void* handle, BackendDnsIpv4ResolvedName* out,
    const char* filter, uint32_t filterSize, uint32_t filterCase, uint32_t matchPos, int index)
{
    resolvedNameOut(at(resolvedFiltered(handle, filter, filterSize, filterCase, matchPos), be(handle)->s.dnsResolved, index), out);
}

BACKEND_API int backendGetDnsUnresolvedNamesCount(void* handle) { return (int)be(handle)->s.dnsUnresolved.size(); }

BACKEND_API void backendGetDnsUnresolvedNamesAt(void* handle, BackendDnsUnresolvedName* out, int index)
{
    auto entry = entryAt(be(handle), "dnsUnresolved", be(handle)->s.dnsUnresolved, index);
    if (!entry) return;
    out->count = entry->second;
    copyStr(out->name, sizeof(out->name), entry->first);
}

// the name that a DNS A record seen in the traffic gave to the address
BACKEND_API int backendDnsReverseLookupFromTrafficIpv4(void* handle, BackendDnsIpv4ResolvedName* out, uint32_t ipv4Addr)
{
    const State& s = be(handle)->s;
    auto it = s.dnsReverse.find(ipv4Addr);
    if (it == s.dnsReverse.end()) return 0;
    resolvedNameOut(&*s.dnsResolved.find({it->second, ipv4Addr}), out);
    return 1;
}

// ---- HTTP ----

BACKEND_API int backendGetHttpRequestTargetsCount(void* handle) { return (int)be(handle)->s.httpRequestTargets.size(); }
BACKEND_API void backendGetHttpRequestTargetsAt(void* handle, BackendHttpRequestTarget* out, int index) { requestTargetOut(entryAt(be(handle), "httpRequestTargets", be(handle)->s.httpRequestTargets, index), out); }
BACKEND_API int backendGetHttpRequestTargetsFilteredByHostCount(void* handle, const char* hostFilter) { return (int)requestTargets(be(handle), hostFilter, nullptr).size(); }
BACKEND_API void backendGetHttpRequestTargetsFilteredByHostAt(void* handle, BackendHttpRequestTarget* out, const char* hostFilter, int index) { requestTargetOut(at(requestTargets(be(handle), hostFilter, nullptr), be(handle)->s.httpRequestTargets, index), out); }
BACKEND_API int backendGetHttpRequestTargetsFilteredByReqTargetCount(void* handle, const char* reqTargetFilter) { return (int)requestTargets(be(handle), nullptr, reqTargetFilter).size(); }
BACKEND_API void backendGetHttpRequestTargetsFilteredByReqTargetAt(void* handle, BackendHttpRequestTarget* out, const char* reqTargetFilter, int index) { requestTargetOut(at(requestTargets(be(handle), nullptr, reqTargetFilter), be(handle)->s.httpRequestTargets, index), out); }
BACKEND_API int backendGetHttpRequestTargetsFilteredByHostAndReqTargetCount(void* handle, const char* hostFilter, const char* reqTargetFilter) { return (int)requestTargets(be(handle), hostFilter, reqTargetFilter).size(); }
BACKEND_API void backendGetHttpRequestTargetsFilteredByHostAndReqTargetAt(void* handle, BackendHttpRequestTarget* out, const char* hostFilter, const char* reqTargetFilter, int index) { requestTargetOut(at(requestTargets(be(handle), hostFilter, reqTargetFilter), be(handle)->s.httpRequestTargets, index), out); }

BACKEND_API int backendGetHttpUserAgentsCount(void* handle) { return (int)be(handle)->s.httpUserAgents.size(); }

BACKEND_API void backendGetHttpUserAgentsAt(void* handle, BackendHttpUserAgent* out, int index)
{
    auto entry = entryAt(be(handle), "httpUserAgents", be(handle)->s.httpUserAgents, index);
    if (!entry) return;
    out->count = entry->second;
    copyStr(out->userAgent, sizeof(out->userAgent), entry->first);
}

BACKEND_API int backendGetHttpStatusCodeCount(void* handle) { return (int)be(handle)->s.httpStatusCodes.size(); }

BACKEND_API void backendGetHttpStatusCodeAt(void* handle, BackendHttpStatusCode* out, int index)
{
    auto entry = entryAt(be(handle), "httpStatusCodes", be(handle)->s.httpStatusCodes, index);
    if (!entry) return;
    out->statusCode = entry->first;
    out->count = entry->second;
}

BACKEND_API int backendGetHttpServerSoftwareCount(void* handle) { return (int)be(handle)->s.httpServerSoftware.size(); }

BACKEND_API void backendGetHttpServerSoftwareAt(void* handle, BackendHttpServerSoftware* out, int index)
{
    auto entry = entryAt(be(handle), "httpServerSoftware", be(handle)->s.httpServerSoftware, index);
    if (!entry) return;
    copyStr(out->serverSoftware, sizeof(out->serverSoftware), entry->first);
    out->count = entry->second;
}

BACKEND_API int backendGetHttpContentTypesCount(void* handle) { return (int)be(handle)->s.httpContentTypes.size(); }

BACKEND_API void backendGetHttpContentTypesAt(void* handle, BackendHttpContentType* out, int index)
{
    auto entry = entryAt(be(handle), "httpContentTypes", be(handle)->s.httpContentTypes, index);
    if (!entry) return;
    copyStr(out->contentType, sizeof(out->contentType), entry->first);
    out->count = entry->second;
}

BACKEND_API int backendGetHttpPerClientHostEntryHostCount(void* handle) { return (int)be(handle)->s.httpPerClient.size(); }

BACKEND_API int backendGetHttpPerClientHostEntryCountHostAt(void* handle, int hostIndex)
{
    auto entry = entryAt(be(handle), "httpPerClient", be(handle)->s.httpPerClient, hostIndex);
    return entry ? (int)entry->second.size() : 0;
}

BACKEND_API void backendGetHttpPerClientHostEntryAt(void* handle, BackendIPv4Addr* addrOut, char* timestampOut, int timestampOutSize,
    BackendHttpRequestTarget* requestTargetOut, BackendHttpUserAgent* userAgentOut, int hostIndex, int entryIndex)
{
    auto host = entryAt(be(handle), "httpPerClient", be(handle)->s.httpPerClient, hostIndex);
    if (!host || entryIndex < 0 || (size_t)entryIndex >= host->second.size()) return;
    const HttpRequestEntry& e = host->second[entryIndex];
    addrOut->addr = host->first;
    copyStr(timestampOut, timestampOutSize, formatTimestamp(e.tsUs));
    copyStr(requestTargetOut->hostHeaderVal, sizeof(requestTargetOut->hostHeaderVal), e.host);
    copyStr(requestTargetOut->requestTarget, sizeof(requestTargetOut->requestTarget), e.target);
    copyStr(userAgentOut->userAgent, sizeof(userAgentOut->userAgent), e.userAgent);
}
