/*
 * Shows one of several IPv4 address lists from a native backend as a paged, ten-row table, with an
 * optional octet-based address filter and export of the whole list to the clipboard. The
 * constructor maps the chosen list kind to a backend list kind, asks the backend for the count,
 * and fills the first page. Every navigation or filter change follows the same sequence: recount
 * if the filter changed, set the page number, refetch the rows, rebuild the grid, and refresh the
 * labels and buttons. A fixed array of row objects is reused for every page. In selection mode, a
 * chosen address is handed back to the main window.
 */
using System.Windows;
using System.Windows.Controls;

using System;
using System.Diagnostics;
using System.Text;

namespace frontend_wpf
{
    /// <summary>
    /// Interaktionslogik für IpAddressesTablePage.xaml
    /// </summary>
    public partial class IpAddressesTablePage
    {
        /// <summary>
        /// Decides whether the page only displays addresses or also lets the user pick one and send
        /// it back to the main window.
        /// </summary>
        public enum eMode
        {
            DISPLAY_ONLY,
            ALLOW_ADDR_SELECTION,
        }

        /// <summary>
        /// Which backend calls are made later depends on the list kind given here. The mode is read
        /// only at the end, to show or hide the selection controls.
        /// </summary>
        public IpAddressesTablePage(MainWindow mainWindow, IntPtr backendHandle, eAddrListType addrListType, eMode mode)
        {
            mainWindow_ = mainWindow;

            backendHandle_ = backendHandle;

            addrListType_ = addrListType;
            
            mode_ = mode;

            Debug.WriteLine("IpAddressesTablePage ctor: addrListType_: " + addrListType_);

            this.InitializeComponent();


            // Defaults to the source list, so any list kind the switch below does not match still
            // gets a valid backend list kind.
            this.backendAddrListType_ = eBackendAddrListType.SourceAddresses;

            switch (addrListType_)
            {
                case eAddrListType.SourceAddresses:
                {
                    this.Title = "Source Addresses";
                    this.lblTitle.Content = "Source Addresses";
                    break;
                }
                case eAddrListType.DestAddresses:
                {
                    this.backendAddrListType_ = eBackendAddrListType.DestAddresses;
                    this.Title = "Dest Addresses";
                    this.lblTitle.Content = "Dest Addresses";
                    break;
                }
                case eAddrListType.SourceAndDestAddresses:
                {
                    this.backendAddrListType_ = eBackendAddrListType.SourceAndDestAddresses;
                    this.Title = "Source And Dest Addresses";
                    this.lblTitle.Content = "Source And Dest Addresses";
                    break;
                }
                case eAddrListType.SourceOnlyAddresses:
                {
                    this.backendAddrListType_ = eBackendAddrListType.SourceOnlyAddresses;
                    this.Title = "Source Only Addresses";
                    this.lblTitle.Content = "Source Only Addresses";

                    // The time-window button is disabled for the two "only" lists. The three other
                    // list kinds keep it enabled.
                    this.buttonTimeWindow.IsEnabled = false;

                    break;
                }
                case eAddrListType.DestOnlyAddresses:
                {
                    this.backendAddrListType_ = eBackendAddrListType.DestOnlyAddresses;
                    this.Title = "Dest Only Addresses";
                    this.lblTitle.Content = "Dest Only Addresses";

                    this.buttonTimeWindow.IsEnabled = false;

                    break;
                }
            }



            // Both backend structs are passed by ref to the backend on every fetch, so they are
            // initialised before the first count and the first row fetch below.
            BackendInterface.initIPv4Addr(ref this.beAddr_);
            BackendInterface.initIPv4AddrFilter(ref this.beAddrFilter_);


            // The filter is not active yet, so this is the unfiltered count. The labels and paging
            // buttons below rely on addressesCount_ and pageCount_ being set by this call.
            this.calcPageCount();


            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();

            
            // DNS hostname lookup controls start out disabled, and nothing here enables them
            // again.
            this.textboxDnsHostnameLookup.IsEnabled = false;
            this.checkboxDnsHostnameLookupLive.IsEnabled = false;
            this.buttonDnsHostnameLookup.IsEnabled = false;



            // The row objects must exist before updateModelObjects writes into them. The grid
            // columns must be bound before the rows are added.
            this.createModelObjects();
            this.updateModelObjects();

            this.addColumns();
            this.createViewRows();


            // Exporting an empty list is blocked. The filter handlers re-evaluate these two
            // buttons after each recount.
            this.buttonExportCsvToClipboard.IsEnabled = (this.addressesCount_ != 0);
            this.buttonExportJsonToClipboard.IsEnabled = (this.addressesCount_ != 0);

            


            if (mode_ == eMode.ALLOW_ADDR_SELECTION)
            {
                this.lblLabelSelectedItem.Visibility = Visibility.Visible;
                this.lblSelectedItem.Visibility = Visibility.Visible;
                this.buttonUseSelectedAddress.Visibility = Visibility.Visible;

                // The use-address button stays disabled until dataGrid_SelectedCellsChanged sees a
                // selected row.
                this.buttonUseSelectedAddress.IsEnabled = false;
            }
            else
            {
                this.lblLabelSelectedItem.Visibility = Visibility.Hidden;
                this.lblSelectedItem.Visibility = Visibility.Hidden;
                this.buttonUseSelectedAddress.Visibility = Visibility.Hidden;
            }
        }

