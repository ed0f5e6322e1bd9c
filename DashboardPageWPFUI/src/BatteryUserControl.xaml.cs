/*
 * WPF user control whose refresh calls the shared BatteryInfo.DataInstance to update battery data,
 * but only while the control is visible.
 */
using DashboardData;
using System.Windows;
using System.Windows.Controls;

namespace DashboardPageWPFUI.Controls
{
    public partial class BatteryUserControl : UserControl
    {
        public BatteryUserControl()
        {
            InitializeComponent();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateData();
        }

        public void UpdateData()
        {
            if (!IsVisible)
            {
                return;
            }

            // The update runs on a thread-pool task, so this method returns without waiting for it
            // to finish.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                BatteryInfo.DataInstance.UpdateData();
            });
        }
    }
}
