/*
 * Shows a frame-size histogram from the backend, for either Ethernet or Linux cooked captures, as
 * a DataGrid paged ten rows at a time. The constructor caches every histogram entry in
 * allModelObjects_, derives the page count, updates the labels and buttons, copies the current
 * page into the fixed window modelObjects_, and adds those rows to the grid. Each paging handler
 * changes curPageNo_ and then reruns the same steps; updateModelObjects must run before
 * createViewRows because the rows are taken from the window. Both export buttons copy the full
 * cache, not just the visible page, to the clipboard as tab-separated text or as JSON.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for FrameSizeHistoPage.xaml
    /// </summary>
    public partial class FrameSizeHistoPage : PageFunction<uint>
    {
        /// <summary>
        /// Set when the backend reports no sizes; allModelObjects_ and modelObjects_ are then never
        /// allocated, and the steps that would use them check this flag and skip.
        /// </summary>
        private bool empty_ = false;

        public enum eLayer2Type
        {
            ETHERNET = 0,
            LINUXCOOKED = 1
        }

        private MainWindow mainWindow_;
        private IntPtr backendHandle_;
        private eLayer2Type layer2Type_;

        /// <summary>
        /// The grid columns bind to FrameSize and Count by property name, so renaming either
        /// property breaks its column.
        /// </summary>
        private class EntryViewModel
        {
            public uint FrameSize { get; set; }
            public uint Count { get; set; }
        }

        private int entriesPerPage_ = 10;
        private int curPageNo_ = 0;
        private int entriesCount_;
        private int pageCount_;
        /// <summary>
        /// The remainder of entriesCount_ divided by entriesPerPage_; 0 means the last page is
        /// full.
        /// </summary>
        private int entriesOnLastPage_;

        private EntryViewModel[] allModelObjects_;
        /// <summary>
        /// A fixed window of entriesPerPage_ slots, reused for every page. On a short last page the
        /// trailing slots keep earlier references, but createViewRows adds only the slots that
        /// belong to the page.
        /// </summary>
        private EntryViewModel[] modelObjects_;

        public FrameSizeHistoPage(MainWindow mainWindow, IntPtr backendHandle, eLayer2Type layer2Type)
        {
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;
            layer2Type_ = layer2Type;

            // Must run first, because the steps below refer to named controls from the XAML.
            InitializeComponent();

            queryBackendAndCache();
            calcPageCount();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
            // The window must exist before updateModelObjects writes into it.
            createModelObjects();
            updateModelObjects();
            addColumns();
            createViewRows();

            if (empty_)
            {
                buttonExportCsvToClipboard.IsEnabled = false;
                buttonExportJsonToClipboard.IsEnabled = false;
            }
        }

        public void setWindowTitle(string title)
        {
            this.Title = title;
        }

        public void setHeadlineText(string text)
        {
            lblTitle.Content = text;
        }

        /// <summary>
        /// Makes two passes over the backend. The first counts the sizes by asking for the size
        /// after the previous one, starting from 0. The second allocates the array, walks the same
        /// sequence again and fetches each size's count. The second pass runs exactly the counted
        /// number of times, so both passes must see the same backend data. For example, sizes 60,
        /// 64 and 1500 give a count of 3 and the entries (60, n), (64, n) and (1500, n).
        /// </summary>
        private void queryBackendAndCache()
        {
            uint frameSize = 0;
            uint frameSizeHistoCount = 0;

            if (layer2Type_ == eLayer2Type.ETHERNET)
            {
                frameSize = BackendInterface.backendGetL2EthernetFrameSizeHistoNextSize(backendHandle_, frameSize);

                // A returned size of 0, or any value of 65536 or more, ends the sequence.
                while (frameSize > 0 && frameSize < 65536)
                {
                    frameSizeHistoCount++;

                    frameSize = BackendInterface.backendGetL2EthernetFrameSizeHistoNextSize(backendHandle_, frameSize);
                }

                if (frameSizeHistoCount == 0)
                {
                    empty_ = true;
                    entriesCount_ = 0;
                    return;
                }

                allModelObjects_ = new EntryViewModel[frameSizeHistoCount];

                // Restarts the walk from the beginning for the second pass.
                frameSize = 0;

                frameSize = BackendInterface.backendGetL2EthernetFrameSizeHistoNextSize(backendHandle_, frameSize);

                for (int i = 0; i < frameSizeHistoCount; i++)
                {
                    allModelObjects_[i] = new EntryViewModel();

                    allModelObjects_[i].FrameSize = frameSize;
                    allModelObjects_[i].Count = BackendInterface.backendGetL2EthernetFrameSizeHistoEntry(backendHandle_, frameSize);

                    frameSize = BackendInterface.backendGetL2EthernetFrameSizeHistoNextSize(backendHandle_, frameSize);
                }
            }
            else
            {
                // Any layer-2 type other than ETHERNET uses the Linux cooked backend calls, with
                // the same two-pass walk.
                frameSize = BackendInterface.backendGetL2LinuxCookedFrameSizeHistoNextSize(backendHandle_, frameSize);

                while (frameSize > 0 && frameSize < 65536)
                {
                    frameSizeHistoCount++;

                    frameSize = BackendInterface.backendGetL2LinuxCookedFrameSizeHistoNextSize(backendHandle_, frameSize);
                }

                if (frameSizeHistoCount == 0)
                {
                    empty_ = true;
                    entriesCount_ = 0;
                    return;
                }

                allModelObjects_ = new EntryViewModel[frameSizeHistoCount];

                frameSize = 0;

                frameSize = BackendInterface.backendGetL2LinuxCookedFrameSizeHistoNextSize(backendHandle_, frameSize);

                for (int i = 0; i < frameSizeHistoCount; i++)
                {
                    allModelObjects_[i] = new EntryViewModel();

                    allModelObjects_[i].FrameSize = frameSize;
                    allModelObjects_[i].Count = BackendInterface.backendGetL2LinuxCookedFrameSizeHistoEntry(backendHandle_, frameSize);

                    frameSize = BackendInterface.backendGetL2LinuxCookedFrameSizeHistoNextSize(backendHandle_, frameSize);
                }
            }

            // Reached only when at least one entry was found; the empty paths return earlier.
            entriesCount_ = (int)frameSizeHistoCount;
        }

        private void updateEntryCountLabel()
        {
            lblEntryCount.Content = "" + entriesCount_;
        }

        private void updateCurPageNoLabel()
        {
            // Shows the zero-based page number as one-based.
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
            var col1 = new DataGridTextColumn();
            col1.Header = "Frame Size";
            col1.Binding = new Binding("FrameSize");
            dataGrid.Columns.Add(col1);

            var col2 = new DataGridTextColumn();
            col2.Header = "Count";
            col2.Binding = new Binding("Count");
            dataGrid.Columns.Add(col2);
        }

        private void createModelObjects()
        {
            if (!empty_)
            {
                modelObjects_ = new EntryViewModel[entriesPerPage_];

                for (int i = 0; i < entriesPerPage_; i++)
                {
                    modelObjects_[i] = new EntryViewModel();
                }
            }
        }

        private void createViewRows()
        {
            dataGrid.Items.Clear();

            if (empty_)
                return;

            if (pageCount_ == 0)
                return;

            int entriesToShow;

            // Only the last page can be shorter, and only when there is a remainder.
            if (entriesOnLastPage_ > 0)
            {
                if (curPageNo_ == pageCount_ - 1)
                    entriesToShow = entriesOnLastPage_;
                else
                    entriesToShow = entriesPerPage_;
            }
            else
                entriesToShow = entriesPerPage_;

            for (int i = 0; i < entriesToShow; i++)
            {
                dataGrid.Items.Add(modelObjects_[i]);
            }
        }

        /// <summary>
        /// For example, 23 entries give 2 full pages and a remainder of 3, so there are 3 pages
        /// with 3 rows on the last; 20 entries give exactly 2 pages and a remainder of 0.
        /// </summary>
        private void calcPageCount()
        {
            if (!empty_)
            {
                pageCount_ = entriesCount_ / entriesPerPage_;
                entriesOnLastPage_ = entriesCount_ % entriesPerPage_;
                if (entriesOnLastPage_ > 0)
                    pageCount_++;
            }
            else
            {
                pageCount_ = 0;
                entriesOnLastPage_ = 0;
            }
        }

        /// <summary>
        /// The ten-page buttons follow the same rule as their single-step neighbours. On page 0 of
        /// 3, the backward buttons are disabled and the forward buttons are enabled.
        /// </summary>
        private void endisablePagingButtons()
        {
            buttonPrevPage.IsEnabled = false;
            buttonNextPage.IsEnabled = false;
            buttonFirstPage.IsEnabled = false;
            buttonLastPage.IsEnabled = false;

            if (pageCount_ > 0)
            {
                var beforeFirst = curPageNo_ > 0;
                var beforeLast = curPageNo_ < (pageCount_ - 1);

                buttonFirstPage.IsEnabled = beforeFirst;
                buttonTenPagesBackward.IsEnabled = beforeFirst;
                buttonPrevPage.IsEnabled = beforeFirst;
                buttonNextPage.IsEnabled = beforeLast;
                buttonTenPagesForward.IsEnabled = beforeLast;
                buttonLastPage.IsEnabled = beforeLast;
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
            if (!empty_)
            {
                int entriesToShow;

                if (entriesOnLastPage_ > 0)
                {
                    if (curPageNo_ == pageCount_ - 1)
                        entriesToShow = entriesOnLastPage_;
                    else
                        entriesToShow = entriesPerPage_;
                }
                else
                    entriesToShow = entriesPerPage_;

                for (int i = 0; i < entriesToShow; i++)
                {
                    // Maps a window slot to its index in the full cache; for example, slot 3 on
                    // page 2 reads entry 23.
                    int allArrIndex = curPageNo_ * entriesPerPage_ + i;
                    modelObjects_[i] = allModelObjects_[allArrIndex];
                }
            }
        }

        static readonly Action EmptyDelegate = delegate () { };

        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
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
            // Clamped at the first page.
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
            if (!(curPageNo_ < pageCount_))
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
            // Clamped at the last page; for example, from page 5 of 8 pages this moves to page 7.
            curPageNo_ = Math.Min(curPageNo_ + 10, pageCount_ - 1);
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonLastPage_Click(object sender, RoutedEventArgs e)
        {
            // With no pages, the page number stays at 0.
            curPageNo_ = (pageCount_ > 0) ? pageCount_ - 1 : 0;
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonExportToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves both export buttons; the sender decides the format.
            bool useCsv = (sender == buttonExportCsvToClipboard);
            var buf = new StringBuilder();

            if (!useCsv)
            {
                // The JSON format writes frameSize as a quoted string and count as a bare number.
                buf.Append("{\n\t\"frameSizeHistogram\" : [\n");
            }

            // Iterates over every cached entry, so pages other than the current one are included.
            for (int i = 0; i < entriesCount_; i++)
            {
                if (useCsv)
                {
                    buf.Append(allModelObjects_[i].FrameSize);
                    buf.Append("\t");
                    buf.Append(allModelObjects_[i].Count);
                    buf.Append("\n");
                }
                else
                {
                    buf.Append("\t\t{\n\t\t\t\"frameSize\": \"");
                    buf.Append(allModelObjects_[i].FrameSize);
                    buf.Append("\",\n\t\t\t\"count\": ");
                    buf.Append(allModelObjects_[i].Count);
                    buf.Append("\n");
                    // Every object except the last gets a trailing comma, which keeps the array
                    // valid JSON.
                    if (i < (entriesCount_ - 1))
                    {
                        buf.Append("\t\t},\n");
                    }
                    else
                    {
                        buf.Append("\t\t}\n");
                    }
                }
            }

            if (!useCsv)
            {
                buf.Append("\t]\n}\n");
            }

            Clipboard.SetText(buf.ToString());
        }
    }
}
