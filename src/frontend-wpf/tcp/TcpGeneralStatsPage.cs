/*
 * Shows TCP counters by reflection. Each public field of the backend statistics struct becomes a
 * row named after the field, except magic and version. The struct is initialised and filled by the
 * backend before it is read, and every remaining field is converted to ulong.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace frontend_wpf
{
    class TcpGeneralStatsPage : BaseTablePage
    {
        public TcpGeneralStatsPage(MainWindow mainWindow, IntPtr backendHandle) : base(mainWindow, backendHandle)
        {
        }

        public override string getWindowTitle()
        {
            return "TCP General Stats";
        }

        public override string getTitleText()
        {
            return "TCP General Stats";
        }

        protected override IEnumerable getData()
        {
            var stats = new BackendTcpGeneralStats();
            BackendInterface.initTcpGeneralStats(ref stats);
            BackendInterface.backendGetTcpGeneralStats(backendHandle_, ref stats);

            List<CounterModel> items = new List<CounterModel>();
            // Adding a field to the struct adds a row without changing this code. The reflection
            // API does not promise any field order.
            foreach (var field in typeof(BackendTcpGeneralStats).GetFields())
            {
                // magic and version are skipped. Every other field must convert to ulong, or
                // Convert.ToUInt64 throws.
                if (field.Name != "magic" && field.Name != "version")
                    items.Add(new CounterModel { Name = field.Name, Value = Convert.ToUInt64(field.GetValue(stats)) });
            }
            return items;
        }

        private class CounterModel
        {
            public string Name { get; set; }
            public ulong Value { get; set; }
        }
    }
}
