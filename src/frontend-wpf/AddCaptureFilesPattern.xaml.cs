/*
 * Modal window that collects a directory path and a file-name pattern. The folder button fills the
 * directory box from a folder browser, and the OK button is enabled only while the pattern box is
 * non-empty. OK copies both boxes into fields and closes the window with a true result. Callers
 * read dirPath() and fileNamePattern() after ShowDialog returns true; after Cancel both still
 * return null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;


namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for AddCaptureFilesPattern.xaml
    /// </summary>
    public partial class AddCaptureFilesPattern : Window
    {
        private MainWindow mainWindow_;
        private string dirPath_;
        private string fileNamePattern_;

        public AddCaptureFilesPattern(MainWindow mainWindow)
        {
            mainWindow_ = mainWindow;
            this.InitializeComponent();
        }

        private AddCaptureFilesPattern() {}

        public string dirPath() { return dirPath_; }
        public string fileNamePattern() { return fileNamePattern_; }

        private void buttonChooseDirPath_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog open = new System.Windows.Forms.FolderBrowserDialog();

            System.Windows.Forms.DialogResult result = open.ShowDialog();
            // Any other result, such as cancelling the browser, leaves the directory text
            // unchanged.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                textboxDirPath.Text = open.SelectedPath;
            }
        }

        private void textboxPattern_TextChanged(object sender, TextChangedEventArgs e)
        {
            buttonOk.IsEnabled = (sender as System.Windows.Controls.TextBox).Text.Length > 0;
        }

        private void buttonChoosePatternFromScratchSpace_Click(object sender , RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("n.i.y.: not changed to new 'inline content' navi structure");
        }

        private void buttonOk_Click(object sender , RoutedEventArgs e)
        {
            // The directory is not checked, so it may be empty or typed by hand.
            dirPath_ = textboxDirPath.Text;
            fileNamePattern_ = textboxPattern.Text;
            this.DialogResult = true;
        }

        private void buttonCancel_Click(object sender , RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
