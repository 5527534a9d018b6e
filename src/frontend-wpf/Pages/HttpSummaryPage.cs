/*
 * Shows a table page with three fixed HTTP counters and two sub-navigation buttons that forward
 * clicks to the main window. The rows come from a hard-coded list, as the titles state. Button
 * index 0 stands for request targets and index 1 for user agents. The button count, the titles and
 * the click handler must keep these indices in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace frontend_wpf
{
    class HttpSummaryPage : BaseTablePage
    {
        /// <summary>
        /// IntPtr.Zero is passed to the base constructor, so no handle is given to this page.
        /// </summary>
        public HttpSummaryPage(MainWindow mainWindow) : base(mainWindow, IntPtr.Zero)
        {
        }

        public override string getWindowTitle()
        {
            return "HTTP Summary (dummy data)";
        }

        public override string getTitleText()
        {
            return "HTTP statistics (dummy data)";
        }

        protected override IEnumerable getData()
        {
            // Every row is a fixed Name and Count pair built fresh on each call.
            List<TestModel> items = new List<TestModel>();
            items.Add(new TestModel { Name = "Requests Count", Count = 100 });
            items.Add(new TestModel { Name = "Unique Request Targets Count", Count = 8 });
            items.Add(new TestModel { Name = "User Agents Count", Count = 4 });
            return items;
        }

        protected override bool enableSubNaviButtons()
        {
            return true;
        }

        protected override UInt32 subNaviButtonCount()
        {
            return 2;
        }

        /// <summary>
        /// Any index other than 0 or 1 falls through to an empty title.
        /// </summary>
        protected override string subNaviButtonTitle(UInt32 index)
        {
            switch (index)
            {
                case 0:
                    {
                        return "URIs";
                    }
                case 1:
                    {
                        return "User Agents";
                    }
            }
            return "";
        }

        /// <summary>
        /// Any index other than 0 or 1 does nothing, and no call is made while mainWindow_ is null.
        /// </summary>
        protected override void subNaviButtonClicked(UInt32 index)
        {
            switch (index)
            {
                case 0:
                    {
                        if (mainWindow_ != null)
                            mainWindow_.clickedHttpRequestTargets();
                        break;
                    }
                case 1:
                    {
                        if (mainWindow_ != null)
                            mainWindow_.clickedHttpUserAgents();
                        break;
                    }
            }
        }

        private class TestModel
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }
    }
}
