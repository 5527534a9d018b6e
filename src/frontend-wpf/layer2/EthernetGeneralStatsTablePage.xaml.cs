/*
 * Shows a single snapshot of general Ethernet statistics from the backend in fixed labels, read
 * once when the page is constructed, and forwards the histogram button to the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for EthernetGeneralStatsTablePage.xaml
    /// </summary>
    public partial class EthernetGeneralStatsTablePage : PageFunction<UInt32>
    {
        private MainWindow mainWindow_ = null;
        private IntPtr backendHandle_;

        public EthernetGeneralStatsTablePage(MainWindow mainWindow, IntPtr backendHandle)
        {
            this.mainWindow_ = mainWindow;
            this.backendHandle_ = backendHandle;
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

        /// <summary>
        /// With a valid handle this reads one statistics record and writes its fields into the
        /// labels; with a zero handle it blanks all value labels instead.
        /// </summary>
        private void fill()
        {
            if (backendHandle_ != IntPtr.Zero)
            {
                BackendEthernetGeneralStats ethGeneralStats = new BackendEthernetGeneralStats();
                // The record is prepared before the backend call fills it.
                BackendInterface.initEthernetGeneralStats(ref ethGeneralStats);
                BackendInterface.backendGetL2EthernetGeneralStats(backendHandle_, ref ethGeneralStats);

                labelValue0.Content = ethGeneralStats.ethFrameCount;

                // These two values and their captions are hidden rather than filled in the handle
                // branch.
                labelValue1.Visibility = Visibility.Collapsed;
                labelValue2.Visibility = Visibility.Collapsed;

                labelEthFramesParsed.Visibility = Visibility.Collapsed;
                labelEthFramesSkipped.Visibility = Visibility.Collapsed;

                labelValue3.Content = ethGeneralStats.minEthFrameSize;
                labelValue4.Content = ethGeneralStats.maxEthFrameSize;
                labelValue5.Content = ethGeneralStats.untaggedEthFrameCount;
                labelValue6.Content = ethGeneralStats.singleTaggedEthFrameCount;
                labelValue7.Content = ethGeneralStats.doubleTaggedEthFrameCount;
                labelValue8.Content = ethGeneralStats.ipv4PacketCount;
            }
            else
            {
                // The zero-handle branch only blanks text, so labels hidden in the other branch
                // stay visible here.
                labelValue0.Content = "";
                labelValue1.Content = "";
                labelValue2.Content = "";

                labelValue3.Content = "";
                labelValue4.Content = "";
                labelValue5.Content = "";
                labelValue6.Content = "";
                labelValue7.Content = "";
                labelValue8.Content = "";
            }
        }

        private void buttonEthernetFrameSizeHisto_Click(object sender, RoutedEventArgs e)
        {
            mainWindow_.ethernetGeneralStats_clickedEthernetFrameSizeHisto();
        }
    }
}
