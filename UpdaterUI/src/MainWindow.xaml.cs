/*
 * Runs the updater window. The constructor binds the routed commands, then shows the expired page
 * when the subscription is known to have run out, or else gathers product and antivirus updates
 * and shows the available or up-to-date page. The Update command starts every update and listens
 * to each one's property changes, and once all are final the complete page appears.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELVIVEL.Common;
using UpdaterUI.Pages;
using WPFData;

namespace UpdaterUI
{
    /// <summary>
    /// Hosts the pages and carries out the UpdaterCommands they raise.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The updates the engine lists; the pages bind to it.
        /// </summary>
        public ObservableCollection<Update> Updates { get; } = new ObservableCollection<Update>();

        public MainWindow()
        {
            InitializeComponent();
            Title = Global.LoadString("IDS_TITLE");
            // The spinner stays off until OnUpdate starts a run.
            SpinnerControl.Running = false;

            Url.BindCommandToWindow(this);
            CommandBindings.Add(new CommandBinding(UpdaterCommand.Close, (s, e) => Close()));
            CommandBindings.Add(new CommandBinding(UpdaterCommand.Renew, (s, e) => Url.LaunchWithRefId(UrlType.Renewal, RefId.UpdaterUISubscriptionExpired)));
            CommandBindings.Add(new CommandBinding(UpdaterCommand.Update, OnUpdate));
            CommandBindings.Add(new CommandBinding(UpdaterCommand.Cancel, OnCancel));
            CommandBindings.Add(new CommandBinding(UpdaterCommand.Restart, OnRestart));
            CommandBindings.Add(new CommandBinding(UpdaterCommand.ShowMessage, OnShowMessage));

            // The main program's rule: a known state with no days left is expired. Without the
            // licence module WPFData reads the subscription as expired.
            if (ProgramData.Current.IsSubscriptionStateKnown && ProgramData.Current.SubscriptionDaysLeft <= 0)
            {
                // Returning here leaves Updates empty, so no update is listed or started.
                ShowPage(new SubscriptionExpiredPage(), "IDS_SUBSCRIPTION_EXPIRED");
                return;
            }

            // Product updates come first, then antivirus ones, and the pages see them in that
            // order.
            foreach (Update update in ProductUpdater.Instance.GetUpdates().Concat(AntivirusUpdater.Instance.GetUpdates()))
                Updates.Add(update);

            if (Updates.Count > 0)
                ShowPage(new UpdatesAvailablePage(), "IDS_UPDATES_AVAILABLE");
            else
                ShowPage(new UpToDatePage(), "IDS_UP_TO_DATE");
        }

        private void ShowPage(Page page, string headerId)
        {
            // A page in a Frame does not inherit the window's DataContext.
            page.DataContext = this;
            HeaderControl.Text = Global.LoadString(headerId);
            PageFrame.Navigate(page);
        }

        /// <summary>
        /// Pending and Updating are the only states that can still change.
        /// </summary>
        private static bool IsFinal(UpdateState state)
        {
            return state == UpdateState.Complete || state == UpdateState.Failed || state == UpdateState.Cancelled;
        }

        private void OnUpdate(object sender, ExecutedRoutedEventArgs e)
        {
            ShowPage(new UpdatingPage(), "IDS_UPDATING");
            SpinnerControl.Running = true;

            // Iterates a copy so that changes to Updates during the loop do not break the
            // enumeration.
            foreach (Update update in Updates.ToList())
            {
                // Subscribes before starting, so a state change reported during DoUpdate itself is
                // not missed.
                update.PropertyChanged += OnUpdatePropertyChanged;
                update.DoUpdate();
            }
        }

        /// <summary>
        /// The engine reports through ModifyUpdateState; once every update is final the run is over.
        /// </summary>
        private void OnUpdatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // For example, with states Complete, Updating and Failed, the run is not over. When
            // the second turns Cancelled, every state is final and the code below runs.
            if (e.PropertyName != "CurrentState" || !Updates.All(u => IsFinal(u.CurrentState)))
                return;

            // Unsubscribing stops later changes from showing the complete page again.
            foreach (Update update in Updates)
                update.PropertyChanged -= OnUpdatePropertyChanged;

            SpinnerControl.Running = false;
            ShowPage(new UpdateCompletePage(), "IDS_UPDATE_COMPLETE");
        }

        private void OnCancel(object sender, ExecutedRoutedEventArgs e)
        {
            // The snapshot fixes which updates get cancelled, even though Cancel changes their
            // states.
            foreach (Update update in Updates.Where(u => !IsFinal(u.CurrentState)).ToList())
                update.Cancel();
        }

        private void OnRestart(object sender, ExecutedRoutedEventArgs e)
        {
            Process.Start(Config.MainExePath);
            Close();
        }

        private void OnShowMessage(object sender, ExecutedRoutedEventArgs e)
        {
            Update update = e.Parameter as Update;
            if (update != null)
                MessageBox.Show(this, string.Format(Global.LoadString("IDS_UPDATE_FAILED"), update.Error.ToString("X")), update.Name);
        }
    }
}
