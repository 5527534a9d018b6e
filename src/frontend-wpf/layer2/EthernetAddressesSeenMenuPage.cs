/*
 * Supplies a four-button menu for choosing which encountered Ethernet addresses to view: source,
 * destination, source multicast/broadcast or destination multicast/broadcast. The overrides answer
 * by button index 0 to 3 with a title and an always-enabled state, and a click calls the matching
 * MainWindow handler.
 */
using System;

namespace frontend_wpf
{
    class EthernetAddressesSeenMenuPage : BaseButtonMenuPage
    {
        public EthernetAddressesSeenMenuPage(MainWindow mainWindow) : base(mainWindow) {
        }

        protected override UInt32 buttonCount()
        {
            return 4;
        }

        protected override String buttonTitle(UInt32 index)
        {
            switch (index) {
            case 0: return "Src Eth addresses encountered";
            case 1: return "Dest Eth addresses encountered";
            case 2: return "Src Eth Multi-/Bcast addr. encountered";
            case 3: return "Dest Eth Multi-/Bcast addr. encountered";
            default: return "";
            }
        }

        protected override Boolean buttonEnabled(UInt32 index)
        {
            return true;
        }

        protected override void buttonClicked(UInt32 index)
        {
            // Indexes outside 0 to 3 fall through and do nothing.
            switch (index) {
            case 0: mainWindow_.ethernetAddressesSeenMenu_clickedSourceAddressesSeen(); break;
            case 1: mainWindow_.ethernetAddressesSeenMenu_clickedDestAddressesSeen(); break;
            case 2: mainWindow_.ethernetAddressesSeenMenu_clickedSourceMultiBCastAddressesSeen(); break;
            case 3: mainWindow_.ethernetAddressesSeenMenu_clickedDestMultiBCastAddressesSeen(); break;
            }
        }
    }
}
