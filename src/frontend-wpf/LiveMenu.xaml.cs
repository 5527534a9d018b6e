/*
 * A popup menu with nine text entries on a 3x3 grid, each addressed by an eEntryPos value that is
 * used directly as the index into entryTexts_. Callers fill the entries, may preselect one, and
 * open or close the menu with show and hide; a Listener subclass receives the selection,
 * focus-loss and cancel callbacks.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for LiveMenu.xaml
    /// </summary>
    public partial class LiveMenu : Popup
    {
        private Listener listener_ = null;

        public enum eKeyboardMode
        {
            NumPad_Instant,
            NumPad_Double_NoTimer
        }

        /// <summary>
        /// Positions are numbered row by row from NorthWest = 0 to SouthEast = 8, matching the
        /// array indices; None (-1) is not a valid index for setEntry or setEntries.
        /// </summary>
        public enum eEntryPos
        {
            None = -1,
            NorthWest = 0,
            North = 1,
            NorthEast = 2,
            West = 3,
            Center = 4,
            East = 5,
            SouthWest = 6,
            South = 7,
            SouthEast = 8
        }

        public struct EntryPosLabelPair
        {
            public eEntryPos entryPos;
            public string label;
        }

        private string[] entryTexts_ = new string[9];
        private eEntryPos preSelectedEntryPos_ = eEntryPos.None;
        private eEntryPos selectedEntryPos_ = eEntryPos.None;

        private Rectangle[] entryHitRects_ = new Rectangle[9];
 
        private Rectangle rect_;

        /// <summary>
        /// The constructor is private, so only code inside LiveMenu can create an instance.
        /// </summary>
        private LiveMenu()
        {
            InitializeComponent();
        }

        public void setListener(Listener listener)
        {
            listener_ = listener;
        }

        /// <summary>
        /// Overwrites only the positions that appear in the list; other entries keep their earlier
        /// text, and if a position appears twice the later label wins.
        /// </summary>
        public void setEntries(IList<EntryPosLabelPair> list)
        {
            foreach (var e in list)
            {
                entryTexts_[(int)e.entryPos] = e.label;
            }
        }

        public void setEntry(eEntryPos entryPos, String text)
        {
            entryTexts_[(int) entryPos] = text;
        }

        public void clearEntries()
        {
            for (int i = 0; i < 9; i++)
                entryTexts_[i] = "";
        }

        public void setPreselectedEntryPos(eEntryPos pos)
        {
            preSelectedEntryPos_ = pos;
        }

        public void show()
        {
            IsOpen = true;
        }

        /// <summary>
        /// Also clears the preselection, so the next show starts with nothing preselected unless
        /// setPreselectedEntryPos is called again.
        /// </summary>
        public void hide()
        {
            IsOpen = false;
            preSelectedEntryPos_ = eEntryPos.None;
        }

        public eEntryPos selectedEntryPos()
        {
            return selectedEntryPos_;
        }

        /// <summary>
        /// Listener callback interface.
        /// </summary>
        public class Listener
        {
            /// <summary>
            /// Empty virtual callbacks, so a subclass overrides only the events it needs.
            /// </summary>
            public virtual void selectedEntry(eEntryPos selectedEntryPos) { }
            public virtual void focusLost() { }
            public virtual void cancelled() { }
        }
    }
}