        public void setWindowTitle(string title)
        {
            this.Title = title;
        }

        public void setHeadlineText(string text)
        {
            this.lblTitle.Content = text;
        }

        public void setAddrFilterText(string filterText)
        {
            // Null and empty input both end up as an empty text box. The filter is not applied
            // until the filter button is clicked.
            if (filterText != null && filterText.Length > 0)
            {
                this.textboxAddressFilter.Text = filterText;
            }
            else
            {
                this.textboxAddressFilter.Text = "";
            }
        }


        private void updateAddressesCountLabel()
        {
            this.lblAddressCount.Content = "" + this.addressesCount_;
        }

        /// <summary>
        /// curPageNo_ is zero-based and shown one-based. For example, page index 0 of 3 pages reads
        /// "Page 1 / 3", and an empty list reads "Page 0 / 0".
        /// </summary>
        private void updateCurPageNoLabel()
        {
            if (this.pageCount_ > 0)
            {
                this.lblCurrentPage.Content = "Page " + (this.curPageNo_ + 1) + " / " + this.pageCount_;
            }
            else
            {
                this.lblCurrentPage.Content = "Page 0 / 0";
            }

        }



        /// <summary>
        /// Each column binds by property name to AddressViewModel. Renaming a property there
        /// without changing the string here leaves that column empty.
        /// </summary>
        private void addColumns()
        {
            DataGridTextColumn column;

            column = new DataGridTextColumn();
            column.Header = "IP address";
            column.Binding = new System.Windows.Data.Binding("AddrStr");
            dataGrid.Columns.Add(column);

            column = new DataGridTextColumn();
            column.Header = "First Seen (UTC)";
            column.Binding = new System.Windows.Data.Binding("FirstSeenTimestampStr");
            dataGrid.Columns.Add(column);

            column = new DataGridTextColumn();
            column.Header = "Last Seen (UTC)";
            column.Binding = new System.Windows.Data.Binding("LastSeenTimestampStr");
            dataGrid.Columns.Add(column);
        }


        /// <summary>
        /// Holds one table row. AddrIPv4 keeps the raw address for handing back to the main window,
        /// and the string properties are what the grid columns display.
        /// </summary>
        private class AddressViewModel
        {
            public UInt32 AddrIPv4 { get; set; }
            public string AddrStr { get; set; }
            public string FirstSeenTimestampStr { get; set; }
            public string LastSeenTimestampStr { get; set; }
        }

        /// <summary>
        /// Allocates one reusable row object per page slot. Paging overwrites these same objects
        /// instead of creating new ones.
        /// </summary>
        private void createModelObjects()
        {
            this.modelObjects_ = new AddressViewModel[this.addressesPerPage_];
            for (int i = 0; i < this.addressesPerPage_; i++)
            {
                this.modelObjects_[i] = new AddressViewModel();
            }
        }

