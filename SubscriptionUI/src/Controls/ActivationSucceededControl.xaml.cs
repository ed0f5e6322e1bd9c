/*
 * Final wizard page after activation. It is its own binding source, and each time it loads it
 * copies the subscription days left and the license count from the shared DataManager into its own
 * properties. It then raises change notifications so the bound text picks up the new values. The
 * title and button text come from string resources.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SubscriptionUI.ClassObjects;
using SubscriptionUI.Events;
using SubscriptionUI.Interfaces;


namespace SubscriptionUI.Controls
{
    /// <summary>
    /// Interaction logic for ActivationSucceededControl.xaml
    /// </summary>
    public partial class ActivationSucceededControl : UserControl, IWizardControl, INotifyPropertyChanged
    {
#region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires PropertyChanged only when a handler is attached; the name passed must match the
        /// bound property name.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

#endregion // Events

        public ActivationSucceededControl()
        {
            InitializeComponent();
            // Bindings in the markup resolve against this control, for example its
            // SubscriptionDaysRemaining.
            DataContext = this;
        }

#region Event Declarations

        public event EventHandler<WizardEventArgs> WizardEvent;

#endregion // Event Declarations

#region Public Properties

        public string ControlTitle
        {
            get
            {
                return SubscriptionUI.Properties.Resources.IDS_THANK_YOU;
            }
        }

        public string ButtonText
        {
            get
            {
                return SubscriptionUI.Properties.Resources.IDS_DONE;
            }
        }

#endregion // Public Properties

#region Public Methods

        public void BeginValidate()
        {
        }

#endregion // Public Methods

        /// <summary>
        /// Auto-properties raise no notification when set, which is why UserControl_Loaded notifies
        /// after each assignment.
        /// </summary>
        public uint SubscriptionDaysRemaining
        {
            get;
            set;
        }

        public uint ComputersProtected
        {
            get;
            set;
        }

        private void linkAccountUrl_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's Uri is prefixed with an http scheme before the shell opens it, and
            // Handled stops the Hyperlink's own navigation.
            string szUrl = "http://" + e.Uri.ToString();
            Process.Start(new ProcessStartInfo(szUrl));
            e.Handled = true;
        }

        /// <summary>
        /// Runs on every Loaded, so the values are read again from DataManager each time the page
        /// enters the tree; EnterSerialControl's background work stores them there.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SubscriptionDaysRemaining = DataManager.Instance.SubscriptionDaysRemaining;
            NotifyPropertyChanged("SubscriptionDaysRemaining");

            ComputersProtected = DataManager.Instance.PCLicensesAvailable;
            NotifyPropertyChanged("ComputersProtected");
        }
    }
}
