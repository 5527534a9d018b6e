/*
 * Lists the TCP source or destination ports seen in the traffic. The backend gives a bitmask of
 * 1024 words of 64 bits, and each set bit marks one port. getData scans every word and bit and
 * emits a row for each set bit. The constructor refills the page once its fields are set, because
 * the base class filled it earlier.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace frontend_wpf
{
    class PortsTablePage : BaseTablePage
    {
        public enum eProtocol
        {
            Tcp
        }

        public enum ePortType
        {
            SourcePorts,
            DestPorts
        }

        private eProtocol protocol_;
        private ePortType portType_;

        public PortsTablePage(MainWindow mainWindow, IntPtr backendHandle, eProtocol protocol, ePortType portType)
            : base(mainWindow, backendHandle)
        {
            protocol_ = protocol;
            portType_ = portType;

            // the base class has filled the page before the fields above were set
            Title = getWindowTitle();
            lblTitle.Content = getTitleText();
            dataGrid.ItemsSource = getData();
        }

        public override string getWindowTitle()
        {
            // The enum name is used as text. Example: Tcp with SourcePorts gives "Tcp Source
            // Ports".
            return protocol_ + (portType_ == ePortType.SourcePorts ? " Source Ports" : " Dest Ports");
        }

        public override string getTitleText()
        {
            return getWindowTitle() + " seen";
        }

        protected override IEnumerable getData()
        {
            var listType = (portType_ == ePortType.SourcePorts) ? ePortsListType.sourcePorts : ePortsListType.destPorts;

            List<PortModel> items = new List<PortModel>();
            // 1024 words times 64 bits gives 65536 entries, one per 16-bit port number.
            for (int i = 0; i < 1024; i++)
            {
                UInt64 mask = BackendInterface.backendGetTcpPortsSeenMaskAt(backendHandle_, listType, i);
                for (int b = 0; b < 64; b++)
                {
                    // Bit b of word i is port i*64+b. Example: word 1, bit 16 is port 80. Rows
                    // come out in ascending port order.
                    if ((mask & ((UInt64)1 << b)) != 0)
                        items.Add(new PortModel { Port = i * 64 + b });
                }
            }
            return items;
        }

        private class PortModel
        {
            public int Port { get; set; }
        }
    }
}
