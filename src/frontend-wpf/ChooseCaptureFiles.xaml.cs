/*
 * Lets the user assemble a list of capture-file entries, each either a single file or a directory
 * with a file-name pattern, and hand that list to the main window for parsing. Entries come from
 * an open-file dialog, a pattern dialog, drag and drop, a text file or the clipboard; each source
 * appends to modelObjects_, and createViewRows then rebuilds the grid from it. Drag-enter saves
 * the current drop-area brushes before recolouring them, and drag-leave or drop restore the saved
 * brushes, so enter must come first. The remove button is enabled only while the grid has a
 * selection.
 */
using System;
using System.IO;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Collections.Generic;

using Microsoft.Win32;

namespace frontend_wpf
{
    public partial class ChooseCaptureFiles : PageFunction<uint>
    {
        /// <summary>
        /// Row object bound by the grid's three columns; a file entry keeps its path in FilePath,
        /// while a pattern entry keeps the directory there and the pattern separately.
        /// </summary>
        public class EntryViewModel
        {
            public enum eType
            {
                TYPE_FILE,
                TYPE_PATTERN
            }

            private eType type_;
            private string pattern_;

            public EntryViewModel(string filePath)
            {
                this.type_ = eType.TYPE_FILE;
                this.FilePath = filePath;
            }

            public EntryViewModel(string dirPath, string pattern)
            {
                this.type_ = eType.TYPE_PATTERN;
                this.FilePath = dirPath;
                this.pattern_ = pattern;
            }

            public String FilePath { get; set; }

            public string TypeString
            {
                // Shown in the Type column; any type other than TYPE_FILE reads as pattern.
                get { return this.type_ == eType.TYPE_FILE ? "file" : "pattern"; }
            }

            public string Pattern
            {
                // File entries report an empty string rather than pattern_, which stays null for
                // them.
                get { return this.type_ == eType.TYPE_FILE ? "" : this.pattern_; }
            }

            public eType Type { get { return this.type_; } }
        }

        private MainWindow mainWindow_;
        /// <summary>
        /// Opaque handle passed to the backend's file-format check; this page only forwards it.
        /// </summary>
        private IntPtr backendHandle_;
        /// <summary>
        /// Drop-area fill and label brushes captured on drag-enter, so that leave and drop can
        /// restore the earlier look.
        /// </summary>
        private Brush inactiveDropMarkersBrush_;
        private Brush inactiveDropTextBrush_;
        private SolidColorBrush fileInvalidDropMarkersBrush_;
        private SolidColorBrush fileValidDropMarkersBrush_;
        /// <summary>
        /// Holds the entries in the order they were added; duplicates are allowed, and the grid is
        /// rebuilt from this list after each change.
        /// </summary>
        private List<EntryViewModel> modelObjects_ = new List<EntryViewModel>();

        /// <summary>
        /// Two-line label texts for the drop area in its neutral, invalid and valid states, written
        /// to lblDrop1 and lblDrop2.
        /// </summary>
        private string strDropFileTextNeutral1_ = "Drop Files";
        private string strDropFileTextNeutral2_ = "in this area";
        private string strDropFileTextInvalid1_ = "Invalid";
        private string strDropFileTextInvalid2_ = "File";
        private string strDropFileTextValid1_ = "File";
        private string strDropFileTextValid2_ = "OK";

        public ChooseCaptureFiles(MainWindow mainWindow, IntPtr backendHandle)
        {
            mainWindow_ = mainWindow;
            backendHandle_ = backendHandle;

            InitializeComponent();

            fileInvalidDropMarkersBrush_ = new SolidColorBrush(Colors.Salmon);
            fileValidDropMarkersBrush_ = new SolidColorBrush(Colors.GreenYellow);

            // The columns are added in code, and the remove button starts disabled because nothing
            // is selected yet.
            addColumns();
            endisableRemoveEntryButton(false);
        }

        private void addColumns()
        {
            DataGridTextColumn col = new DataGridTextColumn();
            col.Header = "Path";
            // Binding paths must match the EntryViewModel property names; a mismatch shows an
            // empty column instead of raising an error.
            col.Binding = new System.Windows.Data.Binding("FilePath");
            dataGrid.Columns.Add(col);

            col = new DataGridTextColumn();
            col.Header = "Type";
            col.Binding = new System.Windows.Data.Binding("TypeString");
            dataGrid.Columns.Add(col);

            col = new DataGridTextColumn();
            col.Header = "Pattern";
            col.Binding = new System.Windows.Data.Binding("Pattern");
            dataGrid.Columns.Add(col);
        }

        private void createViewRows()
        {
            // Clears and re-adds every item instead of binding ItemsSource, so every list change
            // must be followed by this call before it appears.
            dataGrid.Items.Clear();
            foreach (EntryViewModel item in modelObjects_)
            {
                dataGrid.Items.Add(item);
            }
        }
        private string showOpenFileDlg(string def_ext, string filter)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            // Set filter for file extension and default file extension
            dlg.DefaultExt = def_ext;
            dlg.Filter = filter;

