/*
 * Builds a navigation page with up to six buttons whose number, captions and enabled state come
 * from virtual hooks that derived pages override. The constructor asks buttonCount once, fills the
 * buttons from bt0 upward through buttonTitle and buttonEnabled, and hides the rest; nothing here
 * refreshes them afterwards. Each click handler maps its button to a fixed index and calls
 * buttonClicked, so a derived page reacts through that one hook. As a PageFunction<uint>, the page
 * can hand a uint result back to whatever navigated to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace frontend_wpf
{
    public abstract partial class BaseButtonMenuPage : PageFunction<uint>
    {
        /// <summary>
        /// Held for derived pages; nothing in this class reads it.
        /// </summary>
        protected MainWindow mainWindow_;

        /// <summary>
        /// The virtual hooks are called from this constructor, so a derived override runs before
        /// the derived class's own constructor body and must not depend on fields set there.
        /// </summary>
        public BaseButtonMenuPage(MainWindow mainWindow)
        {
            mainWindow_ = mainWindow;

            // Must run before the switch, because it creates the bt0 to bt5 controls that the
            // switch writes to.
            InitializeComponent();

            // Cases run from 6 down to 1. For count n, buttons bt0 to bt(n-1) get a title and
            // enabled state, and the others are disabled and collapsed so they take no layout
            // space. For example, a count of 3 collapses bt3, bt4 and bt5. A count of 0 or above 6
            // matches no case, leaving all six buttons as the markup defines them.
            switch (buttonCount())
            {
                case 6:
                    bt5.Content = buttonTitle(5);
                    bt5.IsEnabled = buttonEnabled(5);
                    bt4.Content = buttonTitle(4);
                    bt4.IsEnabled = buttonEnabled(4);
                    bt3.Content = buttonTitle(3);
                    bt3.IsEnabled = buttonEnabled(3);
                    bt2.Content = buttonTitle(2);
                    bt2.IsEnabled = buttonEnabled(2);
                    bt1.Content = buttonTitle(1);
                    bt1.IsEnabled = buttonEnabled(1);
                    bt0.Content = buttonTitle(0);
                    bt0.IsEnabled = buttonEnabled(0);
                    break;
                case 5:
                    bt5.IsEnabled = false;
                    bt5.Visibility = Visibility.Collapsed;
                    bt4.Content = buttonTitle(4);
                    bt4.IsEnabled = buttonEnabled(4);
                    bt3.Content = buttonTitle(3);
                    bt3.IsEnabled = buttonEnabled(3);
                    bt2.Content = buttonTitle(2);
                    bt2.IsEnabled = buttonEnabled(2);
                    bt1.Content = buttonTitle(1);
                    bt1.IsEnabled = buttonEnabled(1);
                    bt0.Content = buttonTitle(0);
                    bt0.IsEnabled = buttonEnabled(0);
                    break;
                case 4:
                    bt5.IsEnabled = false;
                    bt5.Visibility = Visibility.Collapsed;
                    bt4.IsEnabled = false;
                    bt4.Visibility = Visibility.Collapsed;
                    bt3.Content = buttonTitle(3);
                    bt3.IsEnabled = buttonEnabled(3);
                    bt2.Content = buttonTitle(2);
                    bt2.IsEnabled = buttonEnabled(2);
                    bt1.Content = buttonTitle(1);
                    bt1.IsEnabled = buttonEnabled(1);
                    bt0.Content = buttonTitle(0);
                    bt0.IsEnabled = buttonEnabled(0);
                    break;
                case 3:
                    bt5.IsEnabled = false;
                    bt5.Visibility = Visibility.Collapsed;
                    bt4.IsEnabled = false;
                    bt4.Visibility = Visibility.Collapsed;
                    bt3.IsEnabled = false;
                    bt3.Visibility = Visibility.Collapsed;
                    bt2.Content = buttonTitle(2);
                    bt2.IsEnabled = buttonEnabled(2);
                    bt1.Content = buttonTitle(1);
                    bt1.IsEnabled = buttonEnabled(1);
                    bt0.Content = buttonTitle(0);
                    bt0.IsEnabled = buttonEnabled(0);
                    break;
                case 2:
                    bt5.IsEnabled = false;
                    bt5.Visibility = Visibility.Collapsed;
                    bt4.IsEnabled = false;
                    bt4.Visibility = Visibility.Collapsed;
                    bt3.IsEnabled = false;
                    bt3.Visibility = Visibility.Collapsed;
                    bt2.IsEnabled = false;
                    bt2.Visibility = Visibility.Collapsed;
                    bt1.Content = buttonTitle(1);
                    bt1.IsEnabled = buttonEnabled(1);
                    bt0.Content = buttonTitle(0);
                    bt0.IsEnabled = buttonEnabled(0);
                    break;
                case 1:
                    bt5.IsEnabled = false;
                    bt5.Visibility = Visibility.Collapsed;
                    bt4.IsEnabled = false;
                    bt4.Visibility = Visibility.Collapsed;
                    bt3.IsEnabled = false;
                    bt3.Visibility = Visibility.Collapsed;
                    bt2.IsEnabled = false;
                    bt2.Visibility = Visibility.Collapsed;
                    bt1.IsEnabled = false;
                    bt1.Visibility = Visibility.Collapsed;
                    bt0.Content = buttonTitle(0);
                    bt0.IsEnabled = buttonEnabled(0);
                    break;
            }
        }

        /// <summary>
        /// The base value 0 matches no switch case, so derived pages override this with a value
        /// from 1 to 6.
        /// </summary>
        protected virtual uint buttonCount()
        {
            return 0;
        }

        /// <summary>
        /// Called from the constructor, once for each shown button.
        /// </summary>
        protected virtual string buttonTitle(uint index)
        {
            return "";
        }

        protected virtual bool buttonEnabled(uint index)
        {
            return true;
        }

        /// <summary>
        /// Receives the index 0 to 5 of the clicked button; the base version does nothing.
        /// </summary>
        protected virtual void buttonClicked(uint index)
        {
        }

        /// <summary>
        /// Each of the six handlers passes its own fixed index, matching its bt number.
        /// </summary>
        private void bt0_Click(object sender, RoutedEventArgs e)
        {
            buttonClicked(0);
        }

        private void bt1_Click(object sender, RoutedEventArgs e)
        {
            buttonClicked(1);
        }

        private void bt2_Click(object sender, RoutedEventArgs e)
        {
            buttonClicked(2);
        }

        private void bt3_Click(object sender, RoutedEventArgs e)
        {
            buttonClicked(3);
        }

        private void bt4_Click(object sender, RoutedEventArgs e)
        {
            buttonClicked(4);
        }

        private void bt5_Click(object sender, RoutedEventArgs e)
        {
            buttonClicked(5);
        }
    }
}
