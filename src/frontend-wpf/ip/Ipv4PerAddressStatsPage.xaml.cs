/*
 * Shows per-address statistics for one IPv4 address as name/value rows in a grid bound once at
 * construction. getData queries the backend for the address's TCP and UDP counters and asks it to
 * resolve a hostname for the same address. It then prepends rows for the formatted address and the
 * hostname before the counter rows. With a zero backend handle, the list stays empty and the grid
 * shows no rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for Ipv4PerAddressStatsPage.xaml
    /// </summary>
    public partial class Ipv4PerAddressStatsPage : PageFunction<uint>
    {
        /// <summary>
        /// Val is a string because the rows mix a formatted address, a hostname and numeric
        /// counters.
        /// </summary>
        private class TestModel
        {
            public string Name { get; set; }
            public string Val { get; set; }
        }

        public Ipv4PerAddressStatsPage(MainWindow mainWindow, IntPtr backendHandle, uint addrIPv4)
        {
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;
            addrIPv4_ = addrIPv4;
            InitializeComponent();
            // getData runs synchronously here, so the grid shows the values from the moment the
            // page was created.
            dataGrid.ItemsSource = getData();
        }

        #region Private methods
        /// <summary>
        /// Returns ten rows when a backend handle is present and an empty list otherwise.
        /// </summary>
        IEnumerable getData()
        {
            List<TestModel> list = new List<TestModel>();

            if (backendHandle_ != IntPtr.Zero)
            {
                BackendIPv4PerAddrGeneralStats perAddrStats = new BackendIPv4PerAddrGeneralStats();
                BackendInterface.initIPv4PerAddrGeneralStats(ref perAddrStats);

                BackendIPv4Addr addr1 = new BackendIPv4Addr();
                BackendInterface.initIPv4Addr(ref addr1);
                // The address is set after initIPv4Addr so the init call cannot overwrite it.
                addr1.addr = addrIPv4_;

                BackendInterface.backendGetIpv4PerAddrGeneralStats(backendHandle_, ref perAddrStats, ref addr1);

                BackendDnsIpv4ResolvedName ipv4ResolvedName = new BackendDnsIpv4ResolvedName();
                BackendInterface.initDnsIpv4ResolvedName(ref ipv4ResolvedName);
                // The lookup result is kept in ret because it decides below whether
                // ipv4ResolvedName.name is shown at all.
                int ret = BackendInterface.backendDnsReverseLookupFromTrafficIpv4(backendHandle_, ref ipv4ResolvedName, addrIPv4_);

                TestModel tm;

                tm = new TestModel();
                tm.Name = "IPv4 address";
                // The same raw uint passed to the backend is formatted for display via
                // Utils.formatIpv4Addr.
                tm.Val = Utils.formatIpv4Addr(addrIPv4_);
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "Hostname";
                // A return of 0 shows an empty hostname; any other value shows the name the
                // backend wrote into the struct.
                tm.Val = (ret == 0) ? "" : ipv4ResolvedName.name;
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "TCPPktsSent";
                // Each counter is converted to text with string.Format so that it fits the string
                // Val column; the rows follow in sent/received pairs.
                tm.Val = string.Format("{0}", perAddrStats.tcpPktsSent);
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "TCPPktsRecv";
                tm.Val = string.Format("{0}", perAddrStats.tcpPktsRcvd);
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "UDPPktsSent";
                tm.Val = string.Format("{0}", perAddrStats.udpPktsSent);
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "UDPPktsRecv";
                tm.Val = string.Format("{0}", perAddrStats.udpPktsRcvd);
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "TCPGTrafficSent";
                tm.Val = string.Format("{0}", perAddrStats.tcpGTrafficSent);
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "TCPGTrafficRecv";
                tm.Val = string.Format("{0}", perAddrStats.tcpGTrafficRcvd);
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "UDPGTrafficSent";
                tm.Val = string.Format("{0}", perAddrStats.udpGTrafficSent);
                list.Add(tm);

                tm = new TestModel();
                tm.Name = "UDPGTrafficRecv";
                tm.Val = string.Format("{0}", perAddrStats.udpGTrafficRcvd);
                list.Add(tm);
            }
            return list;
        }
        #endregion

        #region Private Fields
        private MainWindow mainWindow_;
        private IntPtr backendHandle_;
        private uint addrIPv4_;
        #endregion
    }
}
