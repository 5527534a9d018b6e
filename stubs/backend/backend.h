// Stand-in for backend.dll, the native library that frontend_wpf calls through
// src/frontend-wpf/BackendInterface.cs. It is not the original backend: a small
// replacement that parses capture files with libpcap and keeps the statistics that
// the pages ask for. Structs are laid out as the C# ones in src/frontend-wpf/Data/.
#pragma once

#include <cstdint>
#include <map>
#include <set>
#include <string>
#include <utility>
#include <vector>

#if defined(_WIN32)
#define BACKEND_API extern "C" __declspec(dllexport)
#else
#define BACKEND_API extern "C" __attribute__((visibility("default")))
#endif

// delegates without a calling convention attribute use the platform's default one
#if defined(_WIN32) && !defined(_WIN64)
#define BACKEND_CALLBACK __stdcall
#else
#define BACKEND_CALLBACK
#endif

#pragma pack(push, 4)

struct BackendParsingCtx
{
    uint32_t magic;
    uint32_t version;
    void (BACKEND_CALLBACK *cbProgress)(void* handle, uint64_t numerator, uint64_t denominator,
                                        uint32_t packetsParsed, const char* currentFilePath);
    void (BACKEND_CALLBACK *cbTracing)(void* handle, const char* trace);
    int32_t (BACKEND_CALLBACK *cbIsPaused)(void* handle);
    int32_t (BACKEND_CALLBACK *cbIsCanceled)(void* handle);
};

struct BackendEthernetGeneralStats
{
    uint32_t magic, version;
    uint32_t ethFrameCount, ethFramesParsed, ethFramesSkipped;
    uint32_t minEthFrameSize, maxEthFrameSize;
    uint32_t untaggedEthFrameCount, singleTaggedEthFrameCount, doubleTaggedEthFrameCount;
    uint32_t ipv4PacketCount, ipv6PacketCount;
};

struct BackendEthernetAddressStats
{
    uint32_t magic, version;
    uint64_t macAddr;
    uint32_t count;
    char mfg[256];
};

struct BackendLinuxCookedGeneralStats
{
    uint32_t magic, version;
    uint32_t frameCount, framesParsed, framesSkipped;
    uint32_t minFrameSize, maxFrameSize;
    uint32_t ipv4PacketCount, ipv6PacketCount;
};

struct BackendArpGeneralStats
{
    uint32_t magic, version;
    uint32_t packetCount, requestPacketCount, replyPacketCount, rarpPacketCount;
};

struct BackendArpAddressMapping
{
    uint32_t magic, version;
    uint64_t macAddr;
    uint32_t ipv4Addr;
    char mfg[256];
};

struct BackendIPv4GeneralStats
{
    uint32_t magic, version;
    uint32_t packetCount;
    uint32_t packetsInEthFramesCount, packetsInIeee80211FramesCount, packetsInLinuxCookedFramesCount;
    uint32_t packetCountWrongChecksum, packetCountDontFrag, packetCountFrags, packetCountWithIpOptions;
};

struct BackendIPv6GeneralStats
{
    uint32_t magic, version;
    uint32_t packetCount;
    uint32_t packetsInEthFramesCount, packetsInIeee80211FramesCount, packetsInLinuxCookedFramesCount;
    uint32_t packetCountWithIpOptions;
};

struct BackendIPv4Addr
{
    uint32_t magic, version;
    uint32_t addr;
};

struct BackendIPv4AddrFilter
{
    uint32_t magic, version;
    uint32_t mask, filter;
};

struct BackendTimestampFielded
{
    uint32_t magic, version;
    uint32_t year, month, dayOfMonth;  // month and dayOfMonth count from 0
    uint32_t hour, minute, second;
};

struct BackendTimeWindow
{
    uint32_t magic, version;
    BackendTimestampFielded start, end;
};

struct BackendIPv4PerAddrGeneralStats
{
    uint32_t magic, version;
    uint32_t tcpPktsSent, tcpPktsRcvd, udpPktsSent, udpPktsRcvd;
    uint64_t tcpGTrafficSent, tcpGTrafficRcvd, udpGTrafficSent, udpGTrafficRcvd;
};

struct BackendIPv4InterAddrGeneralStats
{
    uint32_t magic, version;
    uint32_t ipv4PacketCount, tcpPktsExchanged, udpPktsExchanged, icmpv4PacketsExchanged;
    uint64_t gTrafficExchanged, tcpGTrafficExchanged, udpGTrafficExchanged, icmpv4GTrafficExchanged;
};

struct BackendTcpGeneralStats
{
    uint32_t magic, version;
    uint32_t packetCount, overIpv4PacketCount, overIpv6PacketCount;
    uint64_t overIpv4GrossTrafficInBytes, overIpv6GrossTrafficInBytes;
    uint32_t packetCountOverIpv4[3];  // per link type: Ethernet, IEEE 802.11, Linux cooked
    uint32_t packetCountOverIpv6[3];
    uint64_t overIpv4GrossTrafficInBytesPerLink[3];
    uint64_t overIpv6GrossTrafficInBytesPerLink[3];
    uint32_t overIpv4PacketSkippedNoHigherLevelPortMapping, overIpv6PacketSkippedNoHigherLevelPortMapping;
    uint32_t overIpv4PacketSkippedUnsupported, overIpv6PacketSkippedUnsupported;
    uint32_t overIpv4PacketSkippedUnhandled, overIpv6PacketSkippedUnhandled;
    uint32_t fullStreamsSeen, streamsReset;
    uint32_t tcpStreamsUnexpectedProtoFlow;
    uint32_t optionUsed[3][3];  // per option (window scaling, SACK, timestamps): used, offered not used, not used
    uint64_t tcpConnsMinLatencyInMicros, tcpConnsMaxLatencyInMicros;
};

