/*
 * Shows the HTTP menu as six buttons. The base page asks for the button count and each title by
 * index, and passes clicks back by index. Each index leads to one MainWindow handler.
 */
using System;

namespace frontend_wpf
{
    class HttpMenuPage : BaseButtonMenuPage
    {
        public HttpMenuPage(MainWindow mainWindow)
            : base(mainWindow)
        {
        }

        /// <summary>
        /// Must equal the number of cases in buttonTitle and buttonClicked (indices 0 to 5).
        /// </summary>
        protected override uint buttonCount()
        {
            return 6;
        }

        protected override string buttonTitle(uint index)
        {
            switch (index)
            {
                case 0: return "Request Targets";
                case 1: return "User Agents";
                case 2: return "Status Codes";
                case 3: return "Server Software";
                case 4: return "Content Types";
                case 5: return "Per-Client Request Targets";
            }

            // An index with no case gets an empty title.
            return "";
        }

        protected override void buttonClicked(uint index)
        {
            // An index outside 0 to 5 does nothing.
            switch (index)
            {
                case 0: mainWindow_.httpMenu_clickedRequestTargets(); return;
                case 1: mainWindow_.httpMenu_clickedUserAgents(); return;
                case 2: mainWindow_.httpMenu_clickedStatusCodes(); return;
                case 3: mainWindow_.httpMenu_clickedServerSoftware(); return;
                case 4: mainWindow_.httpMenu_clickedContentTypes(); return;
                case 5: mainWindow_.clickedHttpPerClientRequestTargets(); return;
            }
        }
    }
}
