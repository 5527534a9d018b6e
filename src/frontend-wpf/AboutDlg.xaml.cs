/*
 * Shows frontend, backend and core version strings on a navigation page. Callers store each string
 * with its setter and then call initialize(), which copies them into the labels. A string set
 * after initialize() is not shown unless initialize() runs again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace frontend_wpf
{
    /// <summary>
    /// Interaction logic for AboutDlg.xaml
    /// </summary>
    public partial class AboutDlg : PageFunction<uint>
    {
        /// <summary>
        /// Stays null until its setter is called, and initialize() leaves a label's existing
        /// content in place for a null string.
        /// </summary>
        string frontendVersionString_;
        string backendVersionString_;
        string coreVersionString_;
        
        public AboutDlg()
        {
            InitializeComponent();
        }

        internal void setFrontendVersionString(string frontendVersionString)
        {
            frontendVersionString_ = frontendVersionString;
        }
        internal void setBackendVersionString(string backendVersionString)
        {
            backendVersionString_ = backendVersionString;
        }
        internal void setCoreVersionString(string coreVersionString)
        {
            coreVersionString_ = coreVersionString;
        }
        internal void initialize()
        {
            if (frontendVersionString_ != null) labelFrontendVersionValue.Content = frontendVersionString_;
            if (backendVersionString_ != null) labelBackendVersionValue.Content = backendVersionString_;
            if (coreVersionString_ != null) labelCoreVersionValue.Content = coreVersionString_;
        }
    }
}
