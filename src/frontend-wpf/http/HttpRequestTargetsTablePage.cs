/*
 * Lists HTTP request targets with their host header value and count, optionally narrowed by a host
 * filter, a request-target filter or both. Each setFilterText method stores one filter, keeps the
 * other, and refreshes the title and the grid. getData picks one of four backend count/fetch pairs
 * from which filters are set. It uses the same pair for the count and for each index, so the
 * indices refer to the same filtered set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace frontend_wpf
{
    class HttpRequestTargetsTablePage : BaseTablePage
    {
        /// <summary>
        /// Null or empty means no host filter. isFilterSet treats both the same way.
        /// </summary>
        private string filterTextHost_;
        private string filterTextReqTarget_;

        public HttpRequestTargetsTablePage(MainWindow mainWindow, IntPtr backendHandle) : base(mainWindow, backendHandle)
        {
        }

        /// <summary>
        /// Only the host filter changes. A request-target filter set earlier stays and is combined
        /// with this one.
        /// </summary>
        public void setFilterTextHost(string filterText)
        {
            filterTextHost_ = filterText;
            lblTitle.Content = getTitleText();
            dataGrid.ItemsSource = getData();
        }

        /// <summary>
        /// Mirrors setFilterTextHost for the request-target filter.
        /// </summary>
        public void setFilterTextReqTarget(string filterText)
        {
            filterTextReqTarget_ = filterText;
            lblTitle.Content = getTitleText();
            dataGrid.ItemsSource = getData();
        }

        public override string getWindowTitle()
        {
            return "HTTP Request Targets";
        }

        public override string getTitleText()
        {
            string text = "HTTP Request Targets";
            // Example: with host filter "abc" and no request-target filter, the title is "HTTP
            // Request Targets, Host filter: abc".
            if (isFilterSet(filterTextHost_)) text += ", Host filter: " + filterTextHost_;
            if (isFilterSet(filterTextReqTarget_)) text += ", Request Target filter: " + filterTextReqTarget_;
            return text;
        }

        private static bool isFilterSet(string filterText)
        {
            return filterText != null && filterText.Length > 0;
        }

        protected override IEnumerable getData()
        {
            bool hostFilterSet = isFilterSet(filterTextHost_);
            bool reqTargetFilterSet = isFilterSet(filterTextReqTarget_);

            int count;
            // The count call must match the fetch call chosen in the loop below. Otherwise the
            // indices would run over a different set of entries.
            if (hostFilterSet && reqTargetFilterSet)
                count = BackendInterface.backendGetHttpRequestTargetsFilteredByHostAndReqTargetCount(backendHandle_, filterTextHost_, filterTextReqTarget_);
            else if (hostFilterSet)
                count = BackendInterface.backendGetHttpRequestTargetsFilteredByHostCount(backendHandle_, filterTextHost_);
            else if (reqTargetFilterSet)
                count = BackendInterface.backendGetHttpRequestTargetsFilteredByReqTargetCount(backendHandle_, filterTextReqTarget_);
            else
                count = BackendInterface.backendGetHttpRequestTargetsCount(backendHandle_);

            // One struct, initialised before the loop and overwritten for each index.
            var reqTarget = new BackendHttpRequestTarget();
            BackendInterface.initHttpRequestTarget(ref reqTarget);

            List<RequestTargetModel> items = new List<RequestTargetModel>();
            for (int i = 0; i < count; i++)
            {
                // The same branch order as the count above, so entry i belongs to the set that was
                // counted.
                if (hostFilterSet && reqTargetFilterSet)
                    BackendInterface.backendGetHttpRequestTargetsFilteredByHostAndReqTargetAt(backendHandle_, ref reqTarget, filterTextHost_, filterTextReqTarget_, i);
                else if (hostFilterSet)
                    BackendInterface.backendGetHttpRequestTargetsFilteredByHostAt(backendHandle_, ref reqTarget, filterTextHost_, i);
                else if (reqTargetFilterSet)
                    BackendInterface.backendGetHttpRequestTargetsFilteredByReqTargetAt(backendHandle_, ref reqTarget, filterTextReqTarget_, i);
                else
                    BackendInterface.backendGetHttpRequestTargetsAt(backendHandle_, ref reqTarget, i);

                // Copied into a new model because reqTarget is overwritten on the next iteration.
                items.Add(new RequestTargetModel { Host = reqTarget.hostHeaderVal, RequestTarget = reqTarget.requestTarget, Count = reqTarget.count });
            }
            return items;
        }

        protected override bool enableSubNaviButtons()
        {
            return true;
        }

        protected override uint subNaviButtonCount()
        {
            // Must match the cases in subNaviButtonTitle and subNaviButtonClicked (indices 0 and
            // 1).
            return 2;
        }

        protected override string subNaviButtonTitle(uint index)
        {
            switch (index)
            {
                case 0: return "Filter Host from ScratchSpace";
                case 1: return "Filter Request Target from ScratchSpace";
            }
            return "";
        }

        protected override void subNaviButtonClicked(uint index)
        {
            switch (index)
            {
                // The main window handles this and can apply the text through setFilterTextHost or
                // setFilterTextReqTarget.
                case 0: mainWindow_.clickedHttpReqTargetsFilterHostFromScratchSpace(); break;
                case 1: mainWindow_.clickedHttpReqTargetsFilterReqTargetFromScratchSpace(); break;
            }
        }

        /// <summary>
        /// One row: host header value, request target and count.
        /// </summary>
        private class RequestTargetModel
        {
            public string Host { get; set; }
            public string RequestTarget { get; set; }
            public uint Count { get; set; }
        }
    }
}
