/*
 * Shows a no-data view whose reboot button asks for confirmation using localized strings and, on
 * Yes, restarts Windows through the ExitWindows interop wrapper.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BELVIVEL.Common;
using BELVIVEL.Common.Interop;

namespace PCAnalyzerUI
{
    /// <summary>
    /// Interaction logic for NoDataControl.xaml
    /// </summary>
    public partial class NoDataControl : UserControl
    {
        public NoDataControl()
        {
            InitializeComponent();
        }

        private void btnReboot_Click(object sender, RoutedEventArgs e)
        {
            string msg = Globals.GetString("IDS_REBOOT_CONFIRM");
            string caption = Globals.GetString("IDS_MODULE_NAME");
            // Any answer other than Yes, including closing the box, leaves the system running.
            if (MessageBox.Show(msg, caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                BELVIVEL.Common.Interop.System.ExitWindows(ShutdownType.ST_REBOOT);
            }

        }
    }
}
