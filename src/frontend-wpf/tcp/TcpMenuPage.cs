/*
 * Supplies a five-button TCP menu to BaseButtonMenuPage, which asks for the button count and for
 * each button's title and enabled state by index, and reports clicks back by index. Clicks on
 * indices 0, 3 and 4 go to the matching MainWindow handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace frontend_wpf
{
    class TcpMenuPage : BaseButtonMenuPage
    {
        public TcpMenuPage(MainWindow mainWindow) :
            base(mainWindow)
        {}

        protected override UInt32 buttonCount()
        {
            return 5;
        }

        /// <summary>
        /// Any index outside 0 to 4 gets an empty title.
        /// </summary>
        protected override string buttonTitle(UInt32 index)
        {
            switch (index)
            {
                case 0: return "General Stats";
                case 1: return "TCP/IPv4 per-addr. (sorted by received pkts)";
                case 2: return "TCP/IPv4 per-addr. (sorted by sent pkts)";
                case 3: return "TCP source ports";
                case 4: return "TCP dest ports";
                default: return "";
            }
        }

        protected override bool buttonEnabled(UInt32 index)
        {
            return true;
        }

        /// <summary>
        /// Clicks are dispatched in the same index order as the titles above.
        /// </summary>
        protected override void buttonClicked(UInt32 index)
        {
            switch(index)
            {
                case 0:
                    mainWindow_.tcpMenu_clickedGeneralStats();
                    break;
                case 1: 
                    break;
                case 2: 
                    break;
                case 3: 
                    mainWindow_.tcpMenu_clickedTcpSrcPorts();
                    break;
                case 4: 
                    mainWindow_.tcpMenu_clickedTcpDstPorts();
                    break;
                default: 
                    break;
            }
        }
    }
}