            // Display OpenFileDialog by calling ShowDialog method
            bool? result = dlg.ShowDialog(mainWindow_);

            // Cancelling or closing the dialog yields an empty string, which both callers treat as
            // nothing chosen.
            if (result == null) return "";
            if (result == false) return "";
            return dlg.FileName;
        }

        private static bool isFileValid(string filePath)
        {
            // File.Exists is false for directories and for paths that cannot be accessed, so
            // dropped folders are rejected here.
            if (File.Exists(filePath))
            {
                // The existence of the file only is in general NOT enough. Filters
                // and Buffers may prevent the main process from accessing the file.
                // All of these mechanisms are triggered by opening a file, which is
                // why we have to try opening it, in order to check whether it is OK
                // to open the file by the main thread.

                try
                {
                    // The file is opened for reading and closed at once; only whether the open
                    // succeeds matters.
                    File.Open(filePath, FileMode.Open, FileAccess.Read).Dispose();
                    Debug.WriteLine("ChooseCaptureFiles.isFileValid(): OK");
                    return true;
                }
                catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
                {
                    // Only I/O and permission errors count as invalid; other exception types
                    // propagate to the caller.
                    Debug.WriteLine("ChooseCaptureFiles.isFileValid(): caught: " + exc.StackTrace);
                }
            }

            return false;
        }

        private void endisableRemoveEntryButton(bool enabled)
        {
            buttonRemoveEntry.IsEnabled = enabled;
        }

        private bool checkTextListFormat(string text)
        {
            return false;
        }

