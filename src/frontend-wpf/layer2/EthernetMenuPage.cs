/*
 * Ethernet submenu with two buttons, both always enabled, each forwarding its click to a
 * MainWindow handler by button index.
 */
using System;

namespace frontend_wpf
{
    class EthernetMenuPage : BaseButtonMenuPage
    {
        public EthernetMenuPage(MainWindow mainWindow)
            : base(mainWindow)
        {
        }

        protected override UInt32 buttonCount()
        {
            return 2;
        }

        protected override string buttonTitle(UInt32 index)
        {
            switch (index)
            {
                case 0:
                    return "General Ethernet Stats";

                case 1:
                    return "MAC/Ethernet addresses encountered";
            }
            // Any index outside 0 and 1 gets an empty title.
            return "";
        }

        protected override bool buttonEnabled(UInt32 index)
        {
            return true;
        }

        /// <summary>
        /// Indexes outside 0 and 1 fall through the switch and do nothing.
        /// </summary>
        protected override void buttonClicked(UInt32 index)
        {
            switch (index)
            {
                case 0:
                    mainWindow_.ethernetMenu_clickedGeneralEthStats();
                    break;

                case 1:
                    mainWindow_.ethernetMenu_clickedEthernetAddressesSeen();
                    break;
            }
        }
    }
}
