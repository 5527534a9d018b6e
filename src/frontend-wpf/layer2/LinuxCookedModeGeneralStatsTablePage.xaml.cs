/*
 * Shows general Linux cooked capture statistics fetched once from the backend when the page is
 * built, in seven value labels. The histogram button passes navigation to MainWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for LinuxCookedModeGeneralStatsTablePage.xaml
    /// </summary>
    public partial class LinuxCookedModeGeneralStatsTablePage : PageFunction<uint>
    {
        private MainWindow mainWindow_;
        private IntPtr backendHandle_;

        public LinuxCookedModeGeneralStatsTablePage(MainWindow mainWindow, IntPtr backendHandle)
            : base()
        {
            mainWindow_  = mainWindow;
            backendHandle_ = backendHandle;
            InitializeComponent();
            fill();
        }

        public void setWindowTitle(string title)
        {
            this.Title = title;
        }

        public void setHeadlineText(string text)
        {
            lblTitle.Content = text;
        }

        private void fill()
        {
            var stats = new BackendLinuxCookedGeneralStats();

            // The struct is initialised first, then passed by reference for the backend to fill.
            BackendInterface.initLinuxCookedGeneralStats(ref stats);

            BackendInterface.backendGetL2LinuxCookedGeneralStats(backendHandle_, ref stats);

            // The labels are numbered in display order: frame counts, then the frame size range,
            // then the IPv4 and IPv6 packet counts.
            labelValue0.Content = stats.frameCount;
            labelValue1.Content = stats.framesParsed;
            labelValue2.Content = stats.framesSkipped;

            labelValue3.Content = stats.minFrameSize;
            labelValue4.Content = stats.maxFrameSize;

            labelValue5.Content = stats.ipv4PacketCount;
            labelValue6.Content = stats.ipv6PacketCount;
        }

        private void buttonFrameSizeHisto_Click(object sender, RoutedEventArgs e)
        {
            // Opening the histogram page is left to MainWindow; this page holds no navigation
            // logic of its own.
            mainWindow_.linuxcookedGeneralStats_clickedLinuxCookedFrameSizeHisto();
        }
    }
}
