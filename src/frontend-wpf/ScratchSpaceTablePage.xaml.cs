/*
 * Shows the scratch-space entries held by the MainWindow as a paged two-column Name/Value grid,
 * ten rows per page, and lets the user pick, add, edit or remove entries. A filter decides whether
 * all entries, only scalar entries or only list entries are counted and shown. The mode decides
 * whether confirming reports an edit or a selected key back to MainWindow. Every reload runs
 * calcPageCount first, then updates the labels and paging buttons, then fills the reused
 * view-model array for the current page before re-adding those objects as grid rows. The selected
 * row's name and value are cached for the edit, remove and confirm handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for ScratchSpaceTablePage.xaml
    /// </summary>
    public partial class ScratchSpaceTablePage : PageFunction<uint>
    {
        /// <summary>
        /// EDIT forces a full-width confirm button and no cancel button. SELECTION_AND_EDIT leaves
        /// both buttons to their setters and reports the selected key on confirm.
        /// </summary>
        public enum eMode
        {
            EDIT,
            SELECTION_AND_EDIT
        }
        /// <summary>
        /// Chooses which entries calcPageCount counts and updateModelObjects reads: scalar ones,
        /// list ones, or every entry.
        /// </summary>
        public enum eSelectionModeAllowSelection
        {
            SCALAR_ENTRIES_ONLY,
            LIST_ENTRIES_ONLY,
            ALL_ENTRIES,
        }

        private eMode                    mode_ = eMode.EDIT;
        private eSelectionModeAllowSelection 
                                         selModeAllowSel_ = eSelectionModeAllowSelection.ALL_ENTRIES;
        private MainWindow               mainWindow_;
        private static readonly Action   EmptyDelegate = delegate { };
        /// <summary>
        /// Count of entries under the current filter; calcPageCount derives pageCount_ and
        /// entriesOnLastPage_ from it.
        /// </summary>
        private int                      entriesCount_;
        private int                      pageCount_;
        /// <summary>
        /// Rows on a partial last page; 0 means the last page is full or there are no entries.
        /// </summary>
        private int                      entriesOnLastPage_;
        private int                      entriesPerPage_ = 10;
        /// <summary>
        /// Zero-based page index; the label shows it plus one.
        /// </summary>
        private int                      curPageNo_ = 0;
        /// <summary>
        /// Fixed array of entriesPerPage_ row objects reused for every page; only the first
        /// rowCount of them are filled and shown.
        /// </summary>
        private EntryViewModel[]         modelObjects_;
        private string                   confirmButtonText_;
        private bool                     confirmButtonPresent_ = false;
        private bool                     cancelButtonPresent_ = false;
        private bool                     wasConfirmed_ = false;
        private bool                     wasCanceled_ = false;
        /// <summary>
        /// Name of the selected row, or null when nothing is selected; the confirm button is
        /// enabled only while it is set.
        /// </summary>
        private string                   selectedEntryKey_;
        /// <summary>
        /// Displayed value of the selected row ("&lt;LIST&gt;" for lists), used in the removal
        /// prompt.
        /// </summary>
        private string                   selectedEntryValue_;

        public ScratchSpaceTablePage(MainWindow mainWindow)
        {
            mainWindow_ = mainWindow;
            InitializeComponent();

            lblTitle.Content = "ScratchSpace";

            // Counts must be known before the labels, paging buttons and rows are built from them.
            calcPageCount();

            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();

            // The array must exist before updateModelObjects writes into it.
            createModelObjects();

            updateModelObjects();

            addColumns();

            createViewRows();

            buttonEditEntry.IsEnabled = false;
            buttonRemoveEntry.IsEnabled = false;

            // Visibility is applied once the page has loaded; with the default flags, both confirm
            // and cancel start hidden unless a setter changed them first.
            Loaded += (object sender, RoutedEventArgs e) =>
            {
                showhideConfirmCancelButtons();
            };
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
        /// Rebuilds the whole table, since this can be called after construction; curPageNo_ is not
        /// reset.
        /// </summary>
        public void setMode(eMode mode)
        {
            mode_ = mode;

            if (mode == eMode.EDIT)
            {
                confirmButtonPresent_ = true;
                cancelButtonPresent_ = false;
                // In EDIT mode the confirm button stretches over three grid columns; other modes
                // set it back to a single column.
                Grid.SetColumnSpan(buttonConfirm, 3);
            }
            else
            {
                Grid.SetColumnSpan(buttonConfirm, 1);
            }

            calcPageCount();

            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();

            createModelObjects();

            updateModelObjects();

            addColumns();

            createViewRows();

            showhideConfirmCancelButtons();
        }

        /// <summary>
        /// A new filter changes the entry count, so the page count, labels, paging buttons and rows
        /// are all recomputed.
        /// </summary>
        public void setSelectionModeAllowSelection(eSelectionModeAllowSelection selModeAllowSel)
        {
            selModeAllowSel_ = selModeAllowSel;

            calcPageCount();

            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();

            createModelObjects();

            updateModelObjects();

            addColumns();

            createViewRows();

            showhideConfirmCancelButtons();
        }

        public void setConfirmButtonPresent(bool confirmButtonPresent)
        {
            confirmButtonPresent_ = confirmButtonPresent;
            showhideConfirmCancelButtons();
        }

        public void setCancelButtonPresent(bool cancelButtonPresent)
        {
            cancelButtonPresent_ = cancelButtonPresent;
            showhideConfirmCancelButtons();
        }

        /// <summary>
        /// Without a confirm button there is nothing to confirm, so the page counts as confirmed;
        /// otherwise this is true only after buttonConfirm_Click has run.
        /// </summary>
        public bool wasConfirmed()
        {

            return confirmButtonPresent_ ? wasConfirmed_ : true;
        }

        public bool wasCanceled()
        {
            return wasCanceled_;
        }

        public string selectedEntryKey()
        {
            return selectedEntryKey_;
        }

        /// <summary>
        /// Custom confirm text replaces the button content only when it is non-empty. The button
        /// stays disabled until a row is selected. Hidden, unlike Collapsed, keeps the buttons'
        /// layout space.
        /// </summary>
        private void showhideConfirmCancelButtons()
        {
            if (confirmButtonPresent_)
            {
                if (confirmButtonText_ != null && confirmButtonText_.Length > 0)
                {
                    buttonConfirm.Content = confirmButtonText_;
                }
                buttonConfirm.IsEnabled = selectedEntryKey_ != null;
                buttonConfirm.Visibility = Visibility.Visible;
            }
            else
            {
                buttonConfirm.Visibility = Visibility.Hidden;
            }
            if (cancelButtonPresent_)
            {
                buttonCancel.Visibility = Visibility.Visible;
            }
            else
            {
                buttonCancel.Visibility = Visibility.Hidden;
            }
        }

        private void updateEntryCountLabel()
        {
            lblEntryCount.Content = "" + entriesCount_;
        }

        private void updateCurPageNoLabel()
        {
            // Shows the page one-based: curPageNo_ 1 of 3 pages gives "Page 2 / 3"; with no
            // entries it shows "Page 0 / 0".
            if (pageCount_ > 0)
                lblCurrentPage.Content = "Page " + (curPageNo_ + 1) + " / " + pageCount_;
            else
                lblCurrentPage.Content = "Page 0 / 0";
        }

        private void addColumns()
        {
            // Columns are cleared first so that repeated reloads don't stack duplicate Name and
            // Value columns.
            dataGrid.Columns.Clear();

            var col = new DataGridTextColumn();
            col.Header = "Name";
            col.Binding = new System.Windows.Data.Binding("Name");
            dataGrid.Columns.Add(col);

            col = new DataGridTextColumn();
            col.Header = "Value";
            col.Binding = new System.Windows.Data.Binding("Value");
            dataGrid.Columns.Add(col);
        }

        private void createModelObjects()
        {
            // New objects start with null Name and Value until updateModelObjects fills them.
            modelObjects_ = new EntryViewModel[entriesPerPage_];
            for (int i = 0; i < entriesPerPage_; ++i)
            {
                modelObjects_[i] = new EntryViewModel();
            }
        }

        private void createViewRows()
        {
            // EntryViewModel raises no change notifications, so the grid is emptied and the
            // already-updated objects are re-added to show the new values.
            dataGrid.Items.Clear();

            if (pageCount_ == 0)
                return;

            // With 23 entries there are 3 pages: page index 2 gets 3 rows and the others get 10.
            int rowCount;

            // on last page ?
            if (entriesOnLastPage_ > 0 && curPageNo_ == pageCount_ - 1)
                rowCount = entriesOnLastPage_;
            else
                rowCount = entriesPerPage_;

            for (int i = 0; i < rowCount; ++i)
            {
                dataGrid.Items.Add(modelObjects_[i]);
            }
        }

        private void calcPageCount()
        {
            // The count source follows the filter; any value other than ALL_ENTRIES and
            // SCALAR_ENTRIES_ONLY counts list entries.
            if (selModeAllowSel_ == eSelectionModeAllowSelection.ALL_ENTRIES)
            {
                entriesCount_ = mainWindow_.getScratchSpaceEntryCount();
            }
            else if (selModeAllowSel_ == eSelectionModeAllowSelection.SCALAR_ENTRIES_ONLY)
            {
                entriesCount_ = mainWindow_.getScratchSpaceEntryCountFilteredByType(MainWindow.eScratchSpaceEntryType.SCALAR);
            }
            else
            {
                entriesCount_ = mainWindow_.getScratchSpaceEntryCountFilteredByType(MainWindow.eScratchSpaceEntryType.LIST);
            }
            // Ceiling division: 23 entries give 23/10 = 2 full pages plus a partial third page of
            // 3 entries, while 20 entries give exactly 2 pages and entriesOnLastPage_ 0.
            pageCount_ = entriesCount_ / entriesPerPage_;
            entriesOnLastPage_ = entriesCount_ % entriesPerPage_;
            if (entriesOnLastPage_ > 0)
                ++pageCount_;
        }

        private void endisablePagingButtons()
        {
            buttonPrevPage.IsEnabled = false;
            buttonNextPage.IsEnabled = false;
            buttonFirstPage.IsEnabled = false;
            buttonLastPage.IsEnabled = false;
            if (pageCount_ > 0)
            {
                // Backward buttons need a page before the current one, and forward buttons need a
                // page after it; with a single page all six stay disabled.
                bool enablePrev = (curPageNo_ > 0);
                bool enableNext = (curPageNo_ < pageCount_ - 1);

                buttonFirstPage.IsEnabled = enablePrev;
                buttonTenPagesBackward.IsEnabled = enablePrev;
                buttonPrevPage.IsEnabled = enablePrev;
                buttonNextPage.IsEnabled = enableNext;
                buttonTenPagesForward.IsEnabled = enableNext;
                buttonLastPage.IsEnabled = enableNext;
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
            // With no entries nothing is fetched, and the model objects keep whatever they held
            // before.
            if (pageCount_ == 0)
                return;

            string myName;
            string myValue;
            List<string> myList;

            int rowCount;

            // on last page ?
            if (entriesOnLastPage_ > 0 && curPageNo_ == pageCount_ - 1)
                rowCount = entriesOnLastPage_;
            else
                rowCount = entriesPerPage_;

            if (selModeAllowSel_ == eSelectionModeAllowSelection.ALL_ENTRIES)
            {
                for (int i = 0; i < rowCount; ++i)
                {
                    // idx is the entry's position across all pages: page index 1, row 3 gives
                    // 1*10+3 = 13.
                    int idx = curPageNo_ * entriesPerPage_ + i;

                    MainWindow.eScratchSpaceEntryType entryType = mainWindow_.getScratchSpaceEntryTypeAt(idx);
                    if (entryType == MainWindow.eScratchSpaceEntryType.SCALAR)
                    {
                        mainWindow_.getScratchSpaceEntryScalarValueAt(out myName, out myValue, idx);
                        modelObjects_[i].Value = myValue;
                    }
                    else
                    {
                        // List contents are not displayed; the row shows the placeholder "<LIST>".
                        mainWindow_.getScratchSpaceEntryListValueAt(out myName, out myList, idx);
                        modelObjects_[i].Value = "<LIST>";
                    }
                    modelObjects_[i].Name = myName;
                }
            }
            else if (selModeAllowSel_ == eSelectionModeAllowSelection.SCALAR_ENTRIES_ONLY)
            {
                for (int i = 0; i < rowCount; ++i)
                {
                    // In the filtered modes idx counts only entries of the chosen type, matching
                    // the filtered count from calcPageCount.
                    int idx = curPageNo_ * entriesPerPage_ + i;

                    mainWindow_.getScratchSpaceEntryFilteredByTypeScalarAt(out myName, out myValue, idx);
                    modelObjects_[i].Name = myName;
                    modelObjects_[i].Value = myValue;
                }
            }
            else
            {
                for (int i = 0; i < rowCount; ++i)
                {
                    int idx = curPageNo_ * entriesPerPage_ + i;

                    mainWindow_.getScratchSpaceEntryFilteredByTypeListAt(out myName, idx);
                    modelObjects_[i].Name = myName;
                    modelObjects_[i].Value = "<LIST>";
                }
            }
        }

        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // unselected?
            if (dataGrid.SelectedIndex < 0)
            {
                // A SelectedIndex below zero means no row is selected, so the cached key and value
                // are cleared and the actions that need a selection are disabled.
                selectedEntryKey_ = null;
                selectedEntryValue_ = null;
                buttonEditEntry.IsEnabled = false;
                buttonRemoveEntry.IsEnabled = false;
                if (confirmButtonPresent_)
                    buttonConfirm.IsEnabled = false;
            }
            else
            {
                // Name and Value are the displayed strings of the reused row object, so the cached
                // value of a list entry is "<LIST>".
                selectedEntryKey_ = ((EntryViewModel)dataGrid.SelectedItem).Name;
                selectedEntryValue_ = ((EntryViewModel)dataGrid.SelectedItem).Value;
                buttonEditEntry.IsEnabled = true;
                buttonRemoveEntry.IsEnabled = true;
                if (confirmButtonPresent_)
                    buttonConfirm.IsEnabled = true;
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
            // Jumps back ten pages but stops at the first: index 4 goes to 0, and index 14 goes to
            // 4.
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
            // Jumps ahead ten pages but stops at the last: with 20 pages, index 2 goes to 12 and
            // index 15 goes to 19.
            curPageNo_ = Math.Min(curPageNo_ + 10, pageCount_ - 1);

            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonLastPage_Click(object sender, RoutedEventArgs e)
        {
            // With no entries the index stays 0 instead of becoming -1.
            curPageNo_ = pageCount_ > 0 ? pageCount_ - 1 : 0;

            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonAddScalarEntry_Click(object sender, RoutedEventArgs e)
        {
            mainWindow_.clickedScratchSpaceAddScalarEntry();
        }

        private void buttonAddListEntry_Click(object sender, RoutedEventArgs e)
        {
            mainWindow_.clickedScratchSpaceAddListEntry();
        }

        private void buttonEditEntry_Click(object sender, RoutedEventArgs e)
        {
            mainWindow_.clickedScratchSpaceEditEntry(selectedEntryKey_);
        }

        private void buttonRemoveEntry_Click(object sender, RoutedEventArgs e)
        {
            var msgBoxResult = MessageBox.Show(
                "Are you sure to remove the following entry from the ScratchSpace ?\n\nKey  : " + selectedEntryKey_ + "\nValue: " + selectedEntryValue_,
                "Confirm entry removal",
                MessageBoxButton.OKCancel
            );
            if (msgBoxResult != MessageBoxResult.OK)
                return;

            mainWindow_.removeScratchSpaceEntry(selectedEntryKey_);

            // Removal shrinks the counts, so the current page may no longer exist.
            calcPageCount();
            // Example: 21 entries with page index 2 showing one row; removing that row leaves 20
            // entries and 2 pages, so the index drops to 1.
            if (curPageNo_ >= pageCount_)
                curPageNo_ = Math.Max(0, pageCount_ - 1);

            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }
        
        private void buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before MainWindow is notified, so wasConfirmed() already reports
            // true while that handler runs.
            wasConfirmed_ = true;
            // EDIT mode only signals completion; the selection mode passes the chosen key.
            if (mode_ == eMode.EDIT)
                mainWindow_.scratchSpaceTablePageEditConfirmed();
            else
                mainWindow_.scratchSpaceSelectEntryConfirmed(selectedEntryKey_);
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            wasCanceled_ = true;
            if (mode_ == eMode.EDIT)
                mainWindow_.scratchSpaceTablePageEditCanceled();
            else
                mainWindow_.scratchSpaceSelectEntryCanceled();
        }

        /// <summary>
        /// Plain row object read by the Name and Value column bindings; it raises no
        /// property-change notifications.
        /// </summary>
        private class EntryViewModel
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }
    }
}
