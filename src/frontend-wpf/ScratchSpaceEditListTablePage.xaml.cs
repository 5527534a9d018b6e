/*
 * Lets the user add, edit and remove strings in a list shown ten at a time in a data grid, working
 * on a private copy until the user confirms. A fixed pool of ten row objects is reused for every
 * page: calcPageCount derives the page layout from the list, updateModelObjects copies the current
 * page's strings into the pool, and createViewRows puts the needed number of pool objects into the
 * grid. Each handler that changes the list or the page repeats these steps and then refreshes the
 * labels and paging buttons. Confirm and Cancel report back through the MainWindow, and confirm
 * also hands over the edited list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Collections.Generic;
using System.Linq;

namespace frontend_wpf
{
    /// <summary>
    /// PageFunction that lets the user add/edit string entries for a String[] in a ScratchSpace.
    /// </summary>
    public partial class ScratchSpaceEditListTablePage : PageFunction<uint>
    {

        private MainWindow                mainWindow_;
        private List<String>              backingList_;
        private int                       entriesPerPage_ = 10;
        /// <summary>
        /// Zero-based index of the page on display; the label shows it plus one.
        /// </summary>
        private int                       curPageNo_      =  0;
        private int                       entriesCount_;
        private int                       pageCount_;
        /// <summary>
        /// Entries on the last page when it is partly filled; zero means every page is full.
        /// </summary>
        private int                       entriesOnLastPage_;
        /// <summary>
        /// Pool of entriesPerPage_ row objects reused for every page, so a grid row's position in
        /// this array is its offset within the page.
        /// </summary>
        private EntryViewModel[]          modelObjects_;
        /// <summary>
        /// Absolute index into backingList_ of the selected row, or -1 when no row is selected.
        /// </summary>
        private int                       selectedEntryIndex_ = -1;
        private String                    selectedEntryValue_;
        private Boolean                   wasConfirmed_ = false;

        private static readonly Action    EmptyDelegate = delegate () { };


        public ScratchSpaceEditListTablePage(MainWindow mainWindow)
        {
            mainWindow_      = mainWindow;
            backingList_     = new List<string>();
            commonInit();
        }


        /// <summary>
        /// Copies the given strings one by one, so edits touch only this page's own list until it
        /// is handed back on confirm.
        /// </summary>
        public ScratchSpaceEditListTablePage(List<String> backingList, MainWindow mainWindow)
        {
            mainWindow_      = mainWindow;
            backingList_     = new List<string>();
            foreach (String value in backingList)
            {
                backingList_.Add(value);
            }
            commonInit();
        }


        private void commonInit()
        {
            // Must run first, because the named controls used below are only created by it.
            InitializeComponent();

            lblTitle.Content = "Add/Edit ScratchSpace entry";

            calcPageCount();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
            // The pool must exist before updateModelObjects writes into it.
            createModelObjects();
            updateModelObjects();
            addColumns();
            createViewRows();

            // Nothing is typed or selected yet, so these start disabled and are turned on by the
            // text and selection handlers.
            buttonAddEntry.IsEnabled              = false;
            buttonCommitValueChange.IsEnabled     = false;
            buttonRollbackValueChange.IsEnabled   = false;
            buttonRemoveEntry.IsEnabled           = false;
        }


        public void setWindowTitle(String title)
        {
            this.Title = title;
        }


        public void setHeadlineText(String text)
        {
            lblTitle.Content = text;
        }


        public Boolean wasConfirmed()
        {
            return wasConfirmed_;
        }


        /// <summary>
        /// Returns the working list itself rather than a copy.
        /// </summary>
        public List<String> resultList()
        {
            return backingList_;
        }


        private void updateEntryCountLabel()
        {
            lblEntryCount.Content = "" + entriesCount_;
        }


        /// <summary>
        /// For example, curPageNo_ 0 with three pages shows "Page 1 / 3"; an empty list shows "Page
        /// 0 / 0".
        /// </summary>
        private void updateCurPageNoLabel()
        {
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
            DataGridTextColumn valueColumn = new DataGridTextColumn();
            valueColumn.Header  = "Value";
            valueColumn.Binding = new System.Windows.Data.Binding("Value");
            dataGrid.Columns.Add(valueColumn);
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
        /// Clears the grid and re-adds only as many pool objects as the current page holds, so pool
        /// slots left with older values beyond that count are never displayed. The count is worked
        /// out the same way as in updateModelObjects, and the two must stay in step.
        /// </summary>
        private void createViewRows()
        {
            dataGrid.Items.Clear();
            if (pageCount_ == 0) return;

            int modelObjAmount;
            if (entriesOnLastPage_ > 0)
            {
                // Only the last page can hold fewer rows; for example, with 23 entries the last of
                // three pages shows 3 rows.
                modelObjAmount = (curPageNo_ == pageCount_ - 1) ? entriesOnLastPage_ : entriesPerPage_;
            }
            else
            {
                modelObjAmount = entriesPerPage_;
            }

            for (int i = 0; i < modelObjAmount; i++)
            {
                dataGrid.Items.Add(modelObjects_[i]);
            }
        }


        /// <summary>
        /// For example, 23 entries give 23 / 10 = 2 full pages with 3 left over, so pageCount_
        /// becomes 3. With 20 entries the remainder is 0, so there are 2 pages and the last one is
        /// full.
        /// </summary>
        private void calcPageCount()
        {
            entriesCount_      = backingList_.Count;
            pageCount_         = entriesCount_ / entriesPerPage_;
            entriesOnLastPage_ = entriesCount_ % entriesPerPage_;
            if (entriesOnLastPage_ > 0) pageCount_++;
        }


        private void endisablePagingButtons()
        {
            buttonPrevPage.IsEnabled            = false;
            buttonNextPage.IsEnabled            = false;
            buttonFirstPage.IsEnabled           = false;
            buttonLastPage.IsEnabled            = false;
            // Buttons that go backward follow whether this is the first page, and buttons that go
            // forward follow whether it is the last; with a single page all of them stay disabled.
            if (pageCount_ > 0)
            {
                Boolean notOnFirstPage  = (curPageNo_ > 0);
                Boolean notOnLastPage   = (curPageNo_ < pageCount_ - 1);
                buttonFirstPage.IsEnabled           = notOnFirstPage;
                buttonTenPagesBackward.IsEnabled    = notOnFirstPage;
                buttonPrevPage.IsEnabled            = notOnFirstPage;
                buttonNextPage.IsEnabled            = notOnLastPage;
                buttonTenPagesForward.IsEnabled     = notOnLastPage;
                buttonLastPage.IsEnabled            = notOnLastPage;
            }
            else
            {
                buttonFirstPage.IsEnabled           = false;
                buttonTenPagesBackward.IsEnabled    = false;
                buttonPrevPage.IsEnabled            = false;
                buttonNextPage.IsEnabled            = false;
                buttonTenPagesForward.IsEnabled     = false;
                buttonLastPage.IsEnabled            = false;
            }
        }


        private void updateModelObjects()
        {
            // An empty list has no page to fill, and the grid is cleared in createViewRows
            // instead.
            if (entriesCount_ == 0) return;

            int loopCount;
            if (entriesOnLastPage_ > 0)
            {
                loopCount = (curPageNo_ == pageCount_ - 1) ? entriesOnLastPage_ : entriesPerPage_;
            }
            else
            {
                loopCount = entriesPerPage_;
            }

            for (int i = 0; i < loopCount; i++)
            {
                // Maps a pool slot to the list; for example, page 2, slot 3 reads entry 23.
                int entryIndex = (curPageNo_ * entriesPerPage_) + i;
                modelObjects_[i].Value = backingList_.ElementAt(entryIndex);
            }
        }


        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (dataGrid.SelectedIndex < 0)  // no cell selected
            {
                selectedEntryValue_ = null;
                selectedEntryIndex_ = -1;
                textboxEntryValueForAdd.Text    = "";
                textboxEntryValueForChange.Text = "";
                buttonCommitValueChange.IsEnabled   = false;
                buttonRollbackValueChange.IsEnabled = false;
                buttonRemoveEntry.IsEnabled         = false;
            }
            else
            {
                selectedEntryValue_ = ((EntryViewModel)dataGrid.SelectedItem).Value;
                // Turns the row's slot in the pool into an absolute list index, reversing the
                // mapping used in updateModelObjects.
                selectedEntryIndex_ = (curPageNo_ * entriesPerPage_) + Array.IndexOf(modelObjects_, dataGrid.SelectedItem);
                textboxEntryValueForChange.Text     = selectedEntryValue_;
                // The change box now matches the stored value, so there is nothing to commit or
                // roll back yet.
                buttonCommitValueChange.IsEnabled   = false;
                buttonRollbackValueChange.IsEnabled = false;
                buttonRemoveEntry.IsEnabled         = true;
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
            // Clamps at the first page; for example, page 4 moves to 0 rather than -6.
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
            --curPageNo_;
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }

        private void buttonNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (curPageNo_ >= pageCount_) return;
            ++curPageNo_;
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }


        private void buttonTenPagesForward_Click(object sender, RoutedEventArgs e)
        {
            // Clamps at the last page; for example, with three pages, page 0 moves to 2 rather
            // than 10.
            curPageNo_ = Math.Min(curPageNo_ + 10, pageCount_ - 1);
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }


        private void buttonLastPage_Click(object sender, RoutedEventArgs e)
        {
            // Guards the empty list so the page index does not become -1.
            curPageNo_ = (pageCount_ > 0) ? (pageCount_ - 1) : 0;
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }


        private void textboxEntryValueForAdd_TextChanged(object sender, TextChangedEventArgs e)
        {
            String newText = (sender as TextBox).Text;
            buttonAddEntry.IsEnabled = (newText.Length > 0);  // there's no point in adding an empty string to a String[] in a ScratchSpace.
        }


        /// <summary>
        /// The list grows at its end, so the new entry shows only if the last page is on display.
        /// The current page is kept, but the page count and labels are recalculated.
        /// </summary>
        private void buttonAddEntry_Click(object sender, RoutedEventArgs e)
        {
            string newEntry = textboxEntryValueForAdd.Text;
            // Kept even though the button is disabled while the box is empty.
            if (newEntry.Length == 0)
            {
                MessageBox.Show("Input Error: Value missing.");
                return;
            }

            backingList_.Add(newEntry);
            calcPageCount();
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
            buttonAddEntry.IsEnabled = false;
        }


        private void textboxEntryValueForChange_TextChanged(object sender, TextChangedEventArgs e)
        {
            string newText = (sender as TextBox).Text;
            // Commit and rollback are offered only when the text is non-empty and differs from the
            // selected row's stored value.
            Boolean nonNullNonEmptyEntryValue = (newText.Length > 0 && newText != selectedEntryValue_);

            buttonCommitValueChange.IsEnabled   = nonNullNonEmptyEntryValue;
            buttonRollbackValueChange.IsEnabled = nonNullNonEmptyEntryValue;
        }


        private void buttonCommitValueChange_Click(object sender, RoutedEventArgs e)
        {
            string newEntry = textboxEntryValueForChange.Text;
            // Updated before the refresh so that the committed text counts as unchanged, and a
            // later rollback restores it instead of the older value.
            selectedEntryValue_ = newEntry;

            // Replaces the entry in place, so the entry count stays the same and only the row
            // values need refreshing.
            backingList_[selectedEntryIndex_] = newEntry;
            calcPageCount();
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
            buttonCommitValueChange.IsEnabled   = false;
            buttonRollbackValueChange.IsEnabled = false;
        }


        private void buttonRollbackValueChange_Click(object sender, RoutedEventArgs e)
        {
            // Setting the text raises the TextChanged handler, which also sees the text equal to
            // the stored value.
            textboxEntryValueForChange.Text     = selectedEntryValue_;
            buttonCommitValueChange.IsEnabled   = false;
            buttonRollbackValueChange.IsEnabled = false;
        }


        /// <summary>
        /// Asks for confirmation before removing the entry; Cancel or closing the box leaves the
        /// list as it was.
        /// </summary>
        private void buttonRemoveEntry_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult confirmResult = MessageBox.Show(
                "Are you sure to remove the following entry from the ScratchSpace ?" + "\n\n" +
                "Value: " + selectedEntryValue_,
                "Confirm entry removal", System.Windows.MessageBoxButton.OKCancel
            );
            if (confirmResult != MessageBoxResult.OK) return;

            backingList_.RemoveAt(selectedEntryIndex_);
            selectedEntryValue_ = null;
            selectedEntryIndex_ = -1;
            calcPageCount();
            // Moves back when the last page has emptied; for example, 11 entries with page 2
            // showing the last one leave 10 entries and one page, so curPageNo_ becomes 0. The
            // curPageNo_ > 0 test keeps the index at 0 when the list becomes empty.
            if (curPageNo_ > 0 && curPageNo_ >= pageCount_)
            {
                curPageNo_ = pageCount_ - 1;
            }
            updateModelObjects();
            createViewRows();
            updateEntryCountLabel();
            updateCurPageNoLabel();
            endisablePagingButtons();
        }


        private void buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Set before handing the list to the main window, so wasConfirmed() already returns
            // true if it is read during that call.
            wasConfirmed_ = true;
            mainWindow_.scratchSpaceEditListEntryConfirmed(backingList_);
        }


        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves wasConfirmed_ false and does not pass the edited list back.
            mainWindow_.scratchSpaceEditListEntryCanceled();
        }


        /// <summary>
        /// One grid row; the "Value" column added in addColumns binds to its Value property.
        /// </summary>
        class EntryViewModel
        {
            public string Value { get; set; }
        }


    }
}
