using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using BELVIVEL.Common;
using BELVIVEL.Controls;
using SubscriptionUI.ClassObjects;
using SubscriptionUI.Dialogs;
using SubscriptionUI.Events;
using SubscriptionUI.Interfaces;


namespace SubscriptionUI.Controls
{
    /// <summary>
    /// Interaction logic for EnterSerialControl.xaml
    /// </summary>
    public partial class EnterSerialControl : WizardBaseControl, IWizardControl, INotifyPropertyChanged
    {
#region Member Variables

        /// <summary>
        /// Regular expression to validate serial numbers.
        /// </summary>
        private string m_SerialRegex = "^([A-Z0-9]{4}-?){2}[A-Z0-9]{4,5}(-?[A-Z0-9]{4}){3,4}$";

#endregion // Member Variables

#region Constructor / Initialization

        /// <summary>
        /// szSupportUrl must not be null because its Length is read; an empty string selects the
        /// built-in support address.
        /// </summary>
        public EnterSerialControl(string szSupportUrl)
        {
            // Initialize the UI/xaml.
            InitializeComponent();

            // Set the form's control as the data context for the form so that
            // bound textblocks and labels pick up the control's public property
            // values.  Must call this on MainWindow's context or nothing will work.
            DataContext = this;

            // Use our URL or use the hard-coded one.
            if (szSupportUrl.Length > 0)
            {
                UrlSupport = szSupportUrl;
            }
            else
            {
                UrlSupport = "http://www.vendor.example/support";
            }

            // Background priority lets the form render before the delegate gets called.
            Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(() =>
                    {
                        inputSerial.Focus();
                    }
                )
            );
        }

#endregion // Constructor / Initialization

#region Event Declarations
        
        public event EventHandler<WizardEventArgs> WizardEvent;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

#endregion // Event Declarations

        /// <summary>
        /// Url used for the "Customer Support" link.
        /// </summary>
        public string UrlSupport
        {
            // Set non-empty by the constructor; linkSupport_RequestNavigate falls back only if it
            // is later emptied.
            get;
            set;
        }

#region Public Properties

        /// <summary>
        /// The text used to title/caption the form.
        /// </summary>
        public string ControlTitle
        {
            get
            {
                return SubscriptionUI.Properties.Resources.IDS_COMPLETE_ACTIVATION;
            }
        }

        /// <summary>
        /// Text used for naming the button.
        /// </summary>
        public string ButtonText
        {
            get
            {
                return SubscriptionUI.Properties.Resources.IDS_CONTINUE;
            }
        }

#endregion // Public Properties

#region Public Methods

