/*
 * Abstract WPF page that shows a heading, a data grid and up to five sub-navigation buttons, and
 * leaves all content to subclasses through overridable hooks. The constructor stores the window
 * and backend handle, then loads the markup. OnInitialized reads the title, heading and grid rows
 * from the abstract getters, then labels, enables or collapses the buttons and hides the filter
 * and selection controls according to the hook answers. Selection and row double-click events
 * reach itemToString and rowDblClick only when the matching hook opts in, and each button click
 * passes its fixed index to subNaviButtonClicked.
 */
using frontend_wpf.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for BaseTablePage.xaml
    /// </summary>
    public abstract partial class BaseTablePage : PageFunction<uint>
    {
        /// <summary>
        /// Stored only for subclasses; nothing in this class reads either field after the
        /// constructor.
        /// </summary>
        protected MainWindow mainWindow_;
        protected IntPtr backendHandle_ = IntPtr.Zero;

        protected BaseTablePage(MainWindow mainWindow, IntPtr backendHandle)
        {
            // Both fields are assigned before InitializeComponent, which raises initialization and
            // so reaches OnInitialized and its hooks while this constructor is still running.
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;
            // Because this runs inside the base constructor, the hooks called from OnInitialized
            // execute before any subclass constructor body, so they cannot rely on fields the
            // subclass sets there.
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            Title = getWindowTitle();

            lblTitle.Content = getTitleText();
            // The grid is bound once to the returned collection; later changes show only if that
            // collection raises change notifications itself.
            dataGrid.ItemsSource = getData();

            if (enableSubNaviButtons())
            {
                // Each case fills buttons 0 to count-1 from the title and enabled hooks and
                // collapses the rest; for example, a count of 3 labels buttons 0, 1 and 2 and
                // collapses 3 and 4. A count of 0 or above 5 matches no case, so all five buttons
                // keep their existing state.
                switch (subNaviButtonCount())
                {
                    case 5:
                        btSubNavi4.Content = subNaviButtonTitle(4);
                        btSubNavi4.IsEnabled = subNaviButtonEnabled(4);
                        btSubNavi3.Content = subNaviButtonTitle(3);
                        btSubNavi3.IsEnabled = subNaviButtonEnabled(3);
                        btSubNavi2.Content = subNaviButtonTitle(2);
                        btSubNavi2.IsEnabled = subNaviButtonEnabled(2);
                        btSubNavi1.Content = subNaviButtonTitle(1);
                        btSubNavi1.IsEnabled = subNaviButtonEnabled(1);
                        btSubNavi0.Content = subNaviButtonTitle(0);
                        btSubNavi0.IsEnabled = subNaviButtonEnabled(0);
                        break;
                    case 4:
                        btSubNavi4.IsEnabled = false;
                        btSubNavi4.Visibility = Visibility.Collapsed;
                        btSubNavi3.Content = subNaviButtonTitle(3);
                        btSubNavi3.IsEnabled = subNaviButtonEnabled(3);
                        btSubNavi2.Content = subNaviButtonTitle(2);
                        btSubNavi2.IsEnabled = subNaviButtonEnabled(2);
                        btSubNavi1.Content = subNaviButtonTitle(1);
                        btSubNavi1.IsEnabled = subNaviButtonEnabled(1);
                        btSubNavi0.Content = subNaviButtonTitle(0);
                        btSubNavi0.IsEnabled = subNaviButtonEnabled(0);
                        break;
                    case 3:
                        btSubNavi4.IsEnabled = false;
                        btSubNavi4.Visibility = Visibility.Collapsed;
                        btSubNavi3.IsEnabled = false;
                        btSubNavi3.Visibility = Visibility.Collapsed;
                        btSubNavi2.Content = subNaviButtonTitle(2);
                        btSubNavi2.IsEnabled = subNaviButtonEnabled(2);
                        btSubNavi1.Content = subNaviButtonTitle(1);
                        btSubNavi1.IsEnabled = subNaviButtonEnabled(1);
                        btSubNavi0.Content = subNaviButtonTitle(0);
                        btSubNavi0.IsEnabled = subNaviButtonEnabled(0);
                        break;
                    case 2:
                        btSubNavi4.IsEnabled = false;
                        btSubNavi4.Visibility = Visibility.Collapsed;
                        btSubNavi3.IsEnabled = false;
                        btSubNavi3.Visibility = Visibility.Collapsed;
                        btSubNavi2.IsEnabled = false;
                        btSubNavi2.Visibility = Visibility.Collapsed;
                        btSubNavi1.Content = subNaviButtonTitle(1);
                        btSubNavi1.IsEnabled = subNaviButtonEnabled(1);
                        btSubNavi0.Content = subNaviButtonTitle(0);
                        btSubNavi0.IsEnabled = subNaviButtonEnabled(0);
                        break;
                    case 1:
                        btSubNavi4.IsEnabled = false;
                        btSubNavi4.Visibility = Visibility.Collapsed;
                        btSubNavi3.IsEnabled = false;
                        btSubNavi3.Visibility = Visibility.Collapsed;
                        btSubNavi2.IsEnabled = false;
                        btSubNavi2.Visibility = Visibility.Collapsed;
                        btSubNavi1.IsEnabled = false;
                        btSubNavi1.Visibility = Visibility.Collapsed;
                        btSubNavi0.Content = subNaviButtonTitle(0);
                        btSubNavi0.IsEnabled = subNaviButtonEnabled(0);
                        break;
                }
            }
            else
            {
                // With sub-navigation off, all five buttons are collapsed, so they take no layout
                // space.
                btSubNavi0.IsEnabled = false;
                btSubNavi0.Visibility = Visibility.Collapsed;
                btSubNavi1.IsEnabled = false;
                btSubNavi1.Visibility = Visibility.Collapsed;
                btSubNavi2.IsEnabled = false;
                btSubNavi2.Visibility = Visibility.Collapsed;
                btSubNavi3.IsEnabled = false;
                btSubNavi3.Visibility = Visibility.Collapsed;
                btSubNavi4.IsEnabled = false;
                btSubNavi4.Visibility = Visibility.Collapsed;
            }

            if (!enableFiltering())
            {
                // Hidden, unlike the Collapsed used for the buttons, keeps the filter controls'
                // space reserved in the layout.
                lblFilter.Visibility = Visibility.Hidden;
                textboxFilter.Visibility = Visibility.Hidden;
            }

            if (!showSelectedItem())
            {
                lblSelected.Visibility = Visibility.Collapsed;
                lblSelectedItem.Visibility = Visibility.Collapsed;
            }

            // The base call comes last so handlers of the Initialized event see the fully
            // configured page.
            base.OnInitialized(e);
        }

        /// <summary>
        /// With the default false, the selection handler returns at once and the selection labels
        /// stay collapsed.
        /// </summary>
        public virtual bool showSelectedItem() { return false; }

        /// <summary>
        /// A subclass that enables showSelectedItem must override this; the default null would
        /// clear the label.
        /// </summary>
        public virtual string itemToString(object item) { return null; }

        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (!showSelectedItem()) return;
            // AddedCells is empty when cells are only deselected; returning here keeps the label
            // on the last selected item.
            if (e.AddedCells.Count == 0) return;

            // Only the first added cell is used, so a multi-cell selection shows the row item of
            // that cell.
            DataGridCellInfo cellInfo = e.AddedCells.ElementAt(0);
            Object item = cellInfo.Item;

            string itemText = itemToString(item);
            lblSelectedItem.Content = itemText;
        }

        public virtual bool wantsRowDblClickEvent() { return false; }

        public virtual void rowDblClick(object item) { }

        private void dataGridRow_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Subclasses opt in here before rowDblClick receives the row's bound item.
            if (!wantsRowDblClickEvent()) return;

            DataGridRow clickedRow = sender as DataGridRow;
            if (sender != null)
            {
                rowDblClick(clickedRow.Item);
            }
        }

        /* Filtering interface: */
        protected virtual bool enableFiltering() { return false; }

        /// <summary>
        /// The default ignores the filter text.
        /// </summary>
        protected virtual void filterStringEntered(string filterString) {}

        protected virtual IEnumerable getFilteredData() { return null; }

        protected virtual bool enableSubNaviButtons() { return false; }

        /// <summary>
        /// For the buttons to be set up, a subclass enabling sub-navigation must return a value
        /// from 1 to 5.
        /// </summary>
        protected virtual uint subNaviButtonCount()
        {
            return 0;
        }

        /// <summary>
        /// The index is zero-based and matches the index later passed to subNaviButtonClicked for
        /// the same button.
        /// </summary>
        protected virtual string subNaviButtonTitle(uint index)
        {
            return "";
        }

        /// <summary>
        /// Defaults to true, so every shown button is enabled unless a subclass says otherwise.
        /// </summary>
        protected virtual bool subNaviButtonEnabled(uint index)
        {
            return true;
        }

        protected virtual void subNaviButtonClicked(uint index)
        {
        }

        /// <summary>
        /// Read once in OnInitialized to set the page Title.
        /// </summary>
        public abstract String getWindowTitle();

        /// <summary>
        /// Read once in OnInitialized for the heading label.
        /// </summary>
        public abstract String getTitleText();

        /// <summary>
        /// Called once in OnInitialized; the result becomes the grid's ItemsSource.
        /// </summary>
        protected abstract IEnumerable getData();

        /// <summary>
        /// Button N always reports index N, the same index used for its title and enabled state.
        /// </summary>
        private void buttonSubNavi0_Click(object sender, RoutedEventArgs e)
        {
            subNaviButtonClicked(0);
        }

        private void buttonSubNavi1_Click(object sender, RoutedEventArgs e)
        {
            subNaviButtonClicked(1);
        }

        private void buttonSubNavi2_Click(object sender, RoutedEventArgs e)
        {
            subNaviButtonClicked(2);
        }

        private void buttonSubNavi3_Click(object sender, RoutedEventArgs e)
        {
            subNaviButtonClicked(3);
        }

        private void buttonSubNavi4_Click(object sender, RoutedEventArgs e)
        {
            subNaviButtonClicked(4);
        }

    }
}
