/*
 * Shows a paged table of the Ethernet addresses the backend has counted, for one of four lists
 * chosen by address kind (unicast or multi-/broadcast) and by source or destination, and copies
 * the whole list to the clipboard as tab-separated text or JSON. The constructor reads the entry
 * count once, derives the page layout from it and builds a fixed pool of entriesPerPage_ row
 * objects that every page reuses. Each paging handler moves curPageNo_, refills the pool from the
 * backend by absolute index, rebuilds the grid rows, then refreshes the labels and buttons. A
 * single beAddrStats_ record receives each backend entry, and its fields are copied out before the
 * next fetch overwrites it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for EthernetAddressesSeenPage.xaml
    /// </summary>
    public partial class EthernetAddressesSeenPage : PageFunction<UInt32>
    {
        /// <summary>
        /// Together with eSourceOrDestAddresses this selects one of four backend lists, and the
        /// same two-level branch repeats for the title, the count query and every per-entry fetch.
        /// </summary>
        public enum eAddressType
        {
            UNICAST_ADDRESSES = 0,
            MULTIBCAST_ADDRESSES,
        }

        public enum eSourceOrDestAddresses
        {
            SOURCE_ADDRESSES = 0,
            DEST_ADDRESSES,
        }


        /// <summary>
        /// Set once by the constructor and read-only afterwards.
        /// </summary>
        private MainWindow mainWindow_ = null;
        private IntPtr backendHandle_;
        private eAddressType addrType_;
        private eSourceOrDestAddresses srcOrDest_;
        /// <summary>
        /// Read from the backend only in calcPageCount during construction, so paging and export
        /// keep using this count for the life of the page.
        /// </summary>
        private int entriesCount_ = 0;

        private int pageCount_ = 0;
        private int entriesPerPage_ = 10;
        /// <summary>
        /// Remainder of entriesCount_ / entriesPerPage_; zero means the last page is full.
        /// </summary>
        private int entriesOnLastPage_ = 0;
        /// <summary>
        /// Zero-based; shown to the user as one-based.
        /// </summary>
        private int curPageNo_ = 0;

        /// <summary>
        /// Shared output buffer for every backend "StatsAt" call, so each entry must be copied out
        /// before the next fetch.
        /// </summary>
        private BackendEthernetAddressStats beAddrStats_ = new BackendEthernetAddressStats();
        /// <summary>
        /// Fixed pool of entriesPerPage_ row objects, created once and overwritten in place for
        /// each page.
        /// </summary>
        private EntryViewModel[] modelObjects_;


        public EthernetAddressesSeenPage(MainWindow mainWindow, IntPtr backendHandle, eAddressType addrType, eSourceOrDestAddresses srcOrDest)
        {
            this.mainWindow_ = mainWindow;
            this.backendHandle_ = backendHandle;
            this.addrType_ = addrType;
            this.srcOrDest_ = srcOrDest;

            // The title label exists only after InitializeComponent, so the title branch must come
            // after it.
            InitializeComponent();

            if (addrType_ == eAddressType.UNICAST_ADDRESSES)
            {
                if (srcOrDest_ == eSourceOrDestAddresses.SOURCE_ADDRESSES)
                {
                    lblTitle.Content = "Eth Addresses Encountered: Source";
                }
                else
                {
                    lblTitle.Content = "Eth Addresses Encountered: Dest";
                }
            }
            else
            {
                // mulitbcast
                if (srcOrDest_ == eSourceOrDestAddresses.SOURCE_ADDRESSES)
                {
                    lblTitle.Content = "Eth Multi-/BCast Addresses Encountered: Source";
                }
                else
                {
                    lblTitle.Content = "Eth Multi-/BCast Addresses Encountered: Dest";
                }
            }

            // Prepares the shared record before any backend fetch writes into it.
            BackendInterface.initBackendEthernetAddressStats(ref beAddrStats_);

            // Runs first because the labels, buttons, model fill and rows below all read
            // pageCount_, entriesOnLastPage_ or entriesCount_.
            calcPageCount();

            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
            // The pool must exist before updateModelObjects writes into it.
            createModelObjects();
            updateModelObjects();
            addColumns();
            createViewRows();

            // With no entries there is nothing to export, so both export buttons start disabled.
            if (entriesCount_ == 0)
            {
                buttonExportCsvToClipboard.IsEnabled = false;
                buttonExportJsonToClipboard.IsEnabled = false;
            }
        }

        public void setWindowTitle(string title)
        {
            Title = title;
        }

        public void setHeadlineText(string text)
        {
            lblTitle.Content = text;
        }

        private void updateEntryCountLabel()
        {
            lblEntryCount.Content = "" + entriesCount_;
        }

        private void updateCurPageNoLabel()
        {
            // With three pages and curPageNo_ at 0 this shows "Page 1 / 3"; an empty list shows
            // "Page 0 / 0".
            if (pageCount_ > 0)
            {
                lblCurrentPage.Content = "Page " + (curPageNo_ + 1) + " / " + pageCount_;
            }
            else
            {
                lblCurrentPage.Content = "Page 0 / 0";
            }
        }


        private void addColumns()
        {
            // Binding paths name EntryViewModel properties, so renaming a property there breaks
            // the matching column.
            DataGridTextColumn textCol1 = new DataGridTextColumn();
            textCol1.Header = "Address";
            textCol1.Binding = new Binding("AddrStr");
            dataGrid.Columns.Add(textCol1);

            DataGridTextColumn textCol2 = new DataGridTextColumn();
            textCol2.Header = "Manufacturer";
            textCol2.Binding = new Binding("Mfg");
            dataGrid.Columns.Add(textCol2);

            DataGridTextColumn textCol3 = new DataGridTextColumn();
            textCol3.Header = "Count";
            textCol3.Binding = new Binding("Count");
            dataGrid.Columns.Add(textCol3);
        }

        private void createModelObjects()
        {
            modelObjects_ = new EntryViewModel[entriesPerPage_];
            for (int i = 0; i < entriesPerPage_; i++)
            {
                modelObjects_[i] = new EntryViewModel();
            }
        }

        /// <summary>
        /// Clearing and re-adding only the first entriesOnThisPage pool objects hides the leftover
        /// objects from a fuller page; EntryViewModel has no change notification, so refreshed
        /// values reach the grid through this re-add.
        /// </summary>
        private void createViewRows()
        {
            dataGrid.Items.Clear();

            if (pageCount_ == 0)
                return;

            int entriesOnThisPage;

            // Same row-count rule as updateModelObjects: only the final page uses the remainder,
            // and only when it is non-zero.
            if (entriesOnLastPage_ > 0)
            {
                if (curPageNo_ == (pageCount_ - 1))
                {
                    entriesOnThisPage = entriesOnLastPage_;
                }
                else
                {
                    entriesOnThisPage = entriesPerPage_;
                }
            }
            else
            {
                entriesOnThisPage = entriesPerPage_;
            }

            for (int i = 0; i < entriesOnThisPage; i++)
            {
                dataGrid.Items.Add(modelObjects_[i]);
            }
        }


        private void calcPageCount()
        {
            if (addrType_ == eAddressType.UNICAST_ADDRESSES)
            {
                if (srcOrDest_ == eSourceOrDestAddresses.SOURCE_ADDRESSES)
                {
                    entriesCount_ = BackendInterface.backendGetSeenSourceEthAddressesStatsCount(backendHandle_);
                }
                else
                {
                    entriesCount_ = BackendInterface.backendGetSeenDestEthAddressesStatsCount(backendHandle_);
                }
            }
            else
            {
                // multibcast
                if (srcOrDest_ == eSourceOrDestAddresses.SOURCE_ADDRESSES)
                {
                    entriesCount_ = BackendInterface.backendGetSeenSourceMultiBroadcastEthAddressesStatsCount(backendHandle_);
                }
                else
                {
                    entriesCount_ = BackendInterface.backendGetSeenDestMultiBroadcastEthAddressesStatsCount(backendHandle_);
                }
            }
            // Ceiling division worked out by hand: 23 entries give 23 / 10 = 2 full pages plus
            // remainder 3, so 3 pages with 3 rows on the last; 20 entries give 2 pages with a full
            // last page; 0 entries give 0 pages.
            pageCount_ = entriesCount_ / entriesPerPage_;
            entriesOnLastPage_ = entriesCount_ % entriesPerPage_;
            if (entriesOnLastPage_ > 0)
                pageCount_++;
        }

        private void endisablePagingButtons()
        {
            // Everything starts disabled, then each button is switched back on only if its
            // direction has a page to go to.
            buttonPrevPage.IsEnabled = false;
            buttonNextPage.IsEnabled = false;

            buttonFirstPage.IsEnabled = false;
            buttonLastPage.IsEnabled = false;

            if (pageCount_ > 0)
            {
                // On a single page both flags are false, so every paging button stays disabled.
                bool canBackward = curPageNo_ > 0;
                bool canForward = curPageNo_ < (pageCount_ - 1);

                buttonFirstPage.IsEnabled = canBackward;
                buttonTenPagesBackward.IsEnabled = canBackward;
                buttonPrevPage.IsEnabled = canBackward;

                buttonNextPage.IsEnabled = canForward;
                buttonTenPagesForward.IsEnabled = canForward;
                buttonLastPage.IsEnabled = canForward;
            }
            else
            {
                buttonFirstPage.IsEnabled = false;
                buttonTenPagesBackward.IsEnabled = false;
                buttonPrevPage.IsEnabled = false;

                buttonNextPage.IsEnabled = false;
                buttonTenPagesForward.IsEnabled = false;
                buttonLastPage.IsEnabled = false;
            }
        }

        private void updateModelObjects()
        {
            // With no pages there is nothing to fetch, and the pool keeps whatever it held.
            if (pageCount_ == 0)
                return;

            int entriesOnThisPage;

            if (entriesOnLastPage_ > 0)
            {
                if (curPageNo_ == (pageCount_ - 1))
                {
                    entriesOnThisPage = entriesOnLastPage_;
                }
                else
                {
                    entriesOnThisPage = entriesPerPage_;
                }
            }
            else
            {
                entriesOnThisPage = entriesPerPage_;
            }

            for (int i=0; i<entriesOnThisPage; i++)
            {
                // Maps a row to its absolute backend index, for example page 2, row 4 gives 2 * 10
                // + 4 = 24.
                int dataIndex = curPageNo_ * entriesPerPage_ + i;

                if (addrType_ == eAddressType.UNICAST_ADDRESSES)
                {
                    if (srcOrDest_ == eSourceOrDestAddresses.SOURCE_ADDRESSES)
                    {
                        BackendInterface.backendGetSeenSourceEthAddressesStatsAt(backendHandle_, ref beAddrStats_, dataIndex);
                    }
                    else
                    {
                        BackendInterface.backendGetSeenDestEthAddressesStatsAt(backendHandle_, ref beAddrStats_, dataIndex);
                    }
                }
                else
                {
                    // multibcast
                    if (srcOrDest_ == eSourceOrDestAddresses.SOURCE_ADDRESSES)
                    {
                        BackendInterface.backendGetSeenSourceMultiBroadcastEthAddressesStatsAt(backendHandle_, ref beAddrStats_, dataIndex);
                    }
                    else
                    {
                        BackendInterface.backendGetSeenDestMultiBroadcastEthAddressesStatsAt(backendHandle_, ref beAddrStats_, dataIndex);
                    }
                }
                // Copies the shared record into the pool object right away, because the next loop
                // pass overwrites beAddrStats_.
                modelObjects_[i].AddrStr = Utils.formatMacAddr(beAddrStats_.macAddr);
                modelObjects_[i].Count = beAddrStats_.count;
                modelObjects_[i].Mfg = beAddrStats_.mfg;
            }
        }

        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {

        }

        /// <summary>
        /// Every paging handler follows the same order: set curPageNo_, refill the pool, rebuild
        /// rows, then refresh labels and button states from the new page number.
        /// </summary>
        private void buttonFirstPage_Click(object sender, RoutedEventArgs e)
        {
            curPageNo_ = 0;

            updateModelObjects();
            createViewRows();

            updateEntryCountLabel();
            updateCurPageNoLabel();

            endisablePagingButtons();
        }

        private void buttonTenPagesBackward_Click(object sender, RoutedEventArgs e)
        {
            // Clamps at the first page, so from page 3 this goes to max(0, -7) = 0.
            curPageNo_ = Math.Max(0, curPageNo_ - 10);

            updateModelObjects();
            createViewRows();

            updateEntryCountLabel();
            updateCurPageNoLabel();

            endisablePagingButtons();
        }

        private void buttonPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (curPageNo_ == 0)
                return;

            curPageNo_--;

            updateModelObjects();
            createViewRows();

            updateEntryCountLabel();
            updateCurPageNoLabel();

            endisablePagingButtons();
        }

        private void buttonNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (curPageNo_ >= pageCount_)
                return;

            curPageNo_++;

            updateModelObjects();
            createViewRows();

            updateEntryCountLabel();
            updateCurPageNoLabel();

            endisablePagingButtons();
        }

        private void buttonTenPagesForward_Click(object sender, RoutedEventArgs e)
        {
            // Clamps at the last page, so from page 0 of 5 this goes to min(10, 4) = 4.
            curPageNo_ = Math.Min(curPageNo_+10, pageCount_-1);

            updateModelObjects();
            createViewRows();

            updateEntryCountLabel();
            updateCurPageNoLabel();

            endisablePagingButtons();
        }

        private void buttonLastPage_Click(object sender, RoutedEventArgs e)
        {
            if (pageCount_ > 0)
            {
                curPageNo_ = pageCount_ - 1;
            }
            else
            {
                curPageNo_ = 0;
            }

            updateModelObjects();
            createViewRows();

            updateEntryCountLabel();
            updateCurPageNoLabel();

            endisablePagingButtons();
        }

        private void buttonExportToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves both export buttons: the CSV button gives tab-separated lines,
            // and any other sender gives JSON.
            bool isCsv = (sender == buttonExportCsvToClipboard);

            StringBuilder sb = new StringBuilder();
            if (!isCsv)
            {
                sb.Append("{\n");
                sb.Append("\t\"macAddresses\" : [\n");
            }
            // Fetches every entry from index 0 to entriesCount_ - 1 straight from the backend,
            // independent of the current page and the view-model pool.
            for (int i=0; i < entriesCount_; i++)
            {
                if (addrType_ == eAddressType.UNICAST_ADDRESSES)
                {
                    if (srcOrDest_ == eSourceOrDestAddresses.SOURCE_ADDRESSES)
                    {
                        BackendInterface.backendGetSeenSourceEthAddressesStatsAt(backendHandle_, ref beAddrStats_, i);
                    }
                    else
                    {
                        BackendInterface.backendGetSeenDestEthAddressesStatsAt(backendHandle_, ref beAddrStats_, i);
                    }
                }
                else
                {
                    // multibcast
                    if (srcOrDest_ == eSourceOrDestAddresses.SOURCE_ADDRESSES)
                    {
                        BackendInterface.backendGetSeenSourceMultiBroadcastEthAddressesStatsAt(backendHandle_, ref beAddrStats_, i);
                    }
                    else
                    {
                        BackendInterface.backendGetSeenDestMultiBroadcastEthAddressesStatsAt(backendHandle_, ref beAddrStats_, i);
                    }
                }
                if (isCsv)
                {
                    sb.Append(Utils.formatMacAddr(beAddrStats_.macAddr));
                    sb.Append("\t");
                    sb.Append(beAddrStats_.mfg);
                    sb.Append("\t");
                    sb.Append(beAddrStats_.count);
                    sb.Append("\n");
                }
                else
                {
                    sb.Append("\t\t{\n");
                    sb.Append("\t\t\t\"macAddr\": \"");
                    sb.Append(Utils.formatMacAddr(beAddrStats_.macAddr));
                    sb.Append("\",\n");
                    sb.Append("\t\t\t\"mfg\": \"");
                    sb.Append(beAddrStats_.mfg);
                    sb.Append("\",\n");
                    sb.Append("\t\t\t\"count\": ");
                    sb.Append(beAddrStats_.count);
                    sb.Append("\n");
                    // Only the last object is written without a trailing comma, so the JSON array
                    // separators come out right.
                    if (i < entriesCount_ - 1)
                    {
                        sb.Append("\t\t},\n");
                    }
                    else
                    {
                        sb.Append("\t\t}\n");
                    }
                }
            }
            if (!isCsv)
            {
                sb.Append("\t]\n");
                sb.Append("}\n");
            }
            Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Row object the grid columns bind to by property name.
        /// </summary>
        private class EntryViewModel
        {
            public string AddrStr { get; set; }
            public uint Count { get; set; }
            public string Mfg { get; set; }
        }

        private static readonly Action EmptyDelegate = delegate () { };

    }
}