        /// <summary>
        /// AddressViewModel raises no change notifications, so the grid is cleared and the reused
        /// objects are added again. This is how refreshed values reach the screen.
        /// </summary>
        private void createViewRows()
        {
            dataGrid.Items.Clear();

            if (this.pageCount_ == 0)
                return;

            int currentPageCount;

            // A remainder of zero means every page, the last one included, is full. Otherwise only
            // the last page is short. For example, with 23 addresses the last page shows 3 rows.
            if (this.addressesOnLastPage_ > 0)
            {
                if (this.curPageNo_ == this.pageCount_ -1)
                {
                    currentPageCount = this.addressesOnLastPage_;
                }
                else
                {
                    currentPageCount = this.addressesPerPage_;
                }
            }
            else
            {
                currentPageCount = this.addressesPerPage_;
            }

            for (int peerIdx = 0; peerIdx < currentPageCount; peerIdx++)
            {
                this.dataGrid.Items.Add(this.modelObjects_[peerIdx]);
            }
        }

        /// <summary>
        /// Counts through the filtered backend call only while a filter is active, then splits the
        /// count into full pages plus a remainder. For example, 23 addresses at 10 per page give 2
        /// full pages and 3 left over, so pageCount_ becomes 3.
        /// </summary>
        private void calcPageCount()
        {
            if (this.addrFilterActive_ == false)
            {
                this.addressesCount_ = BackendInterface.backendGetIpv4AddrListCount(this.backendHandle_, this.backendAddrListType_);
            }
            else
            {
                this.addressesCount_ = BackendInterface.backendGetIPv4AddrListCountFiltered(this.backendHandle_, this.backendAddrListType_, ref this.beAddrFilter_);
            }

            this.pageCount_ = this.addressesCount_ / this.addressesPerPage_;
            this.addressesOnLastPage_ = this.addressesCount_ % this.addressesPerPage_;

            if (this.addressesOnLastPage_ > 0)
                this.pageCount_++;
        }

        /// <summary>
        /// The four buttons are cleared first, then all six are set from the page position. For
        /// example, page index 0 of 3 enables only the forward buttons, and the last page enables
        /// only the backward ones.
        /// </summary>
        private void endisablePagingButtons()
        {
            this.buttonPrevPage.IsEnabled = false;
            this.buttonNextPage.IsEnabled = false;
            this.buttonFirstPage.IsEnabled = false;
            this.buttonLastPage.IsEnabled = false;

            if (this.pageCount_ > 0)
            {
                bool isPrevAllowed = (this.curPageNo_ > 0);
                bool isNextAllowed = (curPageNo_ < (pageCount_ - 1));

                this.buttonFirstPage.IsEnabled = isPrevAllowed;
                this.buttonTenPagesBackward.IsEnabled = isPrevAllowed;
                this.buttonPrevPage.IsEnabled = isPrevAllowed;
                this.buttonNextPage.IsEnabled = isNextAllowed;
                this.buttonTenPagesForward.IsEnabled = isNextAllowed;
                this.buttonLastPage.IsEnabled = isNextAllowed;
            }
            else
            {
                this.buttonFirstPage.IsEnabled = false;
                this.buttonTenPagesBackward.IsEnabled = false;
                this.buttonPrevPage.IsEnabled = false;
                this.buttonNextPage.IsEnabled = false;
                this.buttonTenPagesForward.IsEnabled = false;
                this.buttonLastPage.IsEnabled = false;
            }
        }

