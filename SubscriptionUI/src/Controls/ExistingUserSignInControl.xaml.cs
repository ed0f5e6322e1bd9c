/*
 * Signs an existing subscriber in as a wizard step, using the address EnterEmailControl saved in
 * DataManager and the password typed here. BeginValidate rejects passwords shorter than six
 * characters at once. Otherwise a BackgroundWorker calls AsriopInterop.RG and, only on success,
 * AsriopInterop.GSND, copying days left and the activation limit into DataManager.
 * ProcessValidationResults maps each SubscriptionResult to validity, fatality and a message, marks
 * the password box when the input is rejected, and then raises the completion event. The
 * change-email and forgot-password links are forwarded through WizardEvent.
 */
namespace SubscriptionUI.Controls
{
    using System.ComponentModel;
    using SubscriptionUI.Interfaces;
    using System.Windows.Media;
    using System;
    using BELVIVEL.Common;
    using SubscriptionUI.ClassObjects;
    using SubscriptionUI.Events;
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;

    public partial class ExistingUserSignInControl : WizardBaseControl, IWizardControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String property)
        {
            // Copied to a local so an unsubscribe between the check and the call cannot leave a
            // null delegate.
            PropertyChangedEventHandler temp = this.PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(property));
            }
        }

        #region Constructors

        public ExistingUserSignInControl()
        {
            InitializeComponent();

            // Bindings without their own source resolve against this control. InputErrorMessage
            // changes are announced by hand because it is an auto-property.
            DataContext = this;
            // Set the focus on the password box as soon as the control is loaded.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                inputPassword.Focus();
            }));
        }

        #endregion Constructors

        #region Member Variables

        /// <summary>
        /// Captured on the UI thread in BeginValidate, because the PasswordBox may only be read
        /// there; the worker reads this field instead of the control.
        /// </summary>
        private string m_password;

        #endregion Member Variables

        #region Properties

        #region IWizardControl Members

        public event EventHandler<WizardEventArgs> WizardEvent;

        public string ControlTitle
        {
            get { return Properties.Resources.IDS_SIGN_IN_TO_ACCOUNT; }
        }

        public string ButtonText
        {
            get { return Properties.Resources.IDS_SIGN_IN; }
        }

        #endregion IWizardControl Members

        #endregion Properties

        #region Event Handlers

        private void linkChangeEmail_Click(object sender, RoutedEventArgs e)
        {
            // Inform the parent wizard control that the user clicked the Change Email link.
            if (WizardEvent != null)
            {
                // With no handler attached, the click does nothing.
                WizardEvent(this, new WizardEventArgs(WizardEventType.ChangeEmailEvent));
            }
        }

        private void linkForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            // Inform the parent wizard control that the user clicked the Forgot Passsword link.
            if (WizardEvent != null)
            {
                WizardEvent(this, new WizardEventArgs(WizardEventType.ForgotPasswordEvent));
            }
        }

        #endregion Event Handlers

        #region Methods

        public void BeginValidate()
        {
            this.m_password = inputPassword.Password;

            // validate input
            InputValidationResult oInputValidationResult = new InputValidationResult();
            // Length is the only local check. A five-character password such as abc12 stops here,
            // and so does an empty box at length 0, while any password of six or more characters
            // goes on to the background call.
            if (this.m_password.Length < 6)
            {
                oInputValidationResult.IsValid = false;
                InputErrorMessage = Properties.Resources.IDS_INVALID_PASSWORD_INPUT;
                oInputValidationResult.Message = this.InputErrorMessage;
                this.NotifyPropertyChanged("InputErrorMessage");

                
                Globals.FocusElement(inputPassword);

                // to be use on the TextInput Error
                inputPassword.Tag="Validated";
                // Both the red border and the Tag marker stay until inputPassword_PasswordChanged
                // resets them on the next keystroke.
                inputPassword.BorderBrush = new SolidColorBrush(Colors.Red);
                RaiseValidationCompleteEvent(oInputValidationResult);
            }
            else
            {
                ShowBusyIndicator();

                BackgroundWorker oBackgroundWorker = new BackgroundWorker();

                oBackgroundWorker.DoWork += new DoWorkEventHandler(DoWorkInBackground);
                oBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkCompleted);
                // No argument is passed; the worker reads m_password and the saved email address
                // instead.
                oBackgroundWorker.RunWorkerAsync();
            }

        }

        private void DoWorkInBackground(Object sender, DoWorkEventArgs oDoWorkEventArgs)
        {
            try
            {
                INTEROP_REGISTRATIONDATA oINTEROP_REGISTRATIONDATA = new INTEROP_REGISTRATIONDATA();

                // EnterEmailControl sets this from the address the user entered.
                oINTEROP_REGISTRATIONDATA.sEmail = DataManager.Instance.SubscriberEmailAddress;
                oINTEROP_REGISTRATIONDATA.sPassword = this.m_password;

                InputValidationResult oInputValidationResult = new InputValidationResult();

                // Passed by ref, so RG works on this same struct rather than a copy.
                oInputValidationResult.Result = (SubscriptionResult)AsriopInterop.RG(ref oINTEROP_REGISTRATIONDATA);
                // Only a successful sign-in marks the result valid and a subscriber and fetches
                // serial-number data. Any other code leaves IsValid and IsSubscriber at the new
                // object's defaults.
                if (oInputValidationResult.Result == SubscriptionResult.SubscriptionResult_OK)
                {
                    oInputValidationResult.IsValid = true;
                    oInputValidationResult.IsSubscriber = true;
                    INTEROP_SERIALNUMBERDATA oINTEROP_SERIALNUMBERDATA = new INTEROP_SERIALNUMBERDATA();

                    AsriopInterop.GSND(ref oINTEROP_SERIALNUMBERDATA);

                    // Both values are cast to uint and kept on the shared DataManager instance.
                    DataManager.Instance.SubscriptionDaysRemaining = (uint)oINTEROP_SERIALNUMBERDATA.nSubDaysLeft;
                    DataManager.Instance.PCLicensesAvailable = (uint)oINTEROP_SERIALNUMBERDATA.nMaxActivations;
               

                }

               
                oDoWorkEventArgs.Result = oInputValidationResult;

            }
            catch (Exception exception)
            {
                Trace.TraceError("DoWorkInBackground() caught an exception!");
                Trace.TraceError(exception.Message);

                if (exception.InnerException != null)
                {
                    Trace.TraceError(exception.InnerException.Message);
                }
            }
        }

        protected override void ProcessValidationResults(InputValidationResult oInputValidationResult)
        {
            // Success and the two activation states change nothing here. No server, blacklisting,
            // a failed registration and any unlisted code are marked fatal with a message. Invalid
            // email and invalid serial number are shown as a wrong password, and the remaining
            // cases just set IsValid true.
            switch (oInputValidationResult.Result)
            {
                case SubscriptionResult.SubscriptionResult_OK:
                    {
                        // The sign-in was successful.
                    }
                    break;
                // Both activation states share one break and keep whatever flags the result
                // already carries.
                case SubscriptionResult.SubscriptionResult_AlreadyActivated:
                case SubscriptionResult.SubscriptionResult_PendingActivation:
                    break;
                case SubscriptionResult.SubscriptionResult_NoServer:
                    {
                        oInputValidationResult.IsValid = true;
                        oInputValidationResult.IsFatal = true;
                        oInputValidationResult.Message = Properties.Resources.IDS_NO_SERVER;
                    }
                    break;
                case SubscriptionResult.SubscriptionResult_InvalidEmailAddress:
                    {
                        // InvalidSerialNumber below gets the same handling: the wrong-password
                        // message, a red border and focus back on the box.
                        oInputValidationResult.IsValid = false;
                        InputErrorMessage = Properties.Resources.IDS_INVALID_PASSWORD;
                        oInputValidationResult.Message = this.InputErrorMessage;
                        this.NotifyPropertyChanged("InputErrorMessage");

                        inputPassword.BorderBrush = new SolidColorBrush(Colors.Red);
                        Globals.FocusElement(inputPassword);
                    }
                    break;
                case SubscriptionResult.SubscriptionResult_InvalidSerialNumber:
                    {
                        oInputValidationResult.IsValid = false;
                        InputErrorMessage = Properties.Resources.IDS_INVALID_PASSWORD;
                        oInputValidationResult.Message = this.InputErrorMessage;
                        this.NotifyPropertyChanged("InputErrorMessage");

                        inputPassword.BorderBrush = new SolidColorBrush(Colors.Red);
                        Globals.FocusElement(inputPassword);
                    
                    }
                    break;
       
                case SubscriptionResult.SubscriptionResult_PasswordMismatch:
                    {
                       // Password mismatch, expiry and the activation limit are all returned as
                       // valid with no message, so only Result tells them apart.
                       oInputValidationResult.IsValid = true;
                    }
                    break;
                case SubscriptionResult.SubscriptionResult_Expired:
                    {
                        oInputValidationResult.IsValid = true;
                        
                    }
                    break;
                case SubscriptionResult.SubscriptionResult_MaxActivations:
                    {
                        oInputValidationResult.IsValid = true;
                    }
                    break;
                case SubscriptionResult.SubscriptionResult_Blacklisted:
                    {
                        oInputValidationResult.IsValid = true;
                        oInputValidationResult.IsFatal = true;
                        // A blacklisted account gets the same no-server message as a failed
                        // connection.
                        oInputValidationResult.Message = Properties.Resources.IDS_NO_SERVER;

                    }
                    break;
                case SubscriptionResult.SubscriptionResult_UnableToRegister:
                    {
                        oInputValidationResult.IsValid = true;
                        oInputValidationResult.IsFatal = true;
                        oInputValidationResult.Message = Properties.Resources.IDS_REGISTRATION_FAILED;
                    }
                    break;
                default:
                    {
                        // Any code not listed above, including values outside the enum's named
                        // members, is treated as a fatal registration failure.
                        oInputValidationResult.IsValid = true;
                        oInputValidationResult.IsFatal = true;
                        oInputValidationResult.Message = Properties.Resources.IDS_REGISTRATION_FAILED;
                    }
                    break;

            }
            RaiseValidationCompleteEvent(oInputValidationResult);
        }

        #endregion Methods

        #region ERROR VALIDATION

        private void inputPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The border is reset to a fixed brush parsed from a hex string, unlike
            // EnterEmailControl, which clears the local value. The Tag marker from a failed check
            // is removed along with it.
            PasswordBox oPasswordBox = sender as PasswordBox;
            // Reset the border color.
            oPasswordBox.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1A85D5"));
            inputPassword.Tag = null;

            // Hide Error message
            InputErrorMessage = string.Empty;
            // Any edit hides the error before the new password has been checked again.
            this.NotifyPropertyChanged("InputErrorMessage");

        }

        public string InputErrorMessage { get; set; }

        #endregion

    }
}