struct BackendDnsGeneralStats
{
    uint32_t magic, version;
    uint32_t overUdpOverIpv4PacketCount, overUdpOverIpv6PacketCount;
    uint32_t queryPacketCount, replyPacketCount;
    uint32_t replyCount[6];  // per response code: no error, format error, server failure, name error, not impl., refused
};

struct BackendDnsIpv4ResolvedName
{
    uint32_t magic, version;
    uint32_t ipv4Addr, count;
    char name[128];
};

struct BackendDnsUnresolvedName
{
    uint32_t magic, version;
    uint32_t count;
    char name[128];
};

struct BackendHttpRequestTarget
{
    uint32_t magic, version;
    uint32_t count;
    char hostHeaderVal[1024];
    char requestTarget[2048];
};

struct BackendHttpUserAgent
{
    uint32_t magic, version;
    uint32_t count;
    char userAgent[2048];
};

struct BackendHttpStatusCode
{
    uint32_t magic, version;
    uint32_t statusCode;
    uint64_t count;
};

struct BackendHttpServerSoftware
{
    uint32_t magic, version;
    char serverSoftware[1024];
    uint64_t count;
};

struct BackendHttpContentType
{
    uint32_t magic, version;
    char contentType[256];
    uint64_t count;
};

#pragma pack(pop)

enum eLink { LINK_ETH = 0, LINK_IEEE80211 = 1, LINK_LINUXCOOKED = 2 };

struct L2Stats
{
    uint32_t frames = 0, parsed = 0, skipped = 0, minSize = 0, maxSize = 0;
    uint32_t untagged = 0, singleTagged = 0, doubleTagged = 0, ipv4 = 0, ipv6 = 0;
    std::map<uint32_t, uint32_t> sizeHisto;
};

struct AddrRole
{
    bool seen = false;
    int64_t firstUs = 0, lastUs = 0;
    std::vector<int64_t> seconds;  // the seconds with traffic, for time windows
};

struct Ipv4AddrInfo
{
    AddrRole asSource, asDest;
    uint32_t tcpPktsSent = 0, tcpPktsRcvd = 0, udpPktsSent = 0, udpPktsRcvd = 0;
    uint64_t tcpBytesSent = 0, tcpBytesRcvd = 0, udpBytesSent = 0, udpBytesRcvd = 0;
};

struct TcpConn
{
    std::string clientEndpoint;
    bool synSeen = false, synAckSeen = false, finFromClient = false, finFromServer = false, reset = false;
    uint8_t synOptions = 0, synAckOptions = 0;
    int64_t synUs = 0, synAckUs = 0;
};

struct HttpRequestEntry
{
    int64_t tsUs;
    std::string host, target, userAgent;
};

struct State
{
    L2Stats eth, linuxCooked;
    std::map<uint64_t, uint32_t> ethSource, ethDest, ethSourceGroup, ethDestGroup;
    BackendArpGeneralStats arp = {};
    std::set<std::pair<uint64_t, uint32_t>> arpMappings;
    BackendIPv4GeneralStats ipv4 = {};
    BackendIPv6GeneralStats ipv6 = {};
    std::map<uint32_t, Ipv4AddrInfo> ipv4Addrs;
    std::map<std::pair<uint32_t, uint32_t>, BackendIPv4InterAddrGeneralStats> ipv4InterAddr;
    BackendTcpGeneralStats tcp = {};
    std::map<std::string, TcpConn> tcpConns;
    std::vector<bool> tcpSourcePorts = std::vector<bool>(65536), tcpDestPorts = std::vector<bool>(65536);
    BackendDnsGeneralStats dns = {};
    std::map<std::string, uint32_t> dnsQueried, dnsUnresolved;
    std::map<std::pair<std::string, uint32_t>, uint32_t> dnsResolved;
    std::map<uint32_t, std::string> dnsReverse;
    std::map<std::pair<std::string, std::string>, uint32_t> httpRequestTargets;
    std::map<std::string, uint32_t> httpUserAgents;
    std::map<uint32_t, uint64_t> httpStatusCodes;
    std::map<std::string, uint64_t> httpServerSoftware, httpContentTypes;
    std::map<uint32_t, std::vector<HttpRequestEntry>> httpPerClient;
};

struct Backend
{
    std::vector<std::string> files;  // added, not yet parsed (UTF-8 paths)
    State s;
    std::map<std::string, std::vector<const void*>> lists;  // entries of the lists the pages page through, by list and filter
};

// backend_parse.cpp
void dissectFrame(State& s, int linkType, int64_t tsUs, uint32_t frameLen, const uint8_t* d, uint32_t capLen);