        /// <summary>
        /// Fetches the rows of the current page from the backend into the first currentPageCount
        /// row objects. The slots past that count keep stale data, but createViewRows never adds
        /// them to the grid.
        /// </summary>
        private void updateModelObjects()
        {
            if (this.pageCount_ == 0)
                return;

            int currentPageCount;

            if (this.addressesOnLastPage_ > 0)
            {
                if (this.curPageNo_ == this.pageCount_ - 1)
                {
                    currentPageCount = this.addressesOnLastPage_;
                }
                else
                {
                    currentPageCount = this.addressesPerPage_;
                }
            }
            else
            {
                currentPageCount = this.addressesPerPage_;
            }


            // These buffers receive the timestamp strings from the backend. Their capacity is
            // passed alongside as the buffer size limit.
            StringBuilder sbFirstSeenTimestampStr = new StringBuilder(64);
            StringBuilder sbLastSeenTimestampStr = new StringBuilder(64);



            if (this.addrFilterActive_ == false)
            {
                for (int i = 0; i < currentPageCount; i++)
                {
                    // Turns a page slot into a list index. For example, page index 2, slot 1 gives
                    // index 21.
                    int addrIdx = this.curPageNo_ * this.addressesPerPage_ + i;

                    BackendInterface.backendGetIpv4AddrListAt(this.backendHandle_, ref this.beAddr_, this.backendAddrListType_, sbFirstSeenTimestampStr, sbFirstSeenTimestampStr.Capacity, sbLastSeenTimestampStr, sbLastSeenTimestampStr.Capacity, addrIdx);

                    this.modelObjects_[i].AddrIPv4 = this.beAddr_.addr;
                    this.modelObjects_[i].AddrStr = Utils.formatIpv4Addr(this.beAddr_.addr);
                    this.modelObjects_[i].FirstSeenTimestampStr = sbFirstSeenTimestampStr.ToString();
                    this.modelObjects_[i].LastSeenTimestampStr = sbLastSeenTimestampStr.ToString();
                }
            }
            else
            {
                for (int i = 0; i < currentPageCount; i++)
                {
                    int addrIdx = this.curPageNo_ * this.addressesPerPage_ + i;

                    // The filtered fetch returns only the address, so the timestamp columns are
                    // set to empty strings for filtered rows.
                    BackendInterface.backendGetIpv4AddrListAtFiltered(this.backendHandle_, ref this.beAddr_, this.backendAddrListType_, ref this.beAddrFilter_, addrIdx);

                    this.modelObjects_[i].AddrIPv4 = this.beAddr_.addr;
                    this.modelObjects_[i].AddrStr = Utils.formatIpv4Addr(this.beAddr_.addr);
                    this.modelObjects_[i].FirstSeenTimestampStr = "";
                    this.modelObjects_[i].LastSeenTimestampStr = "";
                }
            }
        }


        /// <summary>
        /// Returns the dotted address text of a grid item for the selection label.
        /// </summary>
        private string itemToString(Object item)
        {
            AddressViewModel addrObj = (item as AddressViewModel);

            return addrObj.AddrStr;
        }


        /// <summary>
        /// A SelectedIndex below zero means nothing is selected. In that case the label is cleared
        /// and the use-address button is disabled, so the click handler sees a selected row only
        /// when the button is enabled.
        /// </summary>
        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (this.dataGrid.SelectedIndex < 0)
            {
                this.lblSelectedItem.Content = "";

                this.buttonUseSelectedAddress.IsEnabled = false;
            }
            else
            {
                this.lblSelectedItem.Content = itemToString(this.dataGrid.SelectedItem);

                this.buttonUseSelectedAddress.IsEnabled = true;
            }
        }


        private void buttonFirstPage_Click(object sender, RoutedEventArgs e)
        {
            this.curPageNo_ = 0;
            this.updateModelObjects();
            this.createViewRows();
            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();
        }
        

        /// <summary>
        /// Clamps at page 0. For example, from page index 4 it goes to 0, not -6.
        /// </summary>
        private void buttonTenPagesBackward_Click(object sender, RoutedEventArgs e)
        {
            this.curPageNo_ = Math.Max(0, this.curPageNo_ - 10);
            this.updateModelObjects();
            this.createViewRows();
            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();
        }

        /// <summary>
        /// The early return stops the page index from going below zero even if the disabled button
        /// state is bypassed.
        /// </summary>
        private void buttonPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (this.curPageNo_ == 0)
                return;

