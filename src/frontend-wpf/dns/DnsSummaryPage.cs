/*
 * Shows DNS traffic counters as a name/value table on a BaseTablePage and offers three
 * sub-navigation buttons that lead to the DNS name lists. getData reads one statistics struct from
 * the backend and turns a fixed set of its fields into rows. The sub-navigation overrides map
 * button indices 0 to 2 to titles and to MainWindow handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace frontend_wpf
{
    class DnsSummaryPage : BaseTablePage
    {
        public DnsSummaryPage(MainWindow mainWindow, IntPtr backendHandle) : base(mainWindow, backendHandle)
        {
        }

        public override string getWindowTitle()
        {
            return "DNS Summary";
        }

        public override string getTitleText()
        {
            return "DNS Summary";
        }

        /// <summary>
        /// Builds a new list on each call from one backend read, so the rows reflect the counters
        /// as they were at that moment.
        /// </summary>
        protected override IEnumerable getData()
        {
            var stats = new BackendDnsGeneralStats();
            // The struct is initialised before the backend fills it.
            BackendInterface.initDnsGeneralStats(ref stats);
            BackendInterface.backendGetDnsGeneralStats(backendHandle_, ref stats);

            // Rows appear in the order they are added here.
            List<CounterModel> items = new List<CounterModel>();
            items.Add(new CounterModel { Name = "DNS over UDP over IPv4 packets", Value = stats.overUdpOverIpv4PacketCount });
            items.Add(new CounterModel { Name = "DNS over UDP over IPv6 packets", Value = stats.overUdpOverIpv6PacketCount });
            items.Add(new CounterModel { Name = "Query packets", Value = stats.queryPacketCount });
            items.Add(new CounterModel { Name = "Reply packets", Value = stats.replyPacketCount });
            items.Add(new CounterModel { Name = "Replies: no error", Value = stats.replyCountNoErr });
            items.Add(new CounterModel { Name = "Replies: format error", Value = stats.replyCountFormatErr });
            items.Add(new CounterModel { Name = "Replies: server failure", Value = stats.replyCountServerFailure });
            items.Add(new CounterModel { Name = "Replies: name error", Value = stats.replyCountNameErr });
            items.Add(new CounterModel { Name = "Replies: not implemented", Value = stats.replyCountNotImpl });
            items.Add(new CounterModel { Name = "Replies: refused", Value = stats.replyCountRefused });
            return items;
        }

        protected override bool enableSubNaviButtons()
        {
            return true;
        }

        protected override uint subNaviButtonCount()
        {
            // Must match the number of cases in subNaviButtonTitle and subNaviButtonClicked
            // (indices 0 to 2).
            return 3;
        }

        protected override string subNaviButtonTitle(uint index)
        {
            switch (index)
            {
                case 0: return "Queried Names";
                case 1: return "Resolved Names (IPv4)";
                case 2: return "Unresolved Names";
            }
            // Any index outside 0 to 2 gets an empty title.
            return "";
        }

        protected override void subNaviButtonClicked(uint index)
        {
            switch (index)
            {
                case 0: mainWindow_.dnsMenu_clickedQueriedNames(); break;
                case 1: mainWindow_.dnsMenu_clickedResolvedNames(); break;
                case 2: mainWindow_.dnsMenu_clickedUnresolvedNames(); break;
            }
        }

        /// <summary>
        /// One table row: the counter's label and its value.
        /// </summary>
        private class CounterModel
        {
            public string Name { get; set; }
            public uint Value { get; set; }
        }
    }
}