        /// <summary>
        /// Checks the serial format synchronously, then runs the subscription calls on a
        /// BackgroundWorker; either way the outcome reaches the wizard through
        /// RaiseValidationCompleteEvent.
        /// </summary>
        public void BeginValidate()
        {
            // ===================================
            // Get the serial number from the form
            // ===================================
            TextBox oTextBox = inputSerial as TextBox;
            // Trimmed because the pattern is anchored with ^ and $. It accepts two 4-character
            // groups, one of 4 or 5, then 3 or 4 of 4, each dash optional and case ignored:
            // ABCD-EFGH-IJKL-MNOP-QRST-UVWX and abcdefghijklmnopqrstuvwx both match.
            string szSerialNumber = oTextBox.Text.Trim();

            // ====================================================
            // At least validate the serial with a regular expression.
            // ====================================================
            Match oSerialValidation = Regex.Match(
                szSerialNumber,
                m_SerialRegex,
                RegexOptions.IgnoreCase
            );

            #region Serial Numbner Regular Expression Validation

            // Create an instance to return to the main wizard control
            // host window/class.
            InputValidationResult oInputValidationResult = new InputValidationResult()
            {
                IsSubscriber = false
            };

            // Valid serials always pass (regardless of whether it's activated or not!)
            if (!oSerialValidation.Success)
            {
                // Format failures never reach the background step: no busy dialog or wait cursor,
                // and the event fires at once with IsValid and IsSubscriber false.
                oInputValidationResult.IsValid = false;
                oInputValidationResult.Message = SubscriptionUI.Properties.Resources.IDS_INVALID_SERIAL;

                // Change the serial number TextBox to reflect the error
                inputSerial.BorderBrush = new SolidColorBrush(Colors.Red);
                Globals.FocusElement(inputSerial);

                InputErrorMessage = oInputValidationResult.Message;
                // InputErrorMessage is an auto-property, so bindings update only after this
                // notification.
                NotifyPropertyChanged("InputErrorMessage");

                // Raise an event to notify the calling parent that
                // the credentials have passed or failed.
                RaiseValidationCompleteEvent(oInputValidationResult);

                return;
            }

            #endregion

            // ==================================================================
            // Start the process in a background task since it will take a while.
            // ==================================================================

            // Show a window with the big ball of light while we're working this out!
            ShowBusyIndicator();
            // HideBusyIndicator resets this cursor when the worker completes.
            Mouse.OverrideCursor = Cursors.Wait;

            // Kick off checking the serial number in a background thread.
            BackgroundWorker oStartBackgroundWork = new BackgroundWorker();
            // A new worker per call; both handlers are attached before RunWorkerAsync so
            // completion can't be missed. The serial goes in as the argument because the worker
            // thread must not read the TextBox.
            oStartBackgroundWork.DoWork += new DoWorkEventHandler(DoWorkInBackground);
            oStartBackgroundWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkCompleted);
            oStartBackgroundWork.RunWorkerAsync(szSerialNumber);
        }

        /// <summary>
        /// Runs on a worker thread, so it must not touch UI elements. Each call runs only if the
        /// previous one returned S_OK, so Result keeps the first non-S_OK code. Exceptions are
        /// logged and not rethrown.
        /// </summary>
        private void DoWorkInBackground(object sender, DoWorkEventArgs oDoWorkEventArgs)
        {
            try
            {
                // ===================
                // Pull the arguments
                // ===================
                string szSerialNumber = oDoWorkEventArgs.Argument as string;
            
                // ==========================
                // Create the return object
                // ==========================
                InputValidationResult oInputValidationResult = new InputValidationResult();

                // Naming nomenclature is as follows:
                // DPSIS    - DoPlatformSubscriptionIsSubscriber
                // SAU      - SetAccountUsernameAndPassword
                // SS       - SetSerial
                // UCSD     - UpdateConfigurationWithSubscriptionData
                // SNC      - SaveNewConfiguration
                // SD       - StartDaemonNoHangForever
                // DMSOR    - DeleteMessageSendQueueOnRestart
                // MCA      - ManuallyActivateClient

                // Set the serial as a method to determine what type of subscriber this is.
                oInputValidationResult.Result = (SubscriptionResult)AsriopInterop.SS(szSerialNumber);

                if (oInputValidationResult.Result == SubscriptionResult.S_OK)
                {
                    // Update the configuration file's subscription information as well as the
                    // number of activations in the configuration, but do not save the configuration.
                    oInputValidationResult.Result = (SubscriptionResult)AsriopInterop.UCSD();

                    if (oInputValidationResult.Result == SubscriptionResult.S_OK)
                    {
                        // Save the configuration to the disk (client.conf).
                        oInputValidationResult.Result = (SubscriptionResult)AsriopInterop.SNC();

                        if (oInputValidationResult.Result == SubscriptionResult.S_OK)
                        {
                            // Get the serial number data in order to read the subscription flag and number of managed computers available.
                            INTEROP_SERIALNUMBERDATA oSerialNumberData = new INTEROP_SERIALNUMBERDATA();
                            // Reached only after SNC succeeds, so DataManager counts change only
                            // on full success. A negative count makes Convert.ToUInt32 throw
                            // OverflowException, which the catch below logs. DataManager's setters
                            // take its lock, so writing from this thread is allowed.
                            AsriopInterop.GSND(ref oSerialNumberData);

                            // # of days the serial is valid.
                            DataManager.Instance.SubscriptionDaysRemaining = Convert.ToUInt32(oSerialNumberData.nSubDaysLeft);

                            // # of machines the subscription is valid for.
                            DataManager.Instance.PCLicensesAvailable = Convert.ToUInt32(oSerialNumberData.nMaxActivations);
                        }
                    }
                }

                // Handed to BackgroundWorkCompleted through RunWorkerCompletedEventArgs.Result.
                oDoWorkEventArgs.Result = oInputValidationResult;
            }
            catch (Exception oException)
            {
                Trace.TraceError("DoWorkInBackground() caught an exception!");
                Trace.TraceError(oException.Message);
                if (oException.InnerException != null)
                {
                    Trace.TraceError(oException.InnerException.Message);
                }
            }
        }

        /// <summary>
        /// Called on the UI thread by BackgroundWorkCompleted. S_OK, S_ALREADY_INITIALIZED and
        /// HR_SC_NO_SERVER count as valid; every other code fails.
        /// </summary>
        protected override void ProcessValidationResults(InputValidationResult oInputValidationResult)
        {
            #region Process Validation Results

            // ==============================
            // Review the validation (result)
            // ==============================
            if (oInputValidationResult.Result == SubscriptionResult.S_OK)
            {
                // Serial passed validation and all transactions went through fine.
                oInputValidationResult.IsValid = true;
            }
            else if (oInputValidationResult.Result == SubscriptionResult.S_ALREADY_INITIALIZED)
            {
                // It's already active/initialized, let it pass through.
                oInputValidationResult.IsValid = true;
            }
            else if (oInputValidationResult.Result == SubscriptionResult.HR_SC_NO_SERVER)
            {
                // A network connectivity issue flagged an error; the serial is still accepted.
                oInputValidationResult.IsValid = true;
                // The message is shown even though the result counts as valid.
                oInputValidationResult.Message = SubscriptionUI.Properties.Resources.IDS_NO_SERVER;
                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");
            }
            else
            {
                oInputValidationResult.IsValid = false;
                oInputValidationResult.Message = SubscriptionUI.Properties.Resources.IDS_INVALID_SERIAL;

                // Change the serial number TextBox to reflect the error
                inputSerial.BorderBrush = new SolidColorBrush(Colors.Red);
                Globals.FocusElement(inputSerial);

                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");
            }

            #endregion // Process Validation Results

            // Raise an event to notify the calling parent that
            // the credentials have passed or failed.
            RaiseValidationCompleteEvent(oInputValidationResult);
        }

        /// <summary>
        /// sender must be a RoundedTextBox. ClearValue drops the red brush set on failure so the
        /// style's border returns, rather than setting another colour.
        /// </summary>
        private void inputSerial_TextChanged(object sender, TextChangedEventArgs e)
        {
            RoundedTextBox oRoundedTextBox = sender as RoundedTextBox;
            oRoundedTextBox.ClearValue(RoundedTextBox.BorderBrushProperty);
            InputErrorMessage = string.Empty;
            NotifyPropertyChanged("InputErrorMessage");
        }

#endregion // Public Methods

        /// <summary>
        /// Auto-property: every assignment must be followed by
        /// NotifyPropertyChanged("InputErrorMessage") for the UI to update.
        /// </summary>
        public string InputErrorMessage
        {
            get;
            set;
        }

        private void linkSupport_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            string szWebSite = "http://www.vendor.example/support";

            // False only if UrlSupport was set empty after construction.
            if (UrlSupport.Length > 0)
            {
                szWebSite = UrlSupport;
            }

            // Passed to Process.Start so the system opens the address.
            Process.Start(new ProcessStartInfo(szWebSite));
            e.Handled = true;
        }
    }
}
