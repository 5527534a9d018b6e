/*
 * Shows the backend's ARP address mappings (MAC address, manufacturer, IPv4 address) in a paged
 * data grid of at most ten rows. It also copies the full list to the clipboard as tab-separated
 * text or JSON. The constructor reads the entry count, derives the page count and the last-page
 * size, then builds a fixed pool of row view models that every page reuses. Each paging handler
 * sets curPageNo_ and runs the same sequence: refill the pool from the backend, rebuild the grid
 * rows, then refresh the labels and button states. A row selection stores that row's IPv4 address
 * so the details button can pass it to the main window.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace frontend_wpf
{
    public partial class ArpAddressMappingsPage : PageFunction<uint>
    {
        MainWindow mainWindow_;
        IntPtr backendHandle_;

        /// <summary>
        /// Page size, and also the length of the view model pool, so it caps how many rows a page
        /// can hold.
        /// </summary>
        int entriesPerPage_ = 10;
        int curPageNo_ = 0;
        /// <summary>
        /// Set by calcPageCount. entriesOnLastPage_ is 0 when the count divides evenly, which means
        /// the last page is full.
        /// </summary>
        int entriesCount_;
        int pageCount_;
        int entriesOnLastPage_;
        /// <summary>
        /// A single backend record buffer reused for every fetch by index; each
        /// backendGetArpAddressMappingAt call overwrites its contents.
        /// </summary>
        BackendArpAddressMapping beMapping_ = new BackendArpAddressMapping();
        ArpAddressMappingsPage.EntryViewModel[] modelObjects_;
        /// <summary>
        /// Raw uint IPv4 address of the selected row, as delivered by the backend.
        /// </summary>
        uint selectedAddr_;

        private static readonly Action EmptyDelegate = delegate () { };

        public ArpAddressMappingsPage(MainWindow mainWindow, IntPtr backendHandle)
        {
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;

            InitializeComponent();

            BackendInterface.initArpAddressMapping(ref beMapping_);

            // The count and page math must be ready before the labels, buttons and rows are built,
            // since all of them read pageCount_ or entriesCount_.
            calcPageCount();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();

            // The pool must exist before updateModelObjects writes into it, and must be filled
            // before createViewRows adds its items to the grid.
            createModelObjects();
            updateModelObjects();
            addColumns();
            createViewRows();

            // No row is selected yet, so the details button waits for the selection handler.
            // Export stays available unless there are no entries.
            buttonIPAddressDetails.IsEnabled = false;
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
            if (pageCount_ > 0)
            {
                // The page number is shown one-based: curPageNo_ 0 of 3 pages reads "Page 1 / 3".
                lblCurrentPage.Content = "Page " + (curPageNo_ + 1) + " / " + pageCount_;
            }
            else
            {
                lblCurrentPage.Content = "Page 0 / 0";
            }
        }

        private void addColumns()
        {
            DataGridTextColumn mac = new DataGridTextColumn();
            mac.Header = "MAC address";
            // Bindings name EntryViewModel properties by string, so renaming a property means
            // changing the matching string here.
            mac.Binding = new Binding("MacAddrStr");
            dataGrid.Columns.Add(mac);

            DataGridTextColumn mfg = new DataGridTextColumn();
            mfg.Header = "Manufacturer";
            mfg.Binding = new Binding("MacAddrMfg");
            dataGrid.Columns.Add(mfg);

            DataGridTextColumn ip = new DataGridTextColumn();
            ip.Header = "IPv4 address";
            ip.Binding = new Binding("IPv4AddrStr");
            dataGrid.Columns.Add(ip);
        }

        private void createModelObjects()
        {
            modelObjects_ = new ArpAddressMappingsPage.EntryViewModel[entriesPerPage_];
            for (int i = 0; i < entriesPerPage_; i++)
            {
                modelObjects_[i] = new ArpAddressMappingsPage.EntryViewModel();
            }
        }

        private void createViewRows()
        {
            // Clearing first stops rows from the previous page from lingering; with no pages the
            // grid stays empty.
            dataGrid.Items.Clear();
            if (pageCount_ == 0) return;

            // Only the last page may be short. With 23 entries, pages 0 and 1 show 10 rows and
            // page 2 shows 3. With 20 entries entriesOnLastPage_ is 0, so every page shows 10.
            int n = (entriesOnLastPage_ > 0) ? ((curPageNo_ == (pageCount_ - 1)) ? entriesOnLastPage_ : entriesPerPage_) : entriesPerPage_;
            for (int i = 0; i < n; i++)
            {
                dataGrid.Items.Add(modelObjects_[i]);
            }
        }

        private void calcPageCount()
        {
            entriesCount_ = BackendInterface.backendGetArpAddressMappingsCount(backendHandle_);
            // Ceiling division: 23 entries give 2 full pages plus a remainder of 3, so pageCount_
            // becomes 3. Zero entries give 0 pages.
            pageCount_ = entriesCount_ / entriesPerPage_;
            entriesOnLastPage_ = entriesCount_ % entriesPerPage_;
            if (entriesOnLastPage_ > 0) pageCount_++;
        }

        private void endisablePagingButtons()
        {
            buttonPrevPage.IsEnabled = false;
            buttonNextPage.IsEnabled = false;
            buttonFirstPage.IsEnabled = false;
            buttonLastPage.IsEnabled = false;

            // Back buttons depend on whether a page exists before the current one, forward buttons
            // on whether one exists after it.
            if (pageCount_ > 0)
            {
                Boolean prev = curPageNo_ > 0;
                Boolean next = curPageNo_ < (pageCount_ - 1);
                buttonFirstPage.IsEnabled = prev;
                buttonTenPagesBackward.IsEnabled = prev;
                buttonPrevPage.IsEnabled = prev;
                buttonNextPage.IsEnabled = next;
                buttonTenPagesForward.IsEnabled = next;
                buttonLastPage.IsEnabled = next;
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
            if (pageCount_ == 0) return;

            // Uses the same short-last-page rule as createViewRows, so only the pool slots that
            // will be shown are refreshed; later slots keep old data but are never added to the
            // grid.
            int loopCount = ((entriesOnLastPage_ > 0) ? ((curPageNo_ == (pageCount_ - 1)) ? entriesOnLastPage_ : entriesPerPage_) : entriesPerPage_);

            for (int i = 0; i < loopCount; i++)
            {
                // Absolute backend index of this row: page 2, slot 3 is entry 23.
                int j = curPageNo_ * entriesPerPage_ + i;
                BackendInterface.backendGetArpAddressMappingAt(backendHandle_, ref beMapping_, j);

                modelObjects_[i].MacAddrStr = Utils.formatMacAddr(beMapping_.macAddr);
                modelObjects_[i].MacAddrMfg = beMapping_.mfg;
                modelObjects_[i].IPv4AddrStr = Utils.formatIpv4Addr(beMapping_.ipv4Addr);
                // The raw address is kept alongside the formatted text so a selection can pass on
                // the numeric value.
                modelObjects_[i].IPv4Addr = beMapping_.ipv4Addr;
            }
        }

        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // SelectedIndex is negative when nothing is selected, and then the details button is
            // disabled.
            if (dataGrid.SelectedIndex < 0)
            {
                buttonIPAddressDetails.IsEnabled = false;
            }
            else
            {
                selectedAddr_ = ((ArpAddressMappingsPage.EntryViewModel)dataGrid.SelectedItem).IPv4Addr;
                buttonIPAddressDetails.IsEnabled = true;
            }
        }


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
            // Jumps back ten pages, clamped at the first page: from page 4 it goes to page 0.
            curPageNo_ = Math.Max(0, curPageNo_ - 10);
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (curPageNo_ == 0) return;
            curPageNo_--;
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (curPageNo_ >= pageCount_) return;
            curPageNo_++;
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonTenPagesForward_Click(object sender, RoutedEventArgs e)
        {
            // Jumps forward ten pages, clamped at the last page: with 12 pages, page 5 goes to
            // page 11.
            curPageNo_ = Math.Min(curPageNo_ + 10, pageCount_ - 1);
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonLastPage_Click(object sender, RoutedEventArgs e)
        {
            // With no pages it stays at 0, and updateModelObjects and createViewRows then leave
            // the grid empty.
            curPageNo_ = pageCount_ > 0 ? pageCount_ - 1 : 0;
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonIPAddressDetails_Click(object sender, RoutedEventArgs e)
        {
            mainWindow_.arpAddressMappings_clickedPerAddressStats(selectedAddr_);
        }

        private void buttonExportToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves both export buttons and the sender picks the format; any sender
            // other than the CSV button produces JSON.
            Boolean asCSV = (sender == buttonExportCsvToClipboard);

            StringBuilder sb = new StringBuilder();

            if (!asCSV)
            {
                sb.Append("{\n");
                sb.Append("\t\"arpAddressMappings\" : [\n");
            }

            // Exports every counted entry, not just the current page, fetching each one through
            // the shared buffer.
            for (int i = 0; i < entriesCount_; i++)
            {
                BackendInterface.backendGetArpAddressMappingAt(backendHandle_, ref beMapping_, i);

                if (asCSV)
                {
                    sb.Append(Utils.formatMacAddr(beMapping_.macAddr));
                    // Fields are tab-separated, one mapping per line.
                    sb.Append("\t");
                    sb.Append(beMapping_.mfg);
                    sb.Append("\t");
                    sb.Append(Utils.formatIpv4Addr(beMapping_.ipv4Addr));
                    sb.Append("\n");
                }
                else
                {
                    sb.Append("\t\t{\n");
                    sb.Append("\t\t\t\"macAddr\": \"");
                    sb.Append(Utils.formatMacAddr(beMapping_.macAddr));
                    sb.Append("\",\n");
                    sb.Append("\t\t\t\"mfg\": \"");
                    sb.Append(beMapping_.mfg);
                    sb.Append("\",\n");
                    sb.Append("\t\t\t\"ipAddr\": \"");
                    sb.Append(Utils.formatIpv4Addr(beMapping_.ipv4Addr));
                    sb.Append("\"\n");
                    // Only the final object omits the trailing comma, keeping the JSON array
                    // well-formed.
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

            if (!asCSV)
            {
                sb.Append("\t]\n");
                sb.Append("}\n");
            }

            Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Row object bound to the grid columns by property name; the pool of these is reused
        /// across pages.
        /// </summary>
        private class EntryViewModel
        {
            public string MacAddrStr { get; set; }
            public string MacAddrMfg { get; set; }
            public string IPv4AddrStr { get; set; }
            public uint IPv4Addr { get; set; }
        }
    }
}
