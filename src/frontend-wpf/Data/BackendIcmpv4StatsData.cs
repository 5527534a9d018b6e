/*
 * Sequential, 4-byte-packed ICMPv4 structs that so far hold only the magic and version pair, 8
 * bytes each.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIcmpv4GeneralStats
    {
        public UInt32 magic;
        public UInt32 version;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendIcmpv4PerAddrStats
    {
        public UInt32 magic;
        public UInt32 version;
    };
}
