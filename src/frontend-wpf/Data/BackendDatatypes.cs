/*
 * Shared marshalling types: an address-list selector and sequential, 4-byte-packed structs for
 * IPv4 and IPv6 addresses, an IPv4 mask and filter pair, timestamps, time windows and general
 * capture counters. Each struct starts with a magic and version pair.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    /// <summary>
    /// The int base makes this marshal as a 32-bit value, and the numbers 0 to 4 are the values
    /// exchanged, so they must not be renumbered.
    /// </summary>
    public enum eBackendAddrListType : int
    {
        SourceAddresses = 0,
        DestAddresses = 1,
        SourceAndDestAddresses = 2,
        SourceOnlyAddresses = 3,
        DestOnlyAddresses = 4,
    }

    /* IPv4 address data: */
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIPv4Addr
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 addr;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIPv4AddrFilter
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 mask;
        public UInt32 filter;
    };

    /* IPv6 address data: */
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIPv6Addr
    {
        public UInt32 magic;
        public UInt32 version;
        /// <summary>
        /// The 128-bit address is held as two 64-bit fields at offsets 8 and 16, giving a 24-byte
        /// struct.
        /// </summary>
        public UInt64 addrUpper;
        public UInt64 addrLower;
    }

    // Timestamp:
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendTimestampFielded
    {
        public UInt32 magic;
        public UInt32 version;

        public UInt32 year;
        public UInt32 month;
        public UInt32 dayOfMonth;

        public UInt32 hour;
        public UInt32 minute;
        public UInt32 second;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendTimeWindow
    {
        public UInt32 magic;
        public UInt32 version;

        /// <summary>
        /// Both timestamps are embedded inline rather than referenced. Each is 32 bytes, so start
        /// sits at offset 8, end at offset 40, and the window is 72 bytes.
        /// </summary>
        public BackendTimestampFielded start;
        public BackendTimestampFielded end;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendGeneralStats
    {
        /// <summary>
        /// All 23 fields are 32-bit, so the struct is 92 bytes with no padding.
        /// </summary>
        public UInt32 magic;
        public UInt32 version;
        public UInt32 pcapEPBBlocks;
        public UInt32 pcapEPBBlocksParsed;
        public UInt32 pcapEPBBlocksSkipped;

        public UInt32 pcapSPBBlocks;
        public UInt32 pcapSPBBlocksParsed;
        public UInt32 pcapSPBBlocksSkipped;

        public UInt32 pcapPackets;
        public UInt32 pcapPacketsParsed;
        public UInt32 pcapPacketsSkipped;

        public UInt32 ieee80211FramesCount;
        public UInt32 ieee80211FramesCountParsed;
        public UInt32 ieee80211FramesCountSkipped;

        public UInt32 linuxCookedFramesCount;
        public UInt32 linuxCookedFramesCountParsed;
        public UInt32 linuxCookedFramesCountSkipped;

        public UInt32 minIeee80211FrameSize;
        public UInt32 maxIeee80211FrameSize;

        public UInt32 minLinuxCookedFrameSize;
        public UInt32 maxLinuxCookedFrameSize;

        public UInt32 arpPacketCount;
        public UInt32 rarpPacketCount;
    }
}
