/*
 * Sequential, 4-byte-packed structs mirroring backend DNS records: packet and reply-code counters
 * plus resolved IPv4 and IPv6 names and unresolved names. Each starts with a magic and version
 * pair.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendDnsGeneralStats
    {
        public UInt32 magic;
        public UInt32 version;

        public UInt32 overUdpOverIpv4PacketCount;
        public UInt32 overUdpOverIpv6PacketCount;

        public UInt32 queryPacketCount;
        public UInt32 replyPacketCount;

        public UInt32 replyCountNoErr;
        public UInt32 replyCountFormatErr;
        public UInt32 replyCountServerFailure;
        public UInt32 replyCountNameErr;
        public UInt32 replyCountNotImpl;
        public UInt32 replyCountRefused;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendDnsIpv4ResolvedName
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 ipv4Addr;
        public UInt32 count;
        /// <summary>
        /// The name is an inline 128-byte ANSI buffer, so marshalling keeps at most 127 characters
        /// plus a terminator; the whole struct is 144 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string name;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendDnsIpv6ResolvedName
    {
        public UInt32 magic;
        public UInt32 version;
        /// <summary>
        /// The 128-bit address is split into two 64-bit halves at offsets 8 and 16, placing name at
        /// offset 24.
        /// </summary>
        public UInt64 ipv6AddrUpper;
        public UInt64 ipv6AddrLower;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string name;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendDnsUnresolvedName
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 count;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string name;
    }
}
