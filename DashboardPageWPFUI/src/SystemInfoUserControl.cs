namespace DashboardPageWPFUI.Controls
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Management;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    using BELVIVEL.Common;

    /// <summary>
    /// Interaction logic for SystemInfoUserControl.xaml
    /// </summary>
    public partial class SystemInfoUserControl : UserControl
    {
        #region [Fields]

        private BackgroundTask oBackgroundTask;

        #endregion //[Fields]

        #region [Methods]

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemInfoUserControl()
        {
            this.InitializeComponent();

            this.oBackgroundTask = new BackgroundTask();

            // Unloaded is not guaranteed to fire when the application exits, so shutdown is hooked
            // separately to stop the refresh. The handler holds a reference to this control for as
            // long as the dispatcher lives.
            this.Dispatcher.ShutdownStarted += this.Dispatcher_ShutdownStarted_EventHandler;

            return;
        }

        /// <summary>
        /// Called when App Exits
        /// </summary>
        private void Dispatcher_ShutdownStarted_EventHandler(object sender, EventArgs e)
        {
            this.HandleAppShutdownEvent();
        }

        /// <summary>
        /// Called when we are LOADED
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.UpdateData();
        }

        /// <summary>
        /// Called when the user changes to another Page, or this one is no longer needed
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.HandleUnloadEvent();
        }

        /// <summary>
        /// See comment below
        /// </summary>
        private void HandleUnloadEvent()
        {
            // Waits up to 30000 ms (30 seconds) for the refresh to stop, so the UI thread can
            // block for that long when the page closes.
            this.oBackgroundTask.ShutdownBackgroundThreads(true, 30000);
        }

        /// <summary>
        /// When switching Views or Closing App - we must make sure we wait for background tasks to Shut-Down before moving on
        /// </summary>
        private void HandleAppShutdownEvent()
        {
            // Shutdown runs on the same waiting path as unload, so if both fire, the second call
            // also waits on the same task.
            this.oBackgroundTask.ShutdownBackgroundThreads(true, 30000);
        }

        /// <summary>
        /// OUR UPDATE DATA "MAIN" ENTRY FUNCTION
        /// </summary>
        public void UpdateData()
        {
            if (this.oBackgroundTask == null)
            {
                return;
            }

            // Loaded can fire more than once, for example when the page is shown again, so this
            // check keeps at most one refresh running at a time.
            if (this.oBackgroundTask.IsBackgroundTaskRunning())
            { // Don't Re-Start Our Task if its currently running in the background
                return;
            }

            // A control that is loaded but hidden has nothing to show, so no background work is
            // started for it.
            if (this.IsVisible == false)
            {
                return;
            }

            CancellationToken oCancellationToken = this.oBackgroundTask.Tasks_CancellationToken;
            // The token is read once before starting, so the same token both keeps an
            // already-cancelled task from starting and is passed into the data refresh to stop it
            // partway through.
            this.oBackgroundTask.Background_Task = Task.Factory.StartNew(
                () =>
                    {
                        try
                        {
                            Trace.WriteLine("Dashboard UI:SystemInfoUserControl:UpdateData() call DashboardData.UpdateData()...");
                            DashboardData.SystemInfo.DataInstance.UpdateData(oCancellationToken);
                            Trace.WriteLine("Dashboard UI:SystemInfoUserControl:UpdateData() DashboardData.UpdateData() Done.");
                        }
                        catch (OperationCanceledException oOperationCanceledException)
                        {
                            Trace.WriteLine("Dashboard UI:SystemInfoUserControl:UpdateData() oOperationCanceledException msg: " + oOperationCanceledException.Message);
                        }
                    },
                oCancellationToken);

            return;
        }

        /// <summary>
        /// Attempt to launch Power Options CPL file
        /// </summary>
        private void ChangeComputerSleep_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("powercfg.cpl");
        }

        /// <summary>
        /// Attempt to launch Power Options CPL file
        /// </summary>
        private void ChangeDisplaySleep_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("powercfg.cpl");
        }

        private void IP_Button_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(DashboardPageWPFUI.Properties.Resources.IDS_IP_ADDRESS_EXPLANATION);
        }

        private void StartupCommanderHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The path is resolved against the application's base folder, not the process
            // working directory.
            Process.Start(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartupCommander.exe"));
        }

        /// <summary>
        /// We get raised when User Switches Tabs
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Trace.WriteLine(string.Format("Dashboard UI:SystemInfoUserControl:OnIsVisibleChanged() BEGIN ({0}) ({1}) END.", this.IsVisible, this.IsVisible ? "Visible" : "NOT visible"));
        }
        #endregion //[Methods]
    } // End of Class
} // End of Namespace
