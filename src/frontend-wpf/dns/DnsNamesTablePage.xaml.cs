/*
 * Shows one of three DNS name lists from the native backend (queried names, resolved IPv4 names or
 * unresolved names) in a data grid, one page at a time, with an optional case-insensitive
 * substring name filter. The constructor builds a fixed set of row objects and the grid columns,
 * then applies an empty filter. Every filter change goes through applyNameFilter, which calls
 * calcPageCount to set namesCount_ and the page fields and then showPage(0). showPage refills the
 * row objects from the backend for the current page, re-adds them to the grid and enables the
 * navigation buttons. For unresolved names the filtering happens here: calcPageCount stores the
 * backend indices of matching names, and updateModelObjects maps page positions through that list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for DnsNamesTablePage.xaml
    /// </summary>
    public partial class DnsNamesTablePage : PageFunction<uint>
    {
        /// <summary>
        /// Chooses which backend calls are made and whether the IPv4 address column is shown.
        /// </summary>
        public enum eListType
        {
            QueriedNames,
            ResolvedNames,
            UnresolvedNames
        }

        /// <summary>
        /// One grid row. The same instances are reused for every page; the grid shows new values
        /// because createViewRows re-adds them after updateModelObjects has overwritten them.
        /// </summary>
        private class NameViewModel
        {
            public string Name { get; set; }
            public string AddrStr { get; set; }
            public uint Count { get; set; }
        }

        private MainWindow mainWindow_;
        private IntPtr backendHandle_;
        private eListType listType_;
        private string nameFilter_ = null;  // null: no filter
        /// <summary>
        /// Number of names that match the current filter, or all names when nameFilter_ is null.
        /// </summary>
        private int namesCount_;
        /// <summary>
        /// Also fixes the length of modelObjects_, which is allocated once in the constructor, so
        /// changing it later would outgrow that array.
        /// </summary>
        private int namesPerPage_ = 10;
        private int pageCount_;
        /// <summary>
        /// Remainder of namesCount_ / namesPerPage_. It is 0 when the last page is full.
        /// </summary>
        private int namesOnLastPage_;
        private int curPageNo_ = 0;
        private NameViewModel[] modelObjects_;
        private List<int> unresolvedNamesIndices_ = new List<int>();  // the backend has no filtered call for unresolved names
        /// <summary>
        /// Reused buffers that backend calls fill by ref. The constructor initialises them before
        /// any call uses them.
        /// </summary>
        private BackendDnsIpv4ResolvedName beResolvedName_ = new BackendDnsIpv4ResolvedName();
        private BackendDnsUnresolvedName beUnresolvedName_ = new BackendDnsUnresolvedName();

        /// <summary>
        /// Filter mode passed to every filtered backend call. The unresolved-names path does its
        /// own case-insensitive substring test instead.
        /// </summary>
        private const uint filterCase_ = (uint)BackendInterface.eDnsQueriedNamesFilterCase.CaseInsensitive;
        private const uint filterMatchPos_ = (uint)BackendInterface.eDnsQueriedNamesFilterMatchPos.Substring;

        public DnsNamesTablePage(MainWindow mainWindow, IntPtr backendHandle, eListType listType)
        {
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;
            listType_ = listType;

            // The named controls used below exist only after InitializeComponent.
            InitializeComponent();

            BackendInterface.initDnsIpv4ResolvedName(ref beResolvedName_);
            BackendInterface.initDnsUnresolvedName(ref beUnresolvedName_);

            // The row objects and columns must exist before applyNameFilter, because it ends in
            // showPage, which fills and adds those rows.
            createModelObjects();
            addColumns();
            // An empty string becomes a null filter, so the first page of the unfiltered list is
            // shown.
            applyNameFilter("");
        }

        public void setWindowTitle(string title)
        {
            Title = title;
        }

        public void setHeadlineText(string text)
        {
            lblTitle.Content = text;
        }

        public void setNameFilter(string nameFilter)
        {
            // Null is shown as an empty box, and the filter applied is the box text, so the two
            // always agree.
            textboxNameFilter.Text = (nameFilter != null) ? nameFilter : "";
            applyNameFilter(textboxNameFilter.Text);
        }

        private void applyNameFilter(string nameFilter)
        {
            // Empty text is stored as null, so the rest of the class only tests for null to pick
            // the unfiltered backend calls.
            nameFilter_ = (nameFilter.Length > 0) ? nameFilter : null;

            calcPageCount();
            showPage(0);
        }

        private void addColumns()
        {
            DataGridTextColumn column;

            column = new DataGridTextColumn();
            column.Header = "Name";
            column.Binding = new System.Windows.Data.Binding("Name");
            dataGrid.Columns.Add(column);

            // Only resolved names have an address. For the other list types AddrStr is never set.
            if (listType_ == eListType.ResolvedNames)
            {
                column = new DataGridTextColumn();
                column.Header = "IPv4 address";
                column.Binding = new System.Windows.Data.Binding("AddrStr");
                dataGrid.Columns.Add(column);
            }

            column = new DataGridTextColumn();
            column.Header = "Count";
            column.Binding = new System.Windows.Data.Binding("Count");
            dataGrid.Columns.Add(column);
        }

        private void createModelObjects()
        {
            // One object per possible row. A page never shows more than namesPerPage_ rows.
            modelObjects_ = new NameViewModel[namesPerPage_];
            for (int i = 0; i < namesPerPage_; i++)
            {
                modelObjects_[i] = new NameViewModel();
            }
        }

        private void calcPageCount()
        {
            switch (listType_)
            {
                case eListType.QueriedNames:
                    namesCount_ = (nameFilter_ == null) ?
                        BackendInterface.backendGetDnsQueriedNamesCount(backendHandle_) :
                        BackendInterface.backendGetDnsQueriedNamesFilteredCount(backendHandle_, nameFilter_, (uint)nameFilter_.Length, filterCase_, filterMatchPos_);
                    break;
                case eListType.ResolvedNames:
                    namesCount_ = (nameFilter_ == null) ?
                        BackendInterface.backendGetDnsResolvedNamesIpv4Count(backendHandle_) :
                        BackendInterface.backendGetDnsResolvedNamesIpv4FilteredCount(backendHandle_, nameFilter_, (uint)nameFilter_.Length, filterCase_, filterMatchPos_);
                    break;
                case eListType.UnresolvedNames:
                    // Cleared so indices from an earlier filter are dropped. Every unresolved name
                    // is fetched once per recount, so the cost grows with the backend's total, not
                    // with the number of matches.
                    unresolvedNamesIndices_.Clear();
                    int count = BackendInterface.backendGetDnsUnresolvedNamesCount(backendHandle_);
                    for (int i = 0; i < count; i++)
                    {
                        BackendInterface.backendGetDnsUnresolvedNamesAt(backendHandle_, ref beUnresolvedName_, i);
                        // nameFilter_ is never empty here, because applyNameFilter turns "" into
                        // null. A null filter keeps every index.
                        if (nameFilter_ == null || beUnresolvedName_.name.IndexOf(nameFilter_, StringComparison.OrdinalIgnoreCase) >= 0)
                            unresolvedNamesIndices_.Add(i);
                    }
                    namesCount_ = unresolvedNamesIndices_.Count;
                    break;
            }

            // Example with 10 per page: 23 names give 2 full pages and a remainder of 3, so there
            // are 3 pages. 20 names give 2 pages, and 0 names give 0 pages.
            pageCount_ = namesCount_ / namesPerPage_;
            namesOnLastPage_ = namesCount_ % namesPerPage_;

            if (namesOnLastPage_ > 0)
                pageCount_++;
        }

        /// <summary>
        /// Returns 0 when there are no pages, so the fill and add loops do nothing.
        /// </summary>
        private int rowsOnCurPage()
        {
            if (pageCount_ == 0)
                return 0;

            // Only the last page can be short, and only if the remainder is nonzero. With 23
            // names, page index 2 gets 3 rows and pages 0 and 1 get 10.
            return (namesOnLastPage_ > 0 && curPageNo_ == pageCount_ - 1) ? namesOnLastPage_ : namesPerPage_;
        }

        private void updateModelObjects()
        {
            // A 256-character buffer. Its capacity is passed as the size the backend may write.
            StringBuilder sbName = new StringBuilder(256);

            // Row objects beyond rowsOnCurPage keep old values, but createViewRows never adds them
            // to the grid.
            for (int i = 0; i < rowsOnCurPage(); i++)
            {
                // Position within the filtered list when a filter is set. Example: page index 2,
                // row 3 gives 2*10+3 = 23.
                int nameIdx = curPageNo_ * namesPerPage_ + i;

                switch (listType_)
                {
                    case eListType.QueriedNames:
                        if (nameFilter_ == null)
                        {
                            // The name and its count come from two separate backend calls with the
                            // same index.
                            BackendInterface.backendGetDnsQueriedNamesAt(backendHandle_, sbName, sbName.Capacity, nameIdx);
                            modelObjects_[i].Count = BackendInterface.backendGetDnsQueriedNamesCountAt(backendHandle_, nameIdx);
                        }
                        else
                        {
                            BackendInterface.backendGetDnsQueriedNamesFilteredAt(backendHandle_, sbName, sbName.Capacity, nameFilter_, (uint)nameFilter_.Length, filterCase_, filterMatchPos_, nameIdx);
                            modelObjects_[i].Count = BackendInterface.backendGetDnsQueriedNamesFilteredCountAt(backendHandle_, nameFilter_, (uint)nameFilter_.Length, filterCase_, filterMatchPos_, nameIdx);
                        }
                        modelObjects_[i].Name = sbName.ToString();
                        break;
                    case eListType.ResolvedNames:
                        if (nameFilter_ == null)
                            BackendInterface.backendGetDnsResolvedNamesIpv4At(backendHandle_, ref beResolvedName_, nameIdx);
                        else
                            BackendInterface.backendGetDnsResolvedNamesFilteredAt(backendHandle_, ref beResolvedName_, nameFilter_, (uint)nameFilter_.Length, filterCase_, filterMatchPos_, nameIdx);
                        modelObjects_[i].Name = beResolvedName_.name;
                        modelObjects_[i].AddrStr = Utils.formatIpv4Addr(beResolvedName_.ipv4Addr);
                        modelObjects_[i].Count = beResolvedName_.count;
                        break;
                    case eListType.UnresolvedNames:
                        // Maps the filtered position to the backend index recorded by
                        // calcPageCount.
                        BackendInterface.backendGetDnsUnresolvedNamesAt(backendHandle_, ref beUnresolvedName_, unresolvedNamesIndices_[nameIdx]);
                        modelObjects_[i].Name = beUnresolvedName_.name;
                        modelObjects_[i].Count = beUnresolvedName_.count;
                        break;
                }
            }
        }

        private void createViewRows()
        {
            // The grid is emptied first, so a shorter page does not keep rows from the previous
            // one.
            dataGrid.Items.Clear();

            for (int i = 0; i < rowsOnCurPage(); i++)
            {
                dataGrid.Items.Add(modelObjects_[i]);
            }
        }

        /// <summary>
        /// pageNo is used as given. The click handlers clamp it before calling.
        /// </summary>
        private void showPage(int pageNo)
        {
            curPageNo_ = pageNo;

            updateModelObjects();
            createViewRows();

            lblNamesCount.Content = "" + namesCount_;
            // The page number is shown 1-based. With no pages the label reads "Page 0 / 0".
            lblCurrentPage.Content = (pageCount_ > 0) ? "Page " + (curPageNo_ + 1) + " / " + pageCount_ : "Page 0 / 0";

            // With 0 pages both flags are false, so every navigation button is disabled.
            bool isPrevAllowed = (pageCount_ > 0 && curPageNo_ > 0);
            bool isNextAllowed = (pageCount_ > 0 && curPageNo_ < (pageCount_ - 1));

            buttonFirstPage.IsEnabled = isPrevAllowed;
            buttonTenPagesBackward.IsEnabled = isPrevAllowed;
            buttonPrevPage.IsEnabled = isPrevAllowed;
            buttonNextPage.IsEnabled = isNextAllowed;
            buttonTenPagesForward.IsEnabled = isNextAllowed;
            buttonLastPage.IsEnabled = isNextAllowed;
        }

        private void buttonFirstPage_Click(object sender, RoutedEventArgs e)
        {
            showPage(0);
        }

        private void buttonTenPagesBackward_Click(object sender, RoutedEventArgs e)
        {
            showPage(Math.Max(0, curPageNo_ - 10));
        }

        private void buttonPrevPage_Click(object sender, RoutedEventArgs e)
        {
            showPage(Math.Max(0, curPageNo_ - 1));
        }

        private void buttonNextPage_Click(object sender, RoutedEventArgs e)
        {
            showPage(Math.Min(curPageNo_ + 1, pageCount_ - 1));
        }

        private void buttonTenPagesForward_Click(object sender, RoutedEventArgs e)
        {
            // Clamped to the last page. On page index 5 of 8 pages this goes to index 7.
            showPage(Math.Min(curPageNo_ + 10, pageCount_ - 1));
        }

        private void buttonLastPage_Click(object sender, RoutedEventArgs e)
        {
            // With no pages this shows page 0, which has no rows.
            showPage((pageCount_ > 0) ? pageCount_ - 1 : 0);
        }

        private void buttonNameFilter_Click(object sender, RoutedEventArgs e)
        {
            applyNameFilter(textboxNameFilter.Text);
        }

        private void buttonRemoveNameFilter_Click(object sender, RoutedEventArgs e)
        {
            // The box is cleared as well as the filter, so the box never shows a filter that is no
            // longer applied.
            textboxNameFilter.Text = "";
            applyNameFilter("");
        }

        private void buttonFilterFromScratchSpace_Click(object sender, RoutedEventArgs e)
        {
            // The main window handles this request. setNameFilter is the public way to apply a
            // given filter text to this page.
            mainWindow_.clickedDnsNamesTablePageFilterFromScratchspace();
        }
    }
}
