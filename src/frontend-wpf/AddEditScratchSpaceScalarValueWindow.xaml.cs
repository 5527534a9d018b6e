/*
 * Page for adding or editing one scratch-space scalar key/value pair. The caller configures it
 * through the setters before it loads, and the Loaded handler then fills the key and value boxes
 * and enables or disables each one. Confirm and cancel report back to the owning MainWindow with
 * an entry type derived from which of the two fields were editable.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;


namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for AddEditScratchSpaceScalarValueWindow.xaml
    /// </summary>
    public partial class AddEditScratchSpaceScalarValueWindow : PageFunction<uint>
    {
        private MainWindow mainWindow_;

        /// <summary>
        /// Cancel resets this to false, so isConfirmed() reflects only the last button pressed.
        /// </summary>
        bool isConfirmed_ = false;

        bool keyModifiable_ = true;
        bool valueEntryPossible_ = true;
        string enteredKey_;
        string enteredValue_;

        public AddEditScratchSpaceScalarValueWindow(MainWindow mainWindow)
        {
            mainWindow_ = mainWindow;
            InitializeComponent();

            // Setters for key, value and editability must be called before Loaded fires; later
            // calls change the fields but not the boxes.
            this.Loaded += (sender, e) =>
            {
                textboxKey.Text = (enteredKey_ != null && enteredKey_.Length > 0) ? enteredKey_ : "";
                textboxValue.Text = (enteredValue_ != null && enteredValue_.Length > 0) ? enteredValue_ : "";

                textboxValue.IsEnabled = valueEntryPossible_;
                textboxKey.IsEnabled = keyModifiable_;
            };

        }

        public void setWindowTitle(string title) { this.Title = title; }
        public void setHeadlineText(string text) { lblHeadline.Content = text; }
        public void setConfirmButtonText(string text) { buttonOk.Content = text; }
        public void setValueEntryPossible(bool b) { valueEntryPossible_ = b; }
        public void setEnteredKey(string key) { enteredKey_ = key; }
        public void setEnteredValue(string value) { enteredValue_ = value; }
        public void setKeyModifiable(bool keyModifiable) { keyModifiable_ = keyModifiable; }
        public bool isConfirmed() { return isConfirmed_; }
        public string enteredKey() { return enteredKey_;  }
        public string enteredValue() { return enteredValue_; }

        private void buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            isConfirmed_ = true;
            // Both boxes are read even when disabled, and a disabled box still holds its preloaded
            // text, so the callback receives that text.
            string tmpEnteredKey = textboxKey.Text;
            string tmpEnteredValue = textboxValue.Text;

            // A fixed field keeps the value the caller supplied, so enteredKey() and
            // enteredValue() return it unchanged.
            if (keyModifiable_) enteredKey_ = tmpEnteredKey;
            if (valueEntryPossible_) enteredValue_ = tmpEnteredValue;

            // Editable key and value give KEYMOD_VALUEMOD, an editable key with a fixed value
            // gives KEYMOD_VALUEFIXED, and any fixed key gives KEYFIXED_VALUEMOD, even when the
            // value is fixed too.
            MainWindow.eScratchSpaceAddEditScalarEntryType entryType = 
                keyModifiable_ ?
                valueEntryPossible_ ? MainWindow.eScratchSpaceAddEditScalarEntryType.KEYMOD_VALUEMOD : MainWindow.eScratchSpaceAddEditScalarEntryType.KEYMOD_VALUEFIXED
                : MainWindow.eScratchSpaceAddEditScalarEntryType.KEYFIXED_VALUEMOD; 

            mainWindow_.scratchSpaceAddEditScalarEntryConfirmed(entryType, tmpEnteredKey, tmpEnteredValue);

        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            isConfirmed_ = false;

            MainWindow.eScratchSpaceAddEditScalarEntryType entryType =
                keyModifiable_ ?
                valueEntryPossible_ ? MainWindow.eScratchSpaceAddEditScalarEntryType.KEYMOD_VALUEMOD : MainWindow.eScratchSpaceAddEditScalarEntryType.KEYMOD_VALUEFIXED
                : MainWindow.eScratchSpaceAddEditScalarEntryType.KEYFIXED_VALUEMOD;

            // Cancel reports the same entry type that confirm would, and enteredKey_ and
            // enteredValue_ keep what they held before.
            mainWindow_.scratchSpaceAddEditScalarEntryCanceled(entryType);
        }

    }
}