        private bool importEntriesFromFile(string filePath)
        {
            // Returns false for a missing or unreadable list file, and true otherwise, even when
            // no entry was added.
            if (File.Exists(filePath) == false) return false;
            string[] lines;
            try
            {
                lines = File.ReadAllLines(filePath);
            }
            catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
            {
                return false;
            }
            // Empty file is OK.
            if (lines.Length == 0) return true;

            foreach (string line in lines)
            {
                if (line.Length == 0)
                {
                    continue;
                }

                // Each non-empty line becomes a file entry as it stands, without checking that the
                // file exists or is supported.
                modelObjects_.Add(new EntryViewModel(line));
            }

            createViewRows();
            // The rebuilt grid needs a fresh selection before anything can be removed.
            endisableRemoveEntryButton(false);

            return true;
        }

        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            if (dataGrid.SelectedIndex < 0)
            {
                endisableRemoveEntryButton(false);
            }
            else endisableRemoveEntryButton(true);
        }

        #region Drag & Drop

        private void DndArea_DragEnter(object sender, DragEventArgs e)
        {
            // Drags that carry no file list leave the drop area unchanged.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

            String[] files = e.Data.GetData(DataFormats.FileDrop) as string[];

            // Switch GUI to acceptance mode if at least one of the files is valid,
            // otherwise to rejection mode.

            bool foundInvalid = true;

            // Stops at the first file that exists and opens, so one good file among bad ones is
            // enough for the valid look; for example, two bad files and one good file show File
            // OK.
            foreach (string file in files)
            {
                if (isFileValid(file))
                {
                    foundInvalid = false;
                    break;
                }
            }

            // Must come before the recolouring below, or the valid or invalid brush would be saved
            // as the inactive one.
            inactiveDropMarkersBrush_ = rectDrop1.Fill;
            inactiveDropTextBrush_ = lblDrop1.Foreground;

            if (foundInvalid == false)
            {
                rectDrop1.Fill = fileValidDropMarkersBrush_;
                rectDrop2.Fill = fileValidDropMarkersBrush_;
                rectDrop3.Fill = fileValidDropMarkersBrush_;
                lblDrop1.Foreground = fileValidDropMarkersBrush_;
                lblDrop2.Foreground = fileValidDropMarkersBrush_;
                lblDrop1.Content = strDropFileTextValid1_;
                lblDrop2.Content = strDropFileTextValid2_;
            }
            else
            {
                rectDrop1.Fill = fileInvalidDropMarkersBrush_;
                rectDrop2.Fill = fileInvalidDropMarkersBrush_;
                rectDrop3.Fill = fileInvalidDropMarkersBrush_;
                lblDrop1.Foreground = fileInvalidDropMarkersBrush_;
                lblDrop2.Foreground = fileInvalidDropMarkersBrush_;
                lblDrop1.Content = strDropFileTextInvalid1_;
                lblDrop2.Content = strDropFileTextInvalid2_;
            }
        }

        private void DndArea_DragLeave(object sender, DragEventArgs e)
        {
            // Puts back the brushes saved on enter, together with the neutral texts.
            rectDrop1.Fill = inactiveDropMarkersBrush_;
            rectDrop2.Fill = inactiveDropMarkersBrush_;
            rectDrop3.Fill = inactiveDropMarkersBrush_;
            lblDrop1.Foreground = inactiveDropTextBrush_;
            lblDrop2.Foreground = inactiveDropTextBrush_;
            lblDrop1.Content = strDropFileTextNeutral1_;
            lblDrop2.Content = strDropFileTextNeutral2_;
        }

        private void DndArea_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

            String[] files = e.Data.GetData(DataFormats.FileDrop) as string[];

            bool added = false;

            // Only files that pass isFileValid are added; the rest are dropped without a message.
            foreach (string file in files)
            {
                if (isFileValid(file))
                {
                    modelObjects_.Add(new EntryViewModel(file));
                    added = true;
                }
            }
            // The grid is rebuilt only when something was added.
            if (added)
            {
                createViewRows();
            }

            // Remove GUI from drag-over mode.
            rectDrop1.Fill = inactiveDropMarkersBrush_;
            rectDrop2.Fill = inactiveDropMarkersBrush_;
            rectDrop3.Fill = inactiveDropMarkersBrush_;
            lblDrop1.Foreground = inactiveDropTextBrush_;
            lblDrop2.Foreground = inactiveDropTextBrush_;
            lblDrop1.Content = strDropFileTextNeutral1_;
            lblDrop2.Content = strDropFileTextNeutral2_;
        }

        #endregion Drag & Drop

        private void buttonAddFile_Click(object sender, RoutedEventArgs e)
        {
            string captureFile = showOpenFileDlg("", "Capture files (*.pcap,*.pcapng;*.cap)|*.pcap;*.pcapng;*.cap");
            if (captureFile.Length == 0) return;
            // The backend returns 0 for a format it cannot parse; any other value accepts the
            // file.
            if (BackendInterface.backendCheckFileSupported(backendHandle_, captureFile) == 0)
            {
                MessageBox.Show("The chosen file has an unsupported format:\n\n" + captureFile,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            modelObjects_.Add(new EntryViewModel(captureFile));
            createViewRows();
        }

        private void buttonAddPattern_Click(object sender, RoutedEventArgs e)
        {
            AddCaptureFilesPattern dlg = new AddCaptureFilesPattern(mainWindow_);
            dlg.Owner = mainWindow_;
            // ShowDialog returns a nullable bool, so only an explicit true adds the pattern entry.
            if (dlg.ShowDialog() != true) return;
            modelObjects_.Add(new EntryViewModel(dlg.dirPath(), dlg.fileNamePattern()));
            createViewRows();
        }

        private void buttonRemoveEntry_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedIndex < 0)
            {
                endisableRemoveEntryButton(false);
                return;
            }

            // The grid's items are the EntryViewModel objects added by createViewRows, so the cast
            // yields the same object that is stored in modelObjects_.
            EntryViewModel entry = (EntryViewModel)dataGrid.SelectedItem;
            if (MessageBox.Show("Do you really want to remove this entry?\n\n" +
                entry.FilePath, "", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }
            // EntryViewModel does not override Equals, so Remove matches this object by reference;
            // another entry with the same path stays.
            modelObjects_.Remove(entry);
            dataGrid.SelectedIndex = -1;
            createViewRows();
            endisableRemoveEntryButton(false);
        }

        private void buttonImportListFromFile_Click(object sender, RoutedEventArgs e)
        {
            string importFile = showOpenFileDlg("", "Text files (*.txt,*.text)|*.txt;*.text");
            if (importFile.Length == 0) return;
            if (importEntriesFromFile(importFile) == false)
            {
                MessageBox.Show("Couldn't import the file:\n\n" + importFile, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void buttonPasteListFromClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Both plain and Unicode text formats are checked, and Unicode is read when it is
            // present.
            bool hasText = Clipboard.ContainsText(TextDataFormat.Text);
            bool hasUnicode = Clipboard.ContainsText(TextDataFormat.UnicodeText);

            if (!hasText && !hasUnicode)
            {
                MessageBox.Show("No text in clipboard.", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            string txt;
            if (hasUnicode)
            {
                txt = Clipboard.GetText(TextDataFormat.UnicodeText);
            }
            else
            {
                txt = Clipboard.GetText(TextDataFormat.Text);
            }

            if (txt.Length == 0)
            {
                MessageBox.Show("Text in clipboard is empty.", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Each CR and each LF splits on its own, so a CR LF line ending leaves an empty piece
            // between lines, as in a, empty, b; the empty pieces are skipped below.
            string[] lines = txt.Split(new char[] { '\r', '\n' });
            foreach (string line in lines)
            {
                if (line.Length == 0)
                {
                    continue;
                }

                // Like imported lines, pasted lines become file entries without any check.
                modelObjects_.Add(new EntryViewModel(line));
            }

            createViewRows();
            endisableRemoveEntryButton(false);
        }

        private void buttonStartParsing_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(
                        "Parsing can take some time depending on the\n" +
                        "number and sizes of the capture files.\n\n" +
                        "Do you want to start the parsing now?",
                        "",
                        MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }
            // Passes the list object itself, so the main window and this page refer to the same
            // entries.
            mainWindow_.clickedChooseCaptureFilesStartParsing(modelObjects_);
        }
    }
}
