/*
 * Singleton view model behind the devices panel. Load first shows the device list cached in the
 * "DeviceList" global property, then asks the server for fresh data, starts a 60-second refresh
 * timer and builds the add-device browser window in advance. Refresh lets at most one server check
 * run per 59 seconds and none while another is in progress; it runs a DevicesRetriever, and
 * DevicesRetrieved parses the reply on the UI dispatcher and caches it if it is valid. The reply
 * is '~'-separated records of the form name|state|machineId, and the list is always padded to five
 * tiles, with the count of real devices feeding the license text.
 */
namespace MainUI
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Diagnostics;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using BELVIVEL;
    using BELVIVEL.Common;
    using BELVIVEL.Controls;
    using WPFData;

    public class DevicesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created when the type initializes, so the private constructor, and with it Load, runs on
        /// first use of the class.
        /// </summary>
        public static DevicesViewModel Instance = new DevicesViewModel();
        private DispatcherTimer refreshTimer = new DispatcherTimer();
        /// <summary>
        /// Set by Refresh and cleared at the end of DevicesRetrieved, so overlapping server
        /// requests are not started.
        /// </summary>
        private bool currentlyRefreshing = false;
        /// <summary>
        /// Static and starts at DateTime.MinValue, so the first Refresh always passes the time
        /// check.
        /// </summary>
        private static DateTime lastServerCheck;
        /// <summary>
        /// Starts from ProgramData but is overwritten by ParseDeviceList with the number of parsed
        /// devices, at most five.
        /// </summary>
        private int currentActivations = ProgramData.Current.CurrentActivations;
        private BrowserWindow addDeviceWindow = null;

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

        #region Property Notification

        private Visibility devicesVisibility;
        public Visibility DevicesVisibility
        {
            get
            {
                return devicesVisibility;
            }
            set
            {
                // Each setter here returns early on an unchanged value, so bindings are only
                // notified of real changes.
                if (devicesVisibility == value)
                {
                    return;
                }

                devicesVisibility = value;
                OnPropertyChanged("DevicesVisibility");
            }
        }

        private string headerText;
        public string HeaderText
        {
            get
            {
                return headerText;
            }
            set
            {
                if (String.Equals(headerText, value))
                {
                    return;
                }

                headerText = value;
                OnPropertyChanged("HeaderText");
            }
        }

        private Visibility refreshLinkVisibility;
        public Visibility RefreshLinkVisibility
        {
            get
            {
                return refreshLinkVisibility;
            }
            set
            {
                if (refreshLinkVisibility == value)
                {
                    return;
                }

                refreshLinkVisibility = value;
                OnPropertyChanged("RefreshLinkVisibility");
            }
        }

        private string licensesAvailable;
        public string LicensesAvailable
        {
            get
            {
                return licensesAvailable;
            }
            set
            {
                if (String.Equals(licensesAvailable, value))
                {
                    return;
                }
                licensesAvailable = value;
                OnPropertyChanged("LicensesAvailable");
            }
        }

        private ObservableCollection<Device> userDevices;
        public ObservableCollection<Device> UserDevices
        {
            get
            {
                return userDevices;
            }
            set
            {
                // This is a reference comparison, and ParseDeviceList always assigns a new
                // collection, so each parse notifies the view.
                if (userDevices == value)
                {
                    return;
                }

                userDevices = value;
                OnPropertyChanged("UserDevices");
            }
        }

        #endregion

        private DevicesViewModel()
        {
            DevicesVisibility = Visibility.Collapsed;
            Load();
        }

        public void Load()
        {
            string loadedDeviceStats = "";

            //Find the last device list pulled from the server
            using (CPropMgrProxy pm = new CPropMgrProxy())
            {
                pm.Open("GlobalProperties", 1);
                pm.GetString("DeviceList", ref loadedDeviceStats);
            }

            //Parse device list
            if (!String.IsNullOrEmpty(loadedDeviceStats))
            {
                // The list becomes visible only if at least one record parsed, though
                // ParseDeviceList replaces the header and tiles either way.
                if (ParseDeviceList(loadedDeviceStats))
                {
                    DevicesVisibility = Visibility.Visible;
                }
            }
            else
            {
                // With no cached list, a loading header is shown and the refresh link stays hidden
                // until the server answers.
                HeaderText = Global.LoadString("IDS_LOADING_DEVICES");
                RefreshLinkVisibility = Visibility.Collapsed;
            }

            //Go to server to get any new device info
            UpdateActivationInfo();
            // This call records lastServerCheck, so the DoPeriodicRefresh(true) just below falls
            // inside the 59-second window and does not send a second request.
            Refresh();

            //Start refreshing
            refreshTimer.Tick += new EventHandler(OnRefreshTimer);
            // The 59-second throttle in Refresh is just under this interval, so a tick that fires
            // slightly early still gets through.
            refreshTimer.Interval = TimeSpan.FromSeconds(60);
            DoPeriodicRefresh(true);

            //Create add device window
            CreateAddDeviceWindow();
        }

        private void CreateAddDeviceWindow()
        {
            try
            {
                String sUrl = Url.GetUrl("AddDevice", "https://softwarevendor.example/addDeviceSoftware");
                sUrl += String.Format("?name={0}&serial={1}", ProgramData.Current.ProductName, ProgramData.Current.SerialNumber);

                // The window is built once here and reused by ShowAddDevice.
                addDeviceWindow = new BrowserWindow(new Size(534, 390), true);
                addDeviceWindow.Title = Global.LoadString("IDS_ADD_DEVICE");
                addDeviceWindow.Icon = Global.LoadImage("Images/PlusIcon.png");
                addDeviceWindow.Navigate(new Uri(sUrl));
            }
            catch (Exception ex)
            {
                // Failures are only traced. If the exception came before the window was assigned,
                // addDeviceWindow stays null and ShowAddDevice tries again.
                Trace.TraceError(ex.Message);
            }
        }

        public void ShowAddDevice()
        {
            try
            {
                if (addDeviceWindow == null)
                {
                    CreateAddDeviceWindow();
                }
                addDeviceWindow.Display();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }

        public void UpdateActivationInfo()
        {
            if (ProgramData.Current.IsAuthenticated)
            {
                // Example: with MaxActivations 5 and currentActivations 2, the format arguments
                // are 2 installed and 3 available.
                int availableAuthentications = ProgramData.Current.MaxActivations - currentActivations;

                // The singular resource string is used only when exactly one device is installed.
                if (1 == currentActivations)
                {
                    LicensesAvailable = String.Format(Global.LoadString("IDS_LICENSE_INSTALLED_AVAILABLE"), currentActivations, availableAuthentications);
                }
                else
                {
                    LicensesAvailable = String.Format(Global.LoadString("IDS_LICENSES_INSTALLED_AVAILABLE"), currentActivations, availableAuthentications);
                }
            }
        }

        public void Refresh(bool bGetUpdatedSerialData = false)
        {
            // Example: with the last check at 10:00:00, a call at 10:00:30 is skipped and only
            // clears the cursor, while a call at 10:01:00 goes ahead.
            if (!currentlyRefreshing && (DateTime.Now > lastServerCheck.AddSeconds(59)))
            {
                currentlyRefreshing = true;
                lastServerCheck = DateTime.Now;

                if (bGetUpdatedSerialData)
                {
                    // The serial-data reload runs alongside the device request, and when it
                    // finishes the license text is recomputed.
                    BackgroundWorker getSerialData = new BackgroundWorker();
                    getSerialData.DoWork += new DoWorkEventHandler(DoBackgroundWork);
                    getSerialData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnBackgroundWorkCompleted);
                    getSerialData.RunWorkerAsync();
                }

                DevicesRetriever dr = new DevicesRetriever();
                dr.GetDevices(DevicesRetrieved);
            }
            else
                Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Passing false only stops the timer; a request already in flight still completes and
        /// updates the list.
        /// </summary>
        public void DoPeriodicRefresh(bool bDoPeriodicRefresh = true)
        {
            if (bDoPeriodicRefresh)
            {
                // Refreshes at once when the panel is shown, still subject to the throttle in
                // Refresh.
                Refresh(false);
                if (!refreshTimer.IsEnabled)
                {
                    refreshTimer.Start();
                }
            }
            else
            {
                if (refreshTimer.IsEnabled)
                {
                    refreshTimer.Stop();
                }
            }
        }

        void OnRefreshTimer(object sender, EventArgs e)
        {
            Refresh(false);
        }

        public void DoBackgroundWork(object sender, DoWorkEventArgs args)
        {
            // Runs on the worker thread.
            ProgramData.RefreshSerialNumberData();
        }

        public void OnBackgroundWorkCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            // BackgroundWorker raises RunWorkerCompleted on the thread that started it, which is
            // the UI thread when started from there.
            UpdateActivationInfo();
        }

        /// <summary>
        /// Called on DevicesRetriever's worker thread. Dispatcher.Invoke waits for the UI update,
        /// so currentActivations already holds the new count when UpdateActivationInfo runs below.
        /// </summary>
        private void DevicesRetrieved(string retrievedDevices)
        {
            //Update UI
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (IsValidDeviceList(retrievedDevices))
                {
                    if (ParseDeviceList(retrievedDevices))
                    {
                        DevicesVisibility = Visibility.Visible;
                        using (CPropMgrProxy pm = new CPropMgrProxy())
                        {
                            pm.Open("GlobalProperties", 1);
                            pm.SetString("DeviceList", retrievedDevices);
                        }
                    }
                }
                else
                {
                    // A failed fetch only changes the header if no list has ever been shown;
                    // otherwise the previous tiles stay.
                    if (null == UserDevices)
                    {
                        HeaderText = Global.LoadString("IDS_CONNECT_TO_INTERNET");
                        RefreshLinkVisibility = Visibility.Visible;            
                    }
                }
                Mouse.OverrideCursor = null;
            }));

            //Show updated activation info, too
            UpdateActivationInfo();
            // Cleared even after an invalid reply, so the next tick or button press can try again.
            currentlyRefreshing = false;
        }

        /// <summary>
        /// Rejects empty replies and any reply containing "!DOCTYPE" in any letter case, which
        /// would be an HTML page rather than a device list.
        /// </summary>
        public bool IsValidDeviceList(string deviceList)
        {
            bool validDeviceList = false;
            if (!string.IsNullOrEmpty(deviceList) && (deviceList.IndexOf("!DOCTYPE", StringComparison.OrdinalIgnoreCase) == -1))
            {
                validDeviceList = true;
            }

            return validDeviceList;
        }

        /// <summary>
        /// Example: "PC1|online|a~PC2|offline|b~junk" gives two devices, skips "junk", adds three
        /// placeholders, sets currentActivations to 2 and returns true. With no valid record it
        /// returns false but still resets the header and shows five placeholders.
        /// </summary>
        public bool ParseDeviceList(string deviceList)
        {
            //Return false if deviceList data is erroneous
            bool bResult = false;

            HeaderText = Global.LoadString("IDS_DASHBOARD_HEADER");
            RefreshLinkVisibility = Visibility.Visible;

            UserDevices = new ObservableCollection<Device>();

            string[] deviceListStrings = deviceList.Split('~');
            foreach (string deviceStr in deviceListStrings)
            {
                Device device = ParseDeviceInfo(deviceStr);
                if (null != device)
                {
                    UserDevices.Add(device);
                    bResult = true;
                }

                // Checked after each record, so at most five real devices are kept and any further
                // records are ignored.
                if (5 == UserDevices.Count)
                {
                    break;
                }
            }

            //set accurate current activations
            currentActivations = UserDevices.Count;

            //add places holders
            while (5 > UserDevices.Count)
            {
                UserDevices.Add(new Device());
            }

            return bResult;
        }

        public Device ParseDeviceInfo(string deviceInfo)
        {
            Device device = null;

            // A record needs exactly three '|' fields; any other count returns null and the record
            // is skipped.
            string[] info = deviceInfo.Split('|');
            if (3 == info.Length)
            {
                DeviceState state = DeviceState.None;
                // The match ignores case, so "Out-Of-Date" maps to UpdateNeeded. Unknown state
                // text stays None, which shows the add-device label but keeps the machine id, so
                // clicking that tile opens the login page.
                switch (info[1].ToLower())
                {
                    case "online":
                        state = DeviceState.Online;
                        break;

                    case "offline":
                        state = DeviceState.Offline;
                        break;

                    case "out-of-date":
                        state = DeviceState.UpdateNeeded;
                        break;

                    case "pending":
                        state = DeviceState.Pending;
                        break;
                }

                device = new Device(info[0], state, info[2]);
            }

            return device;
        }

        /// <summary>
        /// Scans the tiles and stops at the first one in Pending state.
        /// </summary>
        private bool AreAnyDevicesPending()
        {
            bool bAreAnyDevicesPending = false;

            foreach (Device device in UserDevices)
            {
                if (DeviceState.Pending == device.State)
                {
                    bAreAnyDevicesPending = true;
                    break;
                }

            }

            return bAreAnyDevicesPending;
        }
    }
}
