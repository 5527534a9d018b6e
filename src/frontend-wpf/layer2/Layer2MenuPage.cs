/*
 * A menu page with three buttons, always enabled, for Ethernet, Linux cooked and ARP statistics.
 * The base class asks this class for the button count, titles and enabled state, and passes clicks
 * by index, which are mapped to MainWindow methods.
 */
using System.Windows;
using System.Windows.Controls;

namespace frontend_wpf
{
    class Layer2MenuPage : BaseButtonMenuPage
    {
        public Layer2MenuPage(MainWindow mainWindow)
            : base(mainWindow)
        {
        }

        protected override uint buttonCount()
        {
            return 3;
        }

        protected override string buttonTitle(uint index)
        {
            switch (index)
            {
                case 0  : return "Ethernet Stats";
                case 1  : return "Linux Cooked Stats";
                case 2  : return "ARP Stats";
            }

            // An index outside 0 to 2 gets an empty title.
            return "";
        }

        protected override bool buttonEnabled(uint index)
        {
            return true;
        }

        protected override void buttonClicked(uint index)
        {
            // An index outside 0 to 2 does nothing.
            switch (index)
            {
                case 0: mainWindow_.layer2Menu_clickedEthStats(); return;
                case 1: mainWindow_.layer2Menu_clickedLinuxCookedStats(); return;
                case 2: mainWindow_.layer2Menu_clickedArpStats(); return;
            }
        }
    }
}
