/*
 * Opens a window that lists traffic counters exchanged between two IPv4 addresses, given as raw
 * uint values. The constructor stores the addresses, shows them formatted in two header labels,
 * and binds the grid to rows built by getData. getData makes one backend query and turns its
 * fields into eight name/value rows. Selecting a cell copies that row's counter into
 * lblSelectedItem. The grid is filled once at construction and is not refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for Ipv4InterAddressStatsPage.xaml
    /// </summary>
    public partial class Ipv4InterAddressStatsPage : Window
    {
        /// <summary>
        /// Grid row: Name is the caption shown for the counter and Value is the 64-bit count.
        /// </summary>
        private class TestModel
        {
            public string Name { get; set; }
            public ulong Value { get; set; }
        }

        public Ipv4InterAddressStatsPage(MainWindow mainWindow, IntPtr backendHandle, uint addr1, uint addr2)
        {
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;
            addr1_ = addr1;
            addr2_ = addr2;
            // InitializeComponent must come before the next three lines, because it creates
            // lblAddr1, lblAddr2 and dataGrid.
            InitializeComponent();
            lblAddr1.Content = Utils.formatIpv4Addr(addr1_);
            lblAddr2.Content = Utils.formatIpv4Addr(addr2_);
            dataGrid.ItemsSource = getData();
        }

        #region Private methods
        /// <summary>
        /// The cell's column is ignored, so clicking either the Name or the Value cell of a row
        /// yields that row's Value as text.
        /// </summary>
        private string itemToString(Object item)
        {
            TestModel model = item as TestModel;
            return string.Format("{0}", model.Value);
        }
        #endregion

        #region Event Handlers
        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // AddedCells is empty when cells are only deselected, so returning early keeps the
            // label showing the last value.
            if (e.AddedCells.Count == 0)
            {
                return;
            }

            // Only the first newly added cell is used; when several cells are added at once, the
            // label shows the value from that first cell's row.
            DataGridCellInfo c = e.AddedCells.ElementAt(0);
            Object item = c.Item;
            String cellString = itemToString(item);

            lblSelectedItem.Content = cellString;
        }

        private void dataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Builds the grid rows: it initialises the stats struct and two address structs, makes a
        /// single backend call to fill the counters, then appends eight rows in display order.
        /// </summary>
        private IEnumerable getData()
        {
            List<TestModel> list = new List<TestModel>();

            BackendIPv4InterAddrGeneralStats interAddrStats = new BackendIPv4InterAddrGeneralStats();
            BackendInterface.initIPv4InterAddrGeneralStats(ref interAddrStats);

            BackendIPv4Addr addr1 = new BackendIPv4Addr();
            BackendInterface.initIPv4Addr(ref addr1);
            // The raw address is written after initIPv4Addr so that the init call cannot overwrite
            // it.
            addr1.addr = addr1_;

            BackendIPv4Addr addr2 = new BackendIPv4Addr();
            BackendInterface.initIPv4Addr(ref addr2);
            addr2.addr = addr2_;

            // The backend fills interAddrStats in place, using the pair built from addr1_ and
            // addr2_ in the order the constructor received them.
            BackendInterface.backendGetIpv4InterAddrGeneralStats(backendHandle_, ref interAddrStats, ref addr1, ref addr2);

            TestModel tm;

            // The order in which rows are added here is the order they appear in the grid.
            tm = new TestModel();
            tm.Name = "IPv4 Pkts";
            tm.Value = interAddrStats.ipv4PacketCount;
            list.Add(tm);

            tm = new TestModel();
            tm.Name = "TCP Pkts";
            tm.Value = interAddrStats.tcpPktsExchanged;
            list.Add(tm);

            tm = new TestModel();
            tm.Name = "UDP Pkts";
            tm.Value = interAddrStats.udpPktsExchanged;
            list.Add(tm);

            tm = new TestModel();
            tm.Name = "ICMPv4 Pkts";
            tm.Value = interAddrStats.icmpv4PacketsExchanged;
            list.Add(tm);

            tm = new TestModel();
            tm.Name = "GTraffic";
            tm.Value = interAddrStats.gTrafficExchanged;
            list.Add(tm);

            tm = new TestModel();
            tm.Name = "GTraffic TCP";
            tm.Value = interAddrStats.tcpGTrafficExchanged;
            list.Add(tm);

            tm = new TestModel();
            tm.Name = "GTraffic UDP";
            tm.Value = interAddrStats.udpGTrafficExchanged;
            list.Add(tm);

            tm = new TestModel();
            tm.Name = "GTraffic ICMPv4";
            tm.Value = interAddrStats.icmpv4GTrafficExchanged;
            list.Add(tm);

            return list;
        }

        #endregion

        #region Private Fields
        private MainWindow mainWindow_ = null;
        private IntPtr backendHandle_;
        private uint addr1_;
        private uint addr2_;
        #endregion
    }
}