            this.curPageNo_--;
            this.updateModelObjects();
            this.createViewRows();
            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();
        }

        private void buttonNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (this.curPageNo_ >= this.pageCount_)
                return;


            this.curPageNo_++;
            this.updateModelObjects();
            this.createViewRows();
            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();
        }
        

        /// <summary>
        /// Clamps to the last page. For example, from page index 4 of 8 pages it goes to min(14, 7)
        /// = 7.
        /// </summary>
        private void buttonTenPagesForward_Click(object sender, RoutedEventArgs e)
        {
            this.curPageNo_ = Math.Min(this.curPageNo_ + 10, this.pageCount_ - 1);
            this.updateModelObjects();
            this.createViewRows();
            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();
        }

        private void buttonLastPage_Click(object sender, RoutedEventArgs e)
        {
            // An empty list still gets page index 0, and the zero-page guards in
            // updateModelObjects and createViewRows then leave the grid empty.
            this.curPageNo_ = (this.pageCount_ > 0) ? this.pageCount_ - 1 : 0;
            this.updateModelObjects();
            this.createViewRows();
            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();
        }


        /// <summary>
        /// Parses dotted text into an address filter. Empty text, dots-only text, and text with no
        /// numeric octet all switch the filter off, and the page then shows the full list.
        /// </summary>
        private void buttonAddressFilter_Click(object sender, RoutedEventArgs e)
        {
            string filterText = this.textboxAddressFilter.Text;

            if (filterText.Length > 0)
            {
                bool isAllDots = true;
                for (int i = 0; i < filterText.Length; i++)
                {
                    if (filterText[i] != '.')
                    {
                        isAllDots = false;
                        break;
                    }
                }

                if (!isAllDots)
                {
                    // Only the first four parts are read. outCount ends at the position after the
                    // last part that parsed, so earlier parts that failed to parse stay null
                    // inside that range.
                    string[] parts = filterText.Split('.');
                    UInt32?[] outBytes = new UInt32?[4];

                    int outCount = 0;
                    for (int i = 0; i < parts.Length && i < 4; i++)
                    {
                        UInt32 ipv4Byte;

                        if (UInt32.TryParse(parts[i], out ipv4Byte) == true)
                        {
                            outBytes[i] = ipv4Byte;
                            outCount = i + 1;

                            if (outCount == 4)
                            {
                                break;
                            }
                        }
                    }

                    // The filter is rebuilt from zero each time, so octets from an earlier filter
                    // never carry over.
                    this.beAddrFilter_.filter = 0;
                    this.beAddrFilter_.mask = 0;

                    if (outCount > 0)
                    {
                        for (int i = 0; i < outCount; i++)
                        {
                            if (outBytes[i] == null) continue; // an empty or non-numeric octet matches any value
                            // Each parsed octet is kept to its low 8 bits and placed at its byte
                            // position, first octet highest. The mask gets one bit per set octet,
                            // bit 3 for the first. For example, "10..5" gives filter 0x0A000500
                            // and mask 0b1001.
                            beAddrFilter_.filter |= ((outBytes[i].Value & 0xFF) << ((3 - i) * 8));
                            beAddrFilter_.mask |= ((UInt32)1 << (3 - i));
                        }

                        this.addrFilterActive_ = true;
                    }
                    else
                    {
                        this.addrFilterActive_ = false;
                    }
                }
                else
                {
                    this.addrFilterActive_ = false;
                }
            }
            else
            {
                this.addrFilterActive_ = false;
            }


            // A recount is needed because the filter changes the list length. The page resets to 0
            // because the old page index may not exist in the new list.
            this.calcPageCount();

            this.curPageNo_ = 0;
            this.updateModelObjects();
            this.createViewRows();
            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();
            this.buttonExportCsvToClipboard.IsEnabled = (this.addressesCount_ != 0);
            this.buttonExportJsonToClipboard.IsEnabled = (this.addressesCount_ != 0);
        }


        private void buttonRemoveAddressFilter_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the full list with the same recount, reset, and refresh sequence as
            // applying a filter. The text box is cleared afterwards.
            this.addrFilterActive_ = false;

            this.calcPageCount();

            this.curPageNo_ = 0;
            this.updateModelObjects();
            this.createViewRows();
            this.updateAddressesCountLabel();
            this.updateCurPageNoLabel();
            this.endisablePagingButtons();
            this.buttonExportCsvToClipboard.IsEnabled = (this.addressesCount_ != 0);
            this.buttonExportJsonToClipboard.IsEnabled = (this.addressesCount_ != 0);

            this.textboxAddressFilter.Text = "";
        }


        /// <summary>
        /// Sends the raw 32-bit address of the selected row to the main window. Nothing is sent
        /// when no row is selected.
        /// </summary>
        private void buttonUseSelectedAddress_Click(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid.SelectedIndex < 0)
                return;

            UInt32 ipv4Addr = ((AddressViewModel)this.dataGrid.SelectedItem).AddrIPv4;

            this.mainWindow_.ipAddressesTable_selectedIPv4Addr(ipv4Addr);
        }


        private void buttonFilterFromScratchSpace_Click(object sender, RoutedEventArgs e)
        {
            this.mainWindow_.clickedIpAddressesTablePageFilterFromScratchspace();
        }


        /// <summary>
        /// One handler serves both export buttons, and the sender decides the format. Unlike the
        /// table, the export walks every index from 0 to addressesCount_, not just the current
        /// page. The CSV form writes tab-separated lines with no header row.
        /// </summary>
        private void buttonExportToClipboard_Click(object sender, RoutedEventArgs e)
        {
            bool isCsv = (sender == this.buttonExportCsvToClipboard);

            StringBuilder sb = new StringBuilder();


            StringBuilder sbFirstSeenTimestampStr = new StringBuilder(64);
            StringBuilder sbLastSeenTimestampStr = new StringBuilder(64);


            // write header row:
            if (isCsv == false)
            {
                // The JSON root object holds one array, whose key depends on the list kind shown.
                switch (this.addrListType_)
                {
                    case eAddrListType.SourceAddresses:
                    {
                        sb.Append("{\n");
                        sb.Append("\t\"ipv4AddressesSource\" : [\n");
                        break;
                    }
                    case eAddrListType.DestAddresses:
                    {
                        sb.Append("{\n");
                        sb.Append("\t\"ipv4AddressesDest\" : [\n");
                        break;
                    }
                    case eAddrListType.SourceAndDestAddresses:
                    {
                        sb.Append("{\n");
                        sb.Append("\t\"ipv4AddressesSourceAndDest\" : [\n");
                        break;
                    }
                    case eAddrListType.SourceOnlyAddresses:
                    {
                        sb.Append("{\n");
                        sb.Append("\t\"ipv4AddressesSourceOnly\" : [\n");
                        break;
                    }
                    case eAddrListType.DestOnlyAddresses:
                    {
                        sb.Append("{\n");
                        sb.Append("\t\"ipv4AddressesDestOnly\" : [\n");
                        break;
                    }
                }
            }


            if (this.addrFilterActive_ == false)
            {
                for (int i = 0; i < this.addressesCount_; i++)
                {
                    BackendInterface.backendGetIpv4AddrListAt(this.backendHandle_, ref this.beAddr_, this.backendAddrListType_, sbFirstSeenTimestampStr, sbFirstSeenTimestampStr.Capacity, sbLastSeenTimestampStr, sbLastSeenTimestampStr.Capacity, i);


                    if (isCsv == true)
                    {
                        sb.Append(Utils.formatIpv4Addr(this.beAddr_.addr));
                        sb.Append("\t");
                        sb.Append(sbFirstSeenTimestampStr);
                        sb.Append("\t");
                        sb.Append(sbLastSeenTimestampStr);
                        sb.Append("\n");
                    }
                    else
                    {
                        sb.Append("\t\t{\n");
                        sb.Append("\t\t\t\"ipAddr\": \"");
                        sb.Append(Utils.formatIpv4Addr(this.beAddr_.addr));
                        sb.Append("\",\n");
                        sb.Append("\t\t\t\"timestampFirstSeen\": \"");
                        sb.Append(sbFirstSeenTimestampStr);
                        sb.Append("\",\n");
                        sb.Append("\t\t\t\"timestampLastSeen\": \"");
                        sb.Append(sbLastSeenTimestampStr);
                        sb.Append("\"\n");

                        // Every JSON element except the last is followed by a comma, so the array
                        // stays valid JSON.
                        if (i < (this.addressesCount_ - 1))
                        {
                            sb.Append("\t\t},\n");
                        }
                        else
                        {
                            sb.Append("\t\t}\n");
                        }
                    }

                }
            }
            else
            {
                for (int i = 0; i < this.addressesCount_; i++)
                {
                    // Uses the same filter struct as the count, so indices 0 to addressesCount_ -
                    // 1 match the filtered list that was counted.
                    BackendInterface.backendGetIpv4AddrListAtFiltered(this.backendHandle_, ref this.beAddr_, this.backendAddrListType_, ref this.beAddrFilter_, i);

                    if (isCsv == true)
                    {
                        sb.Append(Utils.formatIpv4Addr(this.beAddr_.addr));
                        sb.Append("\t");
                        sb.Append(sbFirstSeenTimestampStr);
                        sb.Append("\t");
                        sb.Append(sbLastSeenTimestampStr);
                        sb.Append("\n");
                    }
                    else
                    {
                        sb.Append("\t\t{\n");
                        sb.Append("\t\t\t\"ipAddr\": \"");
                        sb.Append(Utils.formatIpv4Addr(this.beAddr_.addr));
                        sb.Append("\",\n");
                        sb.Append("\t\t\t\"timestampFirstSeen\": \"");
                        sb.Append(sbFirstSeenTimestampStr);
                        sb.Append("\",\n");
                        sb.Append("\t\t\t\"timestampLastSeen\": \"");
                        sb.Append(sbLastSeenTimestampStr);
                        sb.Append("\"\n");

                        if (i < (this.addressesCount_ - 1))
                        {
                            sb.Append("\t\t},\n");
                        }
                        else
                        {
                            sb.Append("\t\t}\n");
                        }
                    }
                }
            }


            if (isCsv == false)
            {
                sb.Append("\t]\n");
                sb.Append("}\n");
            }


            // The whole export is built in memory and placed on the clipboard as text in a single
            // call.
            Clipboard.SetText(sb.ToString());
        }


        /// <summary>
        /// These are the page-side list kinds. The constructor maps each one to an
        /// eBackendAddrListType, and the export uses each one to pick its JSON key.
        /// </summary>
        public enum eAddrListType
        {
            SourceAddresses,
            DestAddresses,
            SourceAndDestAddresses,
            SourceOnlyAddresses,
            DestOnlyAddresses
        }

        private MainWindow mainWindow_ = null;

        private IntPtr backendHandle_;

        private eMode mode_ = eMode.DISPLAY_ONLY;

        private eAddrListType addrListType_;

        private eBackendAddrListType backendAddrListType_;

        /// <summary>
        /// Holds the size of the list currently shown, filtered or not. It is set only by
        /// calcPageCount.
        /// </summary>
        private int addressesCount_;

        /// <summary>
        /// Sets both the number of rows per page and the length of modelObjects_.
        /// </summary>
        private int addressesPerPage_ = 10;

        private int pageCount_;

        /// <summary>
        /// A value of zero means the last page is full, or that the list is empty.
        /// </summary>
        private int addressesOnLastPage_;

        /// <summary>
        /// Zero-based index of the page shown. The paging handlers and the filter handlers change
        /// it.
        /// </summary>
        private int curPageNo_ = 0;


        private AddressViewModel[] modelObjects_;

        /// <summary>
        /// A scratch struct shared by every backend fetch. It holds only the most recently fetched
        /// address.
        /// </summary>
        private BackendIPv4Addr beAddr_ = new BackendIPv4Addr();

        private BackendIPv4AddrFilter beAddrFilter_ = new BackendIPv4AddrFilter();

        /// <summary>
        /// Chooses between the plain and filtered backend calls for counting, paging, and export.
        /// It must stay consistent with beAddrFilter_ and addressesCount_.
        /// </summary>
        private bool addrFilterActive_ = false;


        static readonly Action EmptyDelegate = delegate () { };

        /// <summary>
        /// Passes this page's list kind to the main window, which handles the time-window action.
        /// </summary>
        private void buttonTimeWindow_Click(object sender, RoutedEventArgs e)
        {
            this.mainWindow_.clickedIpAddressesTablePageTimeWindow(this.addrListType_);
        }
    }
}
