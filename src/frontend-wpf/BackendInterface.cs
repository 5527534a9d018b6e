/*
 * Declares the managed bindings to a native library loaded from backend.dll: P/Invoke entry
 * points, the callback delegates the library calls while it parses, and small helpers that write
 * identifying fields into structs before they cross the boundary. A session begins with
 * backendInit. The IntPtr it returns is the first argument to every other call, including
 * backendDeinit. Files are registered by path or by pattern, then parsed with either two callbacks
 * or a BackendParsingCtx. Results are read back in three ways: getters that fill a caller-owned
 * struct through ref, Count/At pairs that step through lists by an int index, and StringBuilder
 * buffers that receive text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace frontend_wpf
{
    /// <summary>
    /// All members are static. Apart from the private magic constants, the class keeps no state, so
    /// the handle from backendInit is the only thing linking one call to the next. The caller holds
    /// that handle from creation until it passes it to backendDeinit.
    /// </summary>
    public class BackendInterface
    {
        /// <summary>
        /// The session handle comes back as an opaque IntPtr. Managed code never dereferences it;
        /// it only passes it back into the library.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr backendInit();

        /// <summary>
        /// Nothing on the managed side clears or invalidates the caller's copy of the handle after
        /// this call. Stopping further use of that value is left entirely to the caller.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr backendDeinit(IntPtr handle);

        /// <summary>
        /// CharSet.Unicode together with LPWStr sends the path as a null-terminated UTF-16 string,
        /// so non-ASCII characters in paths arrive unchanged. The DNS and HTTP calls further down
        /// are ANSI-marshaled and behave differently.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void backendAddCaptureFile(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string filepath);

        /// <summary>
        /// Uses the same wide-string marshaling as backendAddCaptureFile. The managed side does not
        /// expand or check the pattern; the text goes across exactly as given.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void backendAddCaptureFilesPattern(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string filenamePattern);

        // returns IO_FILE_TYPE, which is {capture file type, unknown, or not a file}
        [DllImport("backend.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int backendCheckFileSupported(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string filepath);

        // set the number of packets which will be parsed before a progress/packet count callback happens
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void backendSetParsingProgressCallbackInterval(IntPtr handle, uint packetCount);

        /// <summary>
        /// Both callbacks are passed as raw function pointers built from the delegates. A delegate
        /// that only native code references can be garbage-collected. The caller should therefore
        /// keep both delegates in variables or fields for as long as the library may still invoke
        /// them, not merely create them inline in the argument list.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int backendParseCaptureFiles(IntPtr handle, [MarshalAs(UnmanagedType.FunctionPtr)] ParsingCallbackProgress cbProgress, [MarshalAs(UnmanagedType.FunctionPtr)] ParsingCallbackTracing cbTracing);

        /// <summary>
        /// The bool return value uses default delegate marshaling, which turns it into a 4-byte
        /// Win32 BOOL: true goes out as nonzero and false as zero.
        /// </summary>
        public delegate bool ParsingCallBackIsPausedFn(IntPtr handle);
        /// <summary>
        /// Returns a BOOL in the same way as ParsingCallBackIsPausedFn. This delegate and the
        /// paused check reach native code only as fields of BackendParsingCtx, because
        /// backendParseCaptureFiles takes neither of them.
        /// </summary>
        public delegate bool ParsingCallBackIsCanceledFn(IntPtr handle);
        /// <summary>
        /// Progress arrives as a UInt64 numerator/denominator pair rather than a percentage, so the
        /// receiver computes the fraction itself. For example, 250 over 1000 is 25 percent. Check
        /// for a zero denominator before dividing, because integer division by zero throws.
        /// packetsParsed is a separate 32-bit count.
        /// </summary>
        public delegate void ParsingCallbackProgress(
            IntPtr handle,
            UInt64 progressNumerator,
            UInt64 progressDenominator,
            UInt32 packetsParsed, string currentFilePath);
        /// <summary>
        /// The delegate has no CharSet, so trace text is marshaled with the default ANSI setting.
        /// Characters outside the system code page may not come through as sent.
        /// </summary>
        public delegate void ParsingCallbackTracing(IntPtr handle, string strTrace);

        /// <summary>
        /// Sequential layout with Pack = 4 fixes the field order and caps alignment at 4 bytes, so
        /// the native struct must declare the same fields in the same order. In a 64-bit process
        /// the offsets are 0 (magic), 4 (version), then 8, 16, 24 and 32 for the four function
        /// pointers, 40 bytes in total. In a 32-bit process the pointers sit at 8, 12, 16 and 20,
        /// 24 bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct BackendParsingCtx
        {
            /// <summary>
            /// Left at zero in a default-constructed struct. initBackendParsingCtx is the only code
            /// in this class that sets it.
            /// </summary>
            public UInt32 magic;
            /// <summary>
            /// initBackendParsingCtx writes 1 here, as every version field written by an init
            /// helper in this class is set to 1.
            /// </summary>
            public UInt32 version;
            /// <summary>
            /// Has the same signature as the cbProgress argument of backendParseCaptureFiles, so
            /// one delegate instance can serve either parsing entry point.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ParsingCallbackProgress cbProgress;
            /// <summary>
            /// A field left null is marshaled as a null function pointer, not as an empty stub.
            /// What the library does with a null pointer is decided on the native side.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ParsingCallbackTracing cbTracing;
            /// <summary>
            /// This field and cbIsCanceled can be supplied only through this struct, because no
            /// other import in the class accepts either delegate type.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ParsingCallBackIsPausedFn cbIsPaused;
            /// <summary>
            /// Each delegate field is turned into a native pointer when the struct is marshaled for
            /// backendParseCaptureFilesWithContext. The caller must keep these delegates referenced
            /// while that call runs.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ParsingCallBackIsCanceledFn cbIsCanceled;
        }

        /// <summary>
        /// Each struct type in this class has its own private magic constant. Each is written only
        /// by the matching init helper and never read back on the managed side.
        /// </summary>
        private static UInt32 MAGIC_PARSINGCONTEXT = 0x1ABEE483;
        /// <summary>
        /// Writes only magic and version. The caller must still assign all four callbacks before
        /// passing ctx to backendParseCaptureFilesWithContext. Running it again on a struct that is
        /// already populated leaves the callbacks in place, because no other field is touched.
        /// </summary>
        public static void initBackendParsingCtx(ref BackendParsingCtx ctx)
        {
            ctx.magic = MAGIC_PARSINGCONTEXT;
            ctx.version = 1;
        }

        /// <summary>
        /// Passing the struct by ref lets the marshaler build a native copy in which the delegates
        /// become function pointers. The int result is returned without being interpreted here.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int backendParseCaptureFilesWithContext(IntPtr handle, ref BackendParsingCtx ctx);


        /// <summary>
        /// Takes only the handle. The int it returns is handed straight back, and nothing on the
        /// managed side maps it to success or failure.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int backendCancelParsing(IntPtr handle);

        /// <summary>
        /// Neither this call nor backendContinueParsing returns anything, so managed code gets no
        /// signal of whether a pause or resume took effect.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void backendPauseParsing(IntPtr handle);

        /// <summary>
        /// The counterpart of backendPauseParsing, taking the same single handle argument.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void backendContinueParsing(IntPtr handle);

        // BACKEND STATS functions

        private static UInt32 MAGIC_GENERALSTATS = 0xFE39E745;
        /// <summary>
        /// Follows the same pattern as initBackendParsingCtx with its own magic constant. Call it
        /// on the struct before handing it to backendGetGeneralStats.
        /// </summary>
        public static void initGeneralStats(ref BackendGeneralStats s)
        {
            s.magic = MAGIC_GENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Results come back through the ref parameter rather than a return value. The caller reads
        /// the stats from the same struct variable once the call returns.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void backendGetGeneralStats(IntPtr handle, ref BackendGeneralStats generalStatsOut);

        // structures and functions specific to datalink layer ethernet
#pragma warning disable IDE1006 // Naming Styles
        #region backend stats for ethernet
        private static UInt32 MAGIC_ETHERNETGENERALSTATS = 0x33F6A411;
        /// <summary>
        /// Prepares the struct that backendGetL2EthernetGeneralStats fills. As with every helper
        /// here, only magic and version are written.
        /// </summary>
        public static void initEthernetGeneralStats(ref BackendEthernetGeneralStats s)
        {
            s.magic = MAGIC_ETHERNETGENERALSTATS;
            s.version = 1;
        }

        private static UInt32 MAGIC_ETHERNETADDRSTATS = 0x74EEDF18;
        /// <summary>
        /// The four Ethernet address getters below all take BackendEthernetAddressStats, so a
        /// struct prepared here can be passed to any of them.
        /// </summary>
        public static void initBackendEthernetAddressStats(ref BackendEthernetAddressStats s)
        {
            s.magic = MAGIC_ETHERNETADDRSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Fills the Ethernet general stats struct in place. Prepare it with
        /// initEthernetGeneralStats before the call.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetL2EthernetGeneralStats(IntPtr handle, ref BackendEthernetGeneralStats ethGeneralStatsOut);

        /// <summary>
        /// Returns an int count. The matching At call takes a plain int index that nothing on the
        /// managed side checks against this count, so the caller must bound its loop by the
        /// returned value.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetSeenSourceEthAddressesStatsCount(IntPtr handle);

        /// <summary>
        /// The output struct comes before the index in this signature. The later UInt32-returning
        /// CountAt calls take the index straight after the handle instead.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetSeenSourceEthAddressesStatsAt(IntPtr handle, ref BackendEthernetAddressStats addrOut, int index);

        /// <summary>
        /// The destination-address counterpart of backendGetSeenSourceEthAddressesStatsCount. It
        /// uses the same int-count convention.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetSeenDestEthAddressesStatsCount(IntPtr handle);

        /// <summary>
        /// Uses the same struct, argument order and unchecked int index as
        /// backendGetSeenSourceEthAddressesStatsAt.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetSeenDestEthAddressesStatsAt(IntPtr handle, ref BackendEthernetAddressStats addrOut, int index);

        // these are supposed to reflect UNIQUE ADDRESSES seen
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetSeenSourceMultiBroadcastEthAddressesStatsCount(IntPtr handle);

        /// <summary>
        /// Fills a BackendEthernetAddressStats, the same struct type as the plain source and
        /// destination getters, so one prepared struct works for all four lists.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetSeenSourceMultiBroadcastEthAddressesStatsAt(IntPtr handle, ref BackendEthernetAddressStats addrOut, int index);

        /// <summary>
        /// The destination-side count for the multicast/broadcast list, read with
        /// backendGetSeenDestMultiBroadcastEthAddressesStatsAt.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetSeenDestMultiBroadcastEthAddressesStatsCount(IntPtr handle);

        /// <summary>
        /// Same shape as the other three Ethernet address At calls: handle, ref output struct, then
        /// index.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetSeenDestMultiBroadcastEthAddressesStatsAt(IntPtr handle, ref BackendEthernetAddressStats addrOut, int index);

        /// <summary>
        /// Takes a size and returns a UInt32 size, so the result of one call can be fed straight
        /// back in as the argument to the next. backendGetL2EthernetFrameSizeHistoEntry is then
        /// queried with sizes taken from that walk.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetL2EthernetFrameSizeHistoNextSize(IntPtr handle, UInt32 curSize);

        /// <summary>
        /// Keyed by a size value, not by position in a list. The argument should therefore be a
        /// size the caller already knows, for example one returned by
        /// backendGetL2EthernetFrameSizeHistoNextSize.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetL2EthernetFrameSizeHistoEntry(IntPtr handle, UInt32 size);
        #endregion

        #region backend general stats for IEEE 802.11                               
        /// <summary>
        /// The private magic written into BackendIEEE80211GeneralStats.
        /// </summary>
        private static UInt32 MAGIC_IEEE80211GENERALSTATS = 0x23EF77D3;
        /// <summary>
        /// Call this before backendGetL2IEEE80211GeneralStats. It sets only magic and version.
        /// </summary>
        public static void initIEEE80211GeneralStats(ref BackendIEEE80211GeneralStats s)
        {
            s.magic = MAGIC_IEEE80211GENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Like the other general stats getters, it returns nothing and reports only through the
        /// ref struct.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetL2IEEE80211GeneralStats(IntPtr handle, ref BackendIEEE80211GeneralStats ieee80211GeneralStatsOut);
        #endregion

        #region backend general stats for linux cooked
        /// <summary>
        /// The private magic written into BackendLinuxCookedGeneralStats.
        /// </summary>
        private static UInt32 MAGIC_LINUXCOOKEDGENERALSTATS = 0x3E83A3B5;
        /// <summary>
        /// Prepares the struct that backendGetL2LinuxCookedGeneralStats fills.
        /// </summary>
        public static void initLinuxCookedGeneralStats(ref BackendLinuxCookedGeneralStats s)
        {
            s.magic = MAGIC_LINUXCOOKEDGENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Fills the Linux cooked general stats struct in place.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetL2LinuxCookedGeneralStats(IntPtr handle, ref BackendLinuxCookedGeneralStats linuxCookedGeneralStatsOut);

        /// <summary>
        /// Has the same chained shape as the Ethernet frame-size histogram: each returned UInt32
        /// can be passed back in as the next curSize.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetL2LinuxCookedFrameSizeHistoNextSize(IntPtr handle, UInt32 curSize);

        /// <summary>
        /// Looked up by size value, paired with backendGetL2LinuxCookedFrameSizeHistoNextSize in
        /// the same way as the Ethernet pair.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetL2LinuxCookedFrameSizeHistoEntry(IntPtr handle, UInt32 size);
        #endregion

        #region backend general stats for arp                                                 
        /// <summary>
        /// The private magic written into BackendArpGeneralStats.
        /// </summary>
        private static UInt32 MAGIC_ARPGENERALSTATS = 0x1745EF5C;
        /// <summary>
        /// Call this before backendGetArpGeneralStats.
        /// </summary>
        public static void initArpGeneralStats(ref BackendArpGeneralStats s)
        {
            s.magic = MAGIC_ARPGENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Returns nothing. The ARP totals arrive in the struct passed by ref.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetArpGeneralStats(IntPtr handle, ref BackendArpGeneralStats arpGeneralStatsOut);

        #region backend stats relating to arp address mappings
        /// <summary>
        /// The private magic for each BackendArpAddressMapping element.
        /// </summary>
        private static UInt32 MAGIC_ARPADDRESSMAPPING = 0x3733DEFC;
        /// <summary>
        /// One prepared struct can be reused for every index of the ARP mapping list, because every
        /// At call takes the same type.
        /// </summary>
        public static void initArpAddressMapping(ref BackendArpAddressMapping s)
        {
            s.magic = MAGIC_ARPADDRESSMAPPING;
            s.version = 1;
        }

        /// <summary>
        /// The int count that bounds the index given to backendGetArpAddressMappingAt. Nothing on
        /// the managed side enforces that bound.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetArpAddressMappingsCount(IntPtr handle);

        /// <summary>
        /// Fills one mapping per call through the ref struct, selected by the trailing int index.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetArpAddressMappingAt(IntPtr handle, ref BackendArpAddressMapping arpAddressMappingOut, int index);
        #endregion
        #endregion

        #region backend general stats for ICMPv4
        /// <summary>
        /// The private magic written into BackendIcmpv4GeneralStats.
        /// </summary>
        private static UInt32 MAGIC_ICMPV4GENERALSTATS = 0x84CFE573;
        /// <summary>
        /// Call this before backendGetIcmpv4GeneralStats.
        /// </summary>
        public static void initIcmpv4GeneralStats(ref BackendIcmpv4GeneralStats s)
        {
            s.magic = MAGIC_ICMPV4GENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Fills the ICMPv4 general stats struct in place.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIcmpv4GeneralStats(IntPtr handle, ref BackendIcmpv4GeneralStats icmpv4GeneralStatsOut);

        #region backend stats relating to ICMPv4 per-address stats
        /// <summary>
        /// The private magic for the per-address ICMPv4 struct.
        /// </summary>
        private static UInt32 MAGIC_ICMPV4PERADDRSTATS = 0xE4A2D6F1;
        /// <summary>
        /// Prepares the struct read back by backendGetIcmpv4PerAddrAt.
        /// </summary>
        public static void initIcmpv4PerAddrStats(ref BackendIcmpv4PerAddrStats s)
        {
            s.magic = MAGIC_ICMPV4PERADDRSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Returns the int count of per-address ICMPv4 entries.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4PerAddrStatsCount(IntPtr handle);

        /// <summary>
        /// The output struct comes before the index, following the convention of the other
        /// struct-returning At calls.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIcmpv4PerAddrAt(IntPtr handle, ref BackendIcmpv4PerAddrStats icmpv4PerAddrStatsOut, int index);

        /// <summary>
        /// Counts one address list. The entries are read back as BackendIPv4Addr values, not as a
        /// stats struct.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4UnreachableHostAddrCount(IntPtr handle);

        /// <summary>
        /// The magic for BackendIPv4Addr, the most widely shared struct in this class.
        /// </summary>
        private static UInt32 MAGIC_IPV4ADDR = 0x38FCD34A;
        /// <summary>
        /// BackendIPv4Addr is used well beyond ICMPv4. It appears in the IPv4 address lists, the
        /// time-window lists, the per-address and inter-address lookups, and the HTTP per-client
        /// entries. Call this on every such struct, whether it is passed in or filled out.
        /// </summary>
        public static void initIPv4Addr(ref BackendIPv4Addr s)
        {
            s.magic = MAGIC_IPV4ADDR;
            s.version = 1;
        }

        /// <summary>
        /// Writes one address into addrOut. addrOut should already be prepared with initIPv4Addr.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIcmpv4UnreachableHostAddrAt(IntPtr handle, ref BackendIPv4Addr addrOut, int index);

        /// <summary>
        /// Returns the count for a second address list, read with
        /// backendGetIcmpv4UnreachableNetAddrAt.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4UnreachableNetAddrCount(IntPtr handle);

        /// <summary>
        /// Same struct and index convention as backendGetIcmpv4UnreachableHostAddrAt.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIcmpv4UnreachableNetAddrAt(IntPtr handle, ref BackendIPv4Addr addrOut, int index);

        /// <summary>
        /// Returns the int count of source addresses in the time-exceeded list.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4TimeExceededSourceAddrCount(IntPtr handle);

        /// <summary>
        /// Reads one entry of the time-exceeded source list into a BackendIPv4Addr.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIcmpv4TimeExceededSourceAddrAt(IntPtr handle, ref BackendIPv4Addr addrOut, int index);

        /// <summary>
        /// Returns the int count of destination addresses in the time-exceeded list.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4TimeExceededDestAddrCount(IntPtr handle);

        /// <summary>
        /// Reads one entry of the time-exceeded destination list, using the same argument order as
        /// the source variant.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIcmpv4TimeExceededDestAddrAt(IntPtr handle, ref BackendIPv4Addr addrOut, int index);

        // both TCP and UDP port lists
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4UnreachableTcpPortsCount(IntPtr handle);

        /// <summary>
        /// Returns the port as an int rather than filling a struct, so this list needs no init
        /// call.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4UnreachableTcpPortsAt(IntPtr handle, int index);


        /// <summary>
        /// The UDP counterpart of backendGetIcmpv4UnreachableTcpPortsCount.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4UnreachableUdpPortsCount(IntPtr handle);

        /// <summary>
        /// Like the TCP variant, it hands back the port directly as an int.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIcmpv4UnreachableUdpPortsAt(IntPtr handle, int index);
        #endregion
        #endregion

        #region backend general stats for IPv4
        /// <summary>
        /// The private magic written into BackendIPv4GeneralStats.
        /// </summary>
        private static UInt32 MAGIC_IPV4GENERALSTATS = 0x32847588;
        /// <summary>
        /// Call this before backendGetIpv4GeneralStats.
        /// </summary>
        public static void initIPv4GeneralStats(ref BackendIPv4GeneralStats s)
        {
            s.magic = MAGIC_IPV4GENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Fills the IPv4 general stats struct in place.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv4GeneralStats(IntPtr handle, ref BackendIPv4GeneralStats ipv4GeneralStats);
        #endregion

        #region backend general stats for IPv6
        /// <summary>
        /// The private magic written into BackendIPv6GeneralStats.
        /// </summary>
        private static UInt32 MAGIC_IPV6GENERALSTATS = 0x10D5F3C9;
        /// <summary>
        /// Call this before backendGetIpv6GeneralStats.
        /// </summary>
        public static void initIPv6GeneralStats(ref BackendIPv6GeneralStats s)
        {
            s.magic = MAGIC_IPV6GENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Fills the IPv6 general stats struct in place.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv6GeneralStats(IntPtr handle, ref BackendIPv6GeneralStats ipv6GeneralStats);
        #endregion

        #region backend stats referencing IPv4 address sets
        /// <summary>
        /// The private magic for the filter struct passed by ref to the two filtered IPv4 list
        /// calls.
        /// </summary>
        private static UInt32 MAGIC_IPV4ADDRFILTER = 0x0F1EA449;

        /// <summary>
        /// Writes only magic and version. The caller sets the filter's own fields afterwards, and
        /// those fields are sent with every filtered call.
        /// </summary>
        public static void initIPv4AddrFilter(ref BackendIPv4AddrFilter s)
        {
            s.magic = MAGIC_IPV4ADDRFILTER;
            s.version = 1;
        }

        /// <summary>
        /// The eBackendAddrListType argument selects which list is counted. Pass the same value to
        /// backendGetIpv4AddrListAt so that the indices match.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIpv4AddrListCount(IntPtr handle, eBackendAddrListType addrListType);

        // for rcvd/sent lists only
        // timestamps are returned as strings formatted as: "HH:mm:ss.uu"
        // full timestamp will be : "yyyy-mm-dd HH:mm:ss.uu"
        // timestampFirstSeenOutSize: size of buffer in chars
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv4AddrListAt(
            IntPtr handle,
            ref BackendIPv4Addr addrOut,
            eBackendAddrListType addrListType,

            StringBuilder timestampStrFirstSeenOut,
            int timestampStrFirstSeenOutSize,
            StringBuilder timestampStrLastSeenOut,
            int timestampStrLastSeenOutSize,

            int index);

        /// <summary>
        /// Pass the filtered count and backendGetIpv4AddrListAtFiltered the same list type and the
        /// same filter contents. Otherwise the index range from this count does not describe the
        /// list being read.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIPv4AddrListCountFiltered(
            IntPtr handle,
            eBackendAddrListType addrListType,
            ref BackendIPv4AddrFilter addrFilter);

        /// <summary>
        /// Returns no timestamps, unlike backendGetIpv4AddrListAt, so no StringBuilder buffers are
        /// needed here.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv4AddrListAtFiltered(
            IntPtr handle,
            ref BackendIPv4Addr addrOut,
            eBackendAddrListType addrListType,
            ref BackendIPv4AddrFilter addrFilter,
            int index);

        #region backend stats referencing IPv4 address sets within a specific time window
        /// <summary>
        /// The private magic for BackendTimestampFielded.
        /// </summary>
        private static UInt32 MAGIC_TIMESTAMPFIELDED = 0x78AF194E;
        /// <summary>
        /// Only magic and version are set. The timestamp's own fields are left for the caller to
        /// fill.
        /// </summary>
        public static void initTimestampFielded(ref BackendTimestampFielded s)
        {
            s.magic = MAGIC_TIMESTAMPFIELDED;
            s.version = 1;
        }

        /// <summary>
        /// The private magic for BackendTimeWindow.
        /// </summary>
        private static UInt32 MAGIC_TIMEWINDOW = 0xABD84CA8;
        /// <summary>
        /// Prepare the window with this and set its bounds before passing it to the time-window
        /// Count or At call.
        /// </summary>
        public static void initTimeWindow(ref BackendTimeWindow s)
        {
            s.magic = MAGIC_TIMEWINDOW;
            s.version = 1;
        }

        /// <summary>
        /// Takes the window by ref in the same way as the At call. Use one window value for both so
        /// the count matches what At can read.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIpv4AddrListInTimeWindowCount(
            IntPtr handle,
            eBackendAddrListType addrListType,
            ref BackendTimeWindow timeWindow);

        // timestampFirstSeenOutSize: size of buffer in chars
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv4AddrListInTimeWindowAt(
            IntPtr handle,
            ref BackendIPv4Addr pAddrOut,
            StringBuilder timestampStrFirstSeenOut,
            int timestampStrFirstSeenOutSize,
            StringBuilder timestampStrLastSeenOut,
            int timestampStrLastSeenOutSize,

            eBackendAddrListType addrListType,
            ref BackendTimeWindow timeWindow,

            int index);
        #endregion
        #endregion

        #region backend stats reference IPv4 address sets, including full per-address stats
        /// <summary>
        /// The private magic for the full per-address IPv4 stats struct.
        /// </summary>
        private static UInt32 MAGIC_IPV4PERADDRGENERALSTATS = 0xAC8332AB;
        /// <summary>
        /// Prepares statsOut for backendGetIpv4PerAddrGeneralStats. The address argument of that
        /// call needs initIPv4Addr separately.
        /// </summary>
        public static void initIPv4PerAddrGeneralStats(ref BackendIPv4PerAddrGeneralStats s)
        {
            s.magic = MAGIC_IPV4PERADDRGENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Two ref structs go across here. statsOut is filled, and addr selects the host, so both
        /// need their own init helper beforehand.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv4PerAddrGeneralStats(
            IntPtr handle,
            ref BackendIPv4PerAddrGeneralStats statsOut,
            ref BackendIPv4Addr addr);

        /// <summary>
        /// Returns an int rather than a marshaled bool, so the caller interprets the value itself.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendHasIpv4AddrAnyTraffic(IntPtr handle, ref BackendIPv4Addr addr);

        /// <summary>
        /// Takes two prepared BackendIPv4Addr structs and returns an int, following the same
        /// convention as backendHasIpv4AddrAnyTraffic.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendHasIpv4InterAddrTraffic(IntPtr handle, ref BackendIPv4Addr addr1,
            ref BackendIPv4Addr addr2);

        #region backend stats relating to IPv4 "inter-address" stats
        /// <summary>
        /// The private magic for the inter-address stats struct.
        /// </summary>
        private static UInt32 MAGIC_IPV4INTERADDRSTATS = 0xFE39A2BE;
        /// <summary>
        /// Call this on statsOut before backendGetIpv4InterAddrGeneralStats.
        /// </summary>
        public static void initIPv4InterAddrGeneralStats(ref BackendIPv4InterAddrGeneralStats s)
        {
            s.magic = MAGIC_IPV4INTERADDRSTATS;
            s.version = 1;
        }


        /// <summary>
        /// Three ref structs cross the boundary on each call: the stats struct and two addresses.
        /// Each needs its matching init helper.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv4InterAddrGeneralStats(IntPtr handle,
            ref BackendIPv4InterAddrGeneralStats statsOut,
            ref BackendIPv4Addr addr1,
            ref BackendIPv4Addr addr2);
        #endregion
        #endregion

        #region backend stats referencing IPv6 address sets
        /// <summary>
        /// The private magic for BackendIPv6Addr.
        /// </summary>
        private static UInt32 MAGIC_IPV6ADDR = 0xE4DF31AC;
        /// <summary>
        /// Writes magic and version 1, as the IPv4 address helper does.
        /// </summary>
        public static void initIPv6Addr(ref BackendIPv6Addr s)
        {
            s.magic = MAGIC_IPV6ADDR;
            s.version = 1;
        }

        #region backend stats relating to IPv6 "inter-address" stats

        /// <summary>
        /// Uses the same eBackendAddrListType selector as the IPv4 count.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetIpv6AddrListCount(IntPtr handle, eBackendAddrListType addrListType);

        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv6AddrListAt(
            IntPtr handle,
            eBackendAddrListType addrListType,
            int index);

        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv6PerAddrGeneralStats(
            IntPtr handle,
            ref BackendIPv4Addr addr);

        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetIpv6InterAddrGeneralStats(
            IntPtr handle,
            ref BackendIPv4Addr addr1,
            ref BackendIPv4Addr addr2);
        #endregion
        #endregion

        #region backend general stats for TCP
        /// <summary>
        /// The private magic written into BackendTcpGeneralStats.
        /// </summary>
        private static UInt32 MAGIC_TCPGENERALSTATS = 0xF3A1CC53;
        /// <summary>
        /// Call this before backendGetTcpGeneralStats.
        /// </summary>
        public static void initTcpGeneralStats(ref BackendTcpGeneralStats s)
        {
            s.magic = MAGIC_TCPGENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Fills the TCP general stats struct in place.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetTcpGeneralStats(IntPtr handle, ref BackendTcpGeneralStats tcpGeneralStats);

        /// <summary>
        /// Each call returns one 64-bit word for the list chosen by ePortsListType. To read a
        /// single bit, shift and mask; for example, (mask &gt;&gt; 3) &amp; 1 gives bit 3.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt64 backendGetTcpPortsSeenMaskAt(IntPtr handle, ePortsListType portsListType, int index);
        #endregion

        #region backend general stats for UDP
        /// <summary>
        /// The private magic written into BackendUdpGeneralStats.
        /// </summary>
        private static UInt32 MAGIC_UDPGENERALSTATS = 0xC14A78BF;
        /// <summary>
        /// Call this before backendGetUdpGeneralStats.
        /// </summary>
        public static void initUDPGeneralStats(ref BackendUdpGeneralStats s)
        {
            s.magic = MAGIC_UDPGENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Fills the UDP general stats struct in place.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetUdpGeneralStats(IntPtr handle, ref BackendUdpGeneralStats udpGeneralStats);

        /// <summary>
        /// Has the same 64-bit-word-per-index shape as the TCP mask call.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt64 backendGetUdpPortsSeenMaskAt(IntPtr handle, ePortsListType portsListType, int index);
        #endregion

        #region backend stats for DNS
        /// <summary>
        /// The private magic written into BackendDnsGeneralStats.
        /// </summary>
        private static UInt32 MAGIC_DNSGENERALSTATS = 0x39C24A83;
        /// <summary>
        /// Call this before backendGetDnsGeneralStats.
        /// </summary>
        public static void initDnsGeneralStats(ref BackendDnsGeneralStats s)
        {
            s.magic = MAGIC_DNSGENERALSTATS;
            s.version = 1;
        }

        /// <summary>
        /// Fills the DNS general stats struct in place.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsGeneralStats(IntPtr handle, ref BackendDnsGeneralStats dnsGeneralStats);

        /// <summary>
        /// Returns the int count of queried names.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsQueriedNamesCount(IntPtr handle);

        /// <summary>
        /// CharSet.Ansi means the name is written into the StringBuilder as ANSI text.
        /// queriedNameOutSize should not exceed the StringBuilder's capacity, because that capacity
        /// decides how large a buffer the marshaler allocates.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsQueriedNamesAt(
            IntPtr handle,
            StringBuilder queriedNameOut,
            int queriedNameOutSize,
            int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// Takes the same handle and index as backendGetDnsQueriedNamesAt but returns a UInt32
        /// instead of text.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetDnsQueriedNamesCountAt(IntPtr handle, int index);


        /// <summary>
        /// The filter calls take the case setting as a UInt32, so cast it: (uint)CaseInsensitive
        /// passes 1.
        /// </summary>
        public enum eDnsQueriedNamesFilterCase
        {
            CaseSensitive = 0x00,
            CaseInsensitive = 0x01
        };

        /// <summary>
        /// The match position is also passed as a UInt32: (uint)Suffix passes 2. No named value
        /// exists beyond 2.
        /// </summary>
        public enum eDnsQueriedNamesFilterMatchPos
        {
            Substring = 0x00,
            Prefix = 0x01,
            Suffix = 0x02
        }

        /// <summary>
        /// The filter text goes as an ANSI string, but its length travels separately as
        /// nameFilterSize. Compute both from the same string so they agree.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsQueriedNamesFilteredCount(IntPtr handle, string nameFilter, UInt32 nameFilterSize, UInt32 filterCase, UInt32 filterMatchPos);

        /// <summary>
        /// Takes the same filter arguments as backendGetDnsQueriedNamesFilteredCount. Pass
        /// identical values to both so the index range is valid.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsQueriedNamesFilteredAt(
            IntPtr handle,
            StringBuilder queriedNameOut,
            int queriedNameOutSize,
            string nameFilter,
            UInt32 nameFilterSize,
            UInt32 filterCase,
            UInt32 filterMatchPos,
            int index);  // index is INSIDE the backend-exporting code

        /// <summary>
        /// The UInt32 counterpart of backendGetDnsQueriedNamesFilteredAt. It repeats all the filter
        /// arguments with each index.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetDnsQueriedNamesFilteredCountAt(IntPtr handle,
            string nameFilter,
            UInt32 nameFilterSize,
            UInt32 filterCase,
            UInt32 filterMatchPos,
            int index);

        /// <summary>
        /// Takes only the handle and returns nothing. The TLD entries are then read through the
        /// Count, At and CountAt calls that follow it.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendBuildDnsQueriedNamesTldTable(IntPtr handle);

        /// <summary>
        /// Returns the int count of TLD entries.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsQueriedNamesTldCount(IntPtr handle);

        /// <summary>
        /// The TLD text arrives as ANSI in tldOut. Keep tldOutSize within tldOut's capacity.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsQueriedNamesTldAt(
            IntPtr handle,
            StringBuilder tldOut,
            int tldOutSize,
            int index);  // index is INSIDE the backend-exporting code

        /// <summary>
        /// Returns a UInt32 per TLD index, with arguments parallel to
        /// backendGetDnsQueriedNamesTldAt.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetDnsQueriedNamesTldCountAt(IntPtr handle, int index);

        /// <summary>
        /// The second-level counterpart of backendBuildDnsQueriedNamesTldTable, with the same
        /// handle-only signature.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendBuildDnsQueriedNamesSldTable(IntPtr handle);

        /// <summary>
        /// Returns the int count of SLD entries.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsQueriedNamesSldCount(IntPtr handle);

        /// <summary>
        /// Same buffer rule as the TLD At call: sldOutSize must fit within sldOut's capacity.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsQueriedNamesSldAt(
            IntPtr handle,
            StringBuilder sldOut,
            int sldOutSize,
            int index);  // index is INSIDE the backend-exporting code

        /// <summary>
        /// Returns a UInt32 per SLD index, with arguments parallel to
        /// backendGetDnsQueriedNamesSldAt.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetDnsQueriedNamesSldCountAt(IntPtr handle, int index);

        /// <summary>
        /// Returns the int count of IPv4 resolved names.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsResolvedNamesIpv4Count(IntPtr handle);

        /// <summary>
        /// The private magic for BackendDnsIpv4ResolvedName.
        /// </summary>
        private static UInt32 MAGIC_DNSIPV4RESOLVEDNAME = 0xA3843DE1;
        /// <summary>
        /// This struct is filled by three different calls: the plain At, the filtered At and
        /// backendDnsReverseLookupFromTrafficIpv4.
        /// </summary>
        public static void initDnsIpv4ResolvedName(ref BackendDnsIpv4ResolvedName s)
        {
            s.magic = MAGIC_DNSIPV4RESOLVEDNAME;
            s.version = 1;
        }

        /// <summary>
        /// CharSet on a DllImport governs only string parameters. How text inside the struct is
        /// marshaled is set by the struct's own declaration.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsResolvedNamesIpv4At(IntPtr handle, ref BackendDnsIpv4ResolvedName resolvedName, int index); // index is INSIDE the backend-exporting code               

        /// <summary>
        /// Uses the same filter argument pattern as the queried-names filter, with uint case and
        /// position values cast from the enums above.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsResolvedNamesIpv4FilteredCount(IntPtr handle, string nameFilter, uint nameFilterSize, uint filterCase, uint filterMatchPos);

        /// <summary>
        /// Pass the filter arguments given to backendGetDnsResolvedNamesIpv4FilteredCount unchanged
        /// here as well.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsResolvedNamesFilteredAt(
            IntPtr handle,
            ref BackendDnsIpv4ResolvedName resolvedNameOut,
            string nameFilter,
            uint nameFilterSize,
            uint filterCase,
            uint filterMatchPos,
            int index);  // index is INSIDE the backend-exporting code

        /// <summary>
        /// Returns the int count of IPv6 resolved names.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsResolvedNamesIpv6Count(IntPtr handle);

        /// <summary>
        /// Fills a BackendDnsIpv6ResolvedName, whose type is separate from the IPv4 one.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsResolvedNamesIpv6At(IntPtr handle, ref BackendDnsIpv6ResolvedName resolvedName, int index); // index is INSIDE the backend-exporting code 

        /// <summary>
        /// Returns the int count of unresolved names.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsUnresolvedNamesCount(IntPtr handle);

        /// <summary>
        /// The private magic for BackendDnsUnresolvedName.
        /// </summary>
        private static UInt32 MAGIC_DNSUNRESOLVEDNAME = 0x1D6FAACF;
        /// <summary>
        /// Prepares the struct filled by backendGetDnsUnresolvedNamesAt.
        /// </summary>
        public static void initDnsUnresolvedName(ref BackendDnsUnresolvedName s)
        {
            s.magic = MAGIC_DNSUNRESOLVEDNAME;
            s.version = 1;
        }

        #region backend stats relating to observed DNS traffic (resource types/classes queried/seen/unseen)
        /// <summary>
        /// Fills one unresolved-name struct per index.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetDnsUnresolvedNamesAt(IntPtr handle, ref BackendDnsUnresolvedName unresolvedName, int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// Returns the int count of queried record types.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetDnsQueriedRecordTypesCount(IntPtr handle);

        /// <summary>
        /// Returns the record type as a bare UInt32 rather than a struct or string, so no buffer or
        /// init helper is involved.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static UInt32 backendGetDnsQueriedRecordTypesAt(IntPtr handle, int index);

        /// <summary>
        /// Unlike the other IPv4 lookups, the address is passed as a raw UInt32 rather than a
        /// BackendIPv4Addr, so no initIPv4Addr is needed here. pResolvedNameOut still needs
        /// initDnsIpv4ResolvedName.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendDnsReverseLookupFromTrafficIpv4(
            IntPtr handle,
            ref BackendDnsIpv4ResolvedName pResolvedNameOut,
            UInt32 ipv4Addr);

        #endregion
        #endregion

        #region backend stats for HTTP
        /// <summary>
        /// The private magic for BackendHttpRequestTarget.
        /// </summary>
        private static UInt32 MAGIC_HTTPREQUESTTARGET = 0xABDE38A1;
        /// <summary>
        /// Prepares the struct used by every request-target At call and by
        /// backendGetHttpPerClientHostEntryAt.
        /// </summary>
        public static void initHttpRequestTarget(ref BackendHttpRequestTarget s)
        {
            s.magic = MAGIC_HTTPREQUESTTARGET;
            s.version = 1;
        }

        #region backend stats relating to observed HTTP user agents, and combined user agent/host/request-target
        /// <summary>
        /// Returns the int count of request targets before any filter is applied.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpRequestTargetsCount(IntPtr handle);

        /// <summary>
        /// Fills one request target per index from the unfiltered list.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpRequestTargetsAt(IntPtr handle, ref BackendHttpRequestTarget httpRequestTargetOut, int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// hostFilter is marshaled as an ANSI string with no separate length, unlike the DNS
        /// filters.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpRequestTargetsFilteredByHostCount(IntPtr handle, string hostFilter);

        /// <summary>
        /// Pass the same hostFilter given to backendGetHttpRequestTargetsFilteredByHostCount.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpRequestTargetsFilteredByHostAt(IntPtr handle, ref BackendHttpRequestTarget httpRequestTargetOut, string hostFilter, int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// Counts request targets using the request-target filter alone.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpRequestTargetsFilteredByReqTargetCount(IntPtr handle, string reqTargetFilter);

        /// <summary>
        /// Pass the same reqTargetFilter given to
        /// backendGetHttpRequestTargetsFilteredByReqTargetCount.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpRequestTargetsFilteredByReqTargetAt(IntPtr handle, ref BackendHttpRequestTarget httpRequestTargetOut, string reqTargetFilter, int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// Takes both filters together, host first, then request target.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpRequestTargetsFilteredByHostAndReqTargetCount(IntPtr handle, string hostFilter, string reqTargetFilter);

        /// <summary>
        /// Argument order is host filter, request-target filter, then index. It must match the
        /// combined count call.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpRequestTargetsFilteredByHostAndReqTargetAt(IntPtr handle, ref BackendHttpRequestTarget httpRequestTargetOut, string hostFilter, string reqTargetFilter, int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// Takes a single filter string, separate from the host and request-target variants.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpRequestTargetsFilteredCount(IntPtr handle, string filter);

        /// <summary>
        /// Pass the same filter string given to backendGetHttpRequestTargetsFilteredCount.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpRequestTargetsFilteredAt(IntPtr handle, ref BackendHttpRequestTarget httpRequestTargetOut, string filter, int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// The private magic for BackendHttpUserAgent.
        /// </summary>
        private static UInt32 MAGIC_HTTPUSERAGENT = 0xD5AC39F3;
        /// <summary>
        /// Prepares the struct filled by the user-agent At calls and by
        /// backendGetHttpPerClientHostEntryAt.
        /// </summary>
        public static void initHttpUserAgent(ref BackendHttpUserAgent s)
        {
            s.magic = MAGIC_HTTPUSERAGENT;
            s.version = 1;
        }

        /// <summary>
        /// Returns the int count of user agents before filtering.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpUserAgentsCount(IntPtr handle);

        /// <summary>
        /// Fills one user agent per index from the unfiltered list.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpUserAgentsAt(IntPtr handle, ref BackendHttpUserAgent httpUserAgentOut, int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// The filter goes across as an ANSI string with no length argument.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpUserAgentsFilteredCount(IntPtr handle, string filter);

        /// <summary>
        /// Pass the same filter given to backendGetHttpUserAgentsFilteredCount.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpUserAgentsFilteredAt(IntPtr handle, ref BackendHttpUserAgent httpUserAgentOut, string filter, int index); // index is INSIDE the backend-exporting code

        /// <summary>
        /// Returns the outer count for a two-level walk: hostIndex runs below this value.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpPerClientHostEntryHostCount(IntPtr handle);

        /// <summary>
        /// Takes a hostIndex and returns the inner count, which bounds entryIndex for that host.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpPerClientHostEntryCountHostAt(IntPtr handle, int hostIndex);

        /// <summary>
        /// Fills four outputs at once. pAddrOut, pRequestTargetOut and pUserAgentOut need
        /// initIPv4Addr, initHttpRequestTarget and initHttpUserAgent respectively. timestampStrOut
        /// must have a capacity of at least timestampStrOutSize.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpPerClientHostEntryAt(
            IntPtr handle,

            ref BackendIPv4Addr pAddrOut,

            StringBuilder timestampStrOut,
            int timestampStrOutSize,
            ref BackendHttpRequestTarget pRequestTargetOut,
            ref BackendHttpUserAgent pUserAgentOut,

            int hostIndex,

            int entryIndex);
        #endregion

        #region backend stats relating to observed HTTP status codes
        /// <summary>
        /// The private magic for BackendHttpStatusCode.
        /// </summary>
        private static UInt32 MAGIC_HTTPSTATUSCODE = 0xA9E473CF;
        /// <summary>
        /// Call this on the struct before backendGetHttpStatusCodeAt.
        /// </summary>
        public static void initHttpStatusCode(ref BackendHttpStatusCode s)
        {
            s.magic = MAGIC_HTTPSTATUSCODE;
            s.version = 1;
        }

        /// <summary>
        /// Returns the int count of observed status codes.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpStatusCodeCount(IntPtr handle);

        /// <summary>
        /// Fills one status-code struct per index.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpStatusCodeAt(IntPtr handle, ref BackendHttpStatusCode pOut, int index); // index is INSIDE the backend-exporting code
        #endregion

        #region Observed HTTP Server Software
        /// <summary>
        /// The private magic for BackendHttpServerSoftware.
        /// </summary>
        private static UInt32 MAGIC_HTTPSERVERSOFTWARE = 0x153ACB3D;
        /// <summary>
        /// Call this on the struct before backendGetHttpServerSoftwareAt.
        /// </summary>
        public static void initHttpServerSoftware(ref BackendHttpServerSoftware s)
        {
            s.magic = MAGIC_HTTPSERVERSOFTWARE;
            s.version = 1;
        }

        /// <summary>
        /// Returns the int count of server software entries.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpServerSoftwareCount(IntPtr handle);

        /// <summary>
        /// Fills one server software struct per index.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpServerSoftwareAt(IntPtr handle, ref BackendHttpServerSoftware pOut, int index);  // index is INSIDE the backend-exporting code
        #endregion

        #region observed HTTP content types
        /// <summary>
        /// The private magic for BackendHttpContentType.
        /// </summary>
        private static UInt32 MAGIC_HTTPCONTENTTYPE = 0x34D382F2;
        /// <summary>
        /// Call this on the struct before backendGetHttpContentTypesAt.
        /// </summary>
        public static void initHttpContentType(ref BackendHttpContentType s)
        {
            s.magic = MAGIC_HTTPCONTENTTYPE;
            s.version = 1;
        }

        /// <summary>
        /// Returns the int count of content types.
        /// </summary>
        [DllImport("backend.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int backendGetHttpContentTypesCount(IntPtr handle);

        /// <summary>
        /// Fills one content-type struct per index, the last of the Count/At pairs in this class.
        /// </summary>
        [DllImport("backend.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static void backendGetHttpContentTypesAt(IntPtr handle, ref BackendHttpContentType pOut, int index);   // index is INSIDE the backend-exporting code
        #endregion
        #endregion
#pragma warning restore IDE1006 // Naming Styles
    }
}
