/*
 * Shows the backend's ARP packet counters for one parsed capture on a navigation page. The
 * constructor keeps the main window and the backend handle, then fills four labels once. The
 * address-mappings button is handed back to the main window.
 */
using System;
using System.Windows;
using System.Windows.Navigation;

namespace frontend_wpf
{
    public partial class ArpGeneralStatsTablePage : PageFunction<uint>
    {
        private MainWindow mainWindow_;
        private IntPtr backendHandle_;

        private static readonly Action EmptyDelegate = delegate () { };

        public ArpGeneralStatsTablePage(MainWindow mainWindow, IntPtr backendHandle)
        {
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;

            // Must come before fill, because the labels that fill writes exist only once the
            // markup has been loaded.
            InitializeComponent();

            fill();
        }

        public void setWindowTitle(string title)
        {
            Title = title;
        }

        public void setHeadlineText(string text)
        {
            lblTitle.Content = text;
        }

        private void fill()
        {
            BackendArpGeneralStats stats = new BackendArpGeneralStats();

            // The backend initialises the struct before the query fills it, the same init-then-get
            // order the tests use for every stats struct.
            BackendInterface.initArpGeneralStats(ref stats);
            BackendInterface.backendGetArpGeneralStats(backendHandle_, ref stats);

            labelValue0.Content = stats.packetCount;
            labelValue1.Content = stats.requestPacketCount;
            labelValue2.Content = stats.replyPacketCount;
            labelValue3.Content = stats.rarpPacketCount;
        }

        private void buttonAddressMappings_Click(object sender, RoutedEventArgs e)
        {
            mainWindow_.layer2ArpGeneralStats_clickedAddressMappings();
        }
    }
}
