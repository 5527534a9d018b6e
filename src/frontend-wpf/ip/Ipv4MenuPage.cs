/*
 * Defines a six-button IPv4 menu by answering the base menu page's callbacks for button count,
 * titles, enabled state and clicks. Buttons 0–4 each ask the main window for a different type of
 * address list, and button 5 asks for inter-address statistics.
 */
using System;

namespace frontend_wpf
{
    class Ipv4MenuPage : BaseButtonMenuPage
    {
        public Ipv4MenuPage(MainWindow mainWindow)
            : base(mainWindow) { }

        protected override uint buttonCount()
        {
            // This count must stay in step with the cases in buttonTitle and buttonClicked, which
            // cover indices 0 to 5.
            return 6;
        }

        protected override String buttonTitle(uint index)
        {
            switch (index)
            {
                case 0: return "Source addr. list";
                case 1: return "Dest addr list";
                case 2: return "Source+Dest addr. list";
                case 3: return "Source only addr. list";
                case 4: return "Dest only addr. list";
                case 5: return "Inter-address stats";
                // Any index past the last button gets an empty title.
                default: return "";
            }
        }

        protected override bool buttonEnabled(uint index)
        {
            // Every button is enabled, whatever its index.
            return true;
        }

        protected override void buttonClicked(uint index)
        {
            switch (index)
            {
                case 0: mainWindow_.ipv4Menu_clickedIPv4AddrListType(MainWindow.eAddrListType.SourceAddresses); break;
                case 1: mainWindow_.ipv4Menu_clickedIPv4AddrListType(MainWindow.eAddrListType.DestAddresses); break;
                case 2: mainWindow_.ipv4Menu_clickedIPv4AddrListType(MainWindow.eAddrListType.SourceAndDestAddresses); break;
                case 3: mainWindow_.ipv4Menu_clickedIPv4AddrListType(MainWindow.eAddrListType.SourceOnlyAddresses); break;
                case 4: mainWindow_.ipv4Menu_clickedIPv4AddrListType(MainWindow.eAddrListType.DestOnlyAddresses); break;
                // Any other index matches no case, so the click does nothing.
                case 5: mainWindow_.ipv4Menu_clickedIPv4InterAddrStats(); break;
            }
        }
    }
}
