/*
 * Code-behind for the devices panel, bound to the shared DevicesViewModel singleton. Showing or
 * hiding the panel starts or stops the view model's periodic refresh. The refresh button shows a
 * wait cursor and asks for a refresh that also reloads serial data. Clicking a device tile opens
 * the add-device window for placeholder slots, or a login page in the browser for real devices.
 */
namespace MainUI
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.ComponentModel;

    using BELVIVEL;
    using BELVIVEL.Common;
    using WPFData;
    
    public partial class Devices : UserControl, INotifyPropertyChanged
    {
        public Devices()
        {
            InitializeComponent();
            this.DataContext = DevicesViewModel.Instance;
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnIsVisibleChanged);
        }

        private void OnIsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            DevicesViewModel.Instance.DoPeriodicRefresh(this.IsVisible);
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            // The view model clears this cursor, either at once when a refresh is skipped or after
            // the device list comes back.
            Mouse.OverrideCursor = Cursors.Wait;
            DevicesViewModel.Instance.Refresh(true);
        }

        private void OnDeviceClick(object sender, RoutedEventArgs e)
        {
            Device device = ((Button)sender).Tag as Device;

            // Placeholder tiles made by the parameterless Device constructor have an empty machine
            // id.
            if (string.IsNullOrEmpty(device.MachineId))
            {
                DevicesViewModel.Instance.ShowAddDevice();
            }
            else
            {
                String sUrl = Url.GetUrl("Login", "https://www.softwarevendor.example/login");
                // Both values are URL-escaped, and a null serial number becomes an empty
                // parameter.
                sUrl += String.Format("?serial={0}&mid={1}", Uri.EscapeDataString(ProgramData.Current.SerialNumber ?? ""), Uri.EscapeDataString(device.MachineId));
                // Passing a URL to Process.Start hands it to the system's default handler, usually
                // the browser.
                System.Diagnostics.Process.Start(sUrl);
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
