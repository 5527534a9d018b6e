/*
 * Shows IPv4 and IPv6 general packet counters from the native backend in thirteen labels, filled
 * once when the page is constructed. fill initialises each backend stats struct, has the backend
 * populate it through the stored handle, and copies its fields into the labels. A zero handle
 * blanks every label instead. Clicking the IPv4 address list link forwards to the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for IpSummaryPage.xaml
    /// </summary>
    public partial class IpSummaryPage : PageFunction<uint>
    {
        private static readonly Action EmptyDelegate = delegate() { };

        /// <summary>
        /// The fields must be set and InitializeComponent must run before fill, because fill reads
        /// backendHandle_ and writes to the labelValue controls that InitializeComponent creates.
        /// </summary>
        public IpSummaryPage(MainWindow mainWindow, IntPtr backendHandle)
        {
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;
            InitializeComponent();
            fill();
        }

        #region Private methods

        private void fill()
        {
            // A zero handle means there is no backend to query, so the else branch puts an empty
            // string in all thirteen labels.
            if (backendHandle_ != IntPtr.Zero)
            {
                // The struct goes through the backend's init routine first, and the query then
                // fills it in place by ref.
                BackendIPv4GeneralStats ipv4Stats = new BackendIPv4GeneralStats();
                BackendInterface.initIPv4GeneralStats(ref ipv4Stats);
                BackendInterface.backendGetIpv4GeneralStats(backendHandle_, ref ipv4Stats);

                // Labels 0 to 7 receive the IPv4 counters in this fixed order, and the numeric
                // value is assigned to Content directly.
                labelValue0.Content = ipv4Stats.packetCount;
                labelValue1.Content = ipv4Stats.packetsInEthFramesCount;
                labelValue2.Content = ipv4Stats.packetsInIeee80211FramesCount;
                labelValue3.Content = ipv4Stats.packetsInLinuxCookedFramesCount;
                labelValue4.Content = ipv4Stats.packetCountWrongChecksum;
                labelValue5.Content = ipv4Stats.packetCountDontFrag;
                labelValue6.Content = ipv4Stats.packetCountFrags;
                labelValue7.Content = ipv4Stats.packetCountWithIpOptions;

                // The IPv6 query follows the same init-then-fill pattern but yields only five
                // counters, which go to labels 8 to 12.
                BackendIPv6GeneralStats ipv6Stats = new BackendIPv6GeneralStats();
                BackendInterface.initIPv6GeneralStats(ref ipv6Stats);
                BackendInterface.backendGetIpv6GeneralStats(backendHandle_, ref ipv6Stats);

                labelValue8.Content = ipv6Stats.packetCount;
                labelValue9.Content = ipv6Stats.packetsInEthFramesCount;
                labelValue10.Content = ipv6Stats.packetsInIeee80211FramesCount;
                labelValue11.Content = ipv6Stats.packetsInLinuxCookedFramesCount;
                labelValue12.Content = ipv6Stats.packetCountWithIpOptions;
            }
            else
            {
                labelValue0.Content = "";
                labelValue1.Content = "";
                labelValue2.Content = "";
                labelValue3.Content = "";
                labelValue4.Content = "";
                labelValue5.Content = "";
                labelValue6.Content = "";
                labelValue7.Content = "";
                labelValue8.Content = "";
                labelValue9.Content = "";
                labelValue10.Content = "";
                labelValue11.Content = "";
                labelValue12.Content = "";
            }
        }

        #endregion

        #region Event Handlers

        // NAVIGATION
        private void clicked_navi_ipv4AddrList(object sender, RoutedEventArgs e)
        {
            // With the null check, a page built without a main window ignores the click.
            if (mainWindow_ != null)
            {
                mainWindow_.ipSummary_clickedIPv4AddrList();
            }
        }

        private void clicked_navi_tcpOverIpv4(object sender, RoutedEventArgs e)
        {
                
        }

        private void clicked_navi_udpOverIpv4(object sender, RoutedEventArgs e)
        {
        }

        private void clicked_navi_tcpOverIpv6(object sender, RoutedEventArgs e)
        {
        }

        private void clicked_navi_udpOverIpv6(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// Receives navigation callbacks such as ipSummary_clickedIPv4AddrList.
        /// </summary>
        private MainWindow mainWindow_;
        /// <summary>
        /// Native backend handle; this page only compares it with zero and passes it to backend
        /// calls.
        /// </summary>
        private IntPtr backendHandle_;
        #endregion
    }
}
