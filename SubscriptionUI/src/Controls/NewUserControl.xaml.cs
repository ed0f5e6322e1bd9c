/*
 * Wizard page that collects a new subscriber's name, confirmed email, password and country, checks
 * them in a fixed order, and then registers the account away from the UI thread. BeginValidate
 * stops at the first failing field: it paints that field red, publishes InputErrorMessage, moves
 * focus there and raises the completion event. If every check passes, it copies the values into
 * the DataManager singleton and starts a BackgroundWorker. DoWorkInBackground reads those values
 * back, calls the interop registration and records the returned subscription data.
 * ProcessValidationResults turns the interop result code into flags and a message. The change
 * handlers clear the red marking as soon as the user edits a field.
 */
namespace SubscriptionUI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using SubscriptionUI.ClassObjects;
    using SubscriptionUI.Events;
    using SubscriptionUI.Interfaces;
    using System.Xml;
    using BELVIVEL.Common;
    using BELVIVEL.Controls;
    using SubscriptionUI.Properties;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for NewUserControl.xaml
    /// </summary>
    public partial class NewUserControl : WizardBaseControl, IWizardControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Needed because InputErrorMessage is an auto-property that raises no notification of its
        /// own.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        string m_EmailRegex = @"^[^@]+@([^@.]+\.)*[^@.]{2,65}$";

        public NewUserControl()
        {
            InitializeComponent();
            // Binding to the control itself lets the XAML bindings resolve to InputErrorMessage
            // and the other members declared here.
            this.DataContext = this;
            // textEmailAddress shows the address already held in DataManager, and BeginValidate
            // requires inputEmail to repeat it exactly.
            textEmailAddress.Text = DataManager.Instance.SubscriberEmailAddress;

            InitializeCountryRegionCombo();

            // Focus is queued on the dispatcher rather than set here, so it runs after the
            // constructor returns and the control can accept input.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(delegate()
            {
                inputFirstName.Focus();
            }));
        }

        private void InitializeCountryRegionCombo()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading the XML fetches no external DTDs or entities.
            doc.XmlResolver = null;
            
            // The path resolves against the application's base folder, not the process's
            // current directory.
            doc.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "countries.xml"));
            // Selects every country element at any depth, in document order, which is the order
            // the combo box shows them in.
            XmlNodeList Nodes = doc.SelectNodes("//country");

            foreach (XmlNode node in Nodes)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = node.InnerText;
                // The whole node is kept in Tag so that BeginValidate can later read its "code"
                // attribute, while the user sees only InnerText.
                item.Tag = node;
                comboCountryRegion.Items.Add(item);

                // Preselects the entry whose text is exactly "United States". If several entries
                // match, the last one stays selected.
                if (node.InnerText == "United States")
                {
                    comboCountryRegion.SelectedIndex = comboCountryRegion.Items.IndexOf(item);
                }
            }
        }

        #region WizardControl Implementation
        #region WizardEvent Implementation
        public event EventHandler<WizardEventArgs> WizardEvent;
        #endregion

        public string ControlTitle
        {
            get { return Properties.Resources.IDS_CREATE_ACCOUNT; }
        }

        public string ButtonText
        {
            get { return Properties.Resources.IDS_CONTINUE; }
        }

        /// <summary>
        /// Each check below returns right after raising the completion event, so the user sees only
        /// the first failure, in this order: names, email match, email format, password lengths,
        /// password match.
        /// </summary>
        public void BeginValidate()
        {
            InputValidationResult oInputValidationResult = new InputValidationResult() { IsValid = true, Message = "" };
            SolidColorBrush brush = new SolidColorBrush(Colors.Red);
            // Used as a format string that receives the failing field's DisplayName.
            string sErrorMessage = Properties.Resources.IDS_ERROR_INPUT_LENGTH;

            // First name length
            if (inputFirstName.Text.Length < 3)
            {
                // A name shorter than 3 characters, such as "Al" with 2, fails.
                inputFirstName.BorderBrush = brush;
                oInputValidationResult.Message = String.Format(sErrorMessage, inputFirstName.DisplayName);
                oInputValidationResult.IsValid = false;

                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");

                Globals.FocusElement(inputFirstName);

                RaiseValidationCompleteEvent(oInputValidationResult);
                return;
            }

            // Last name length
            if (inputLastName.Text.Length < 3)
            {
                inputLastName.BorderBrush = brush;
                oInputValidationResult.Message = String.Format(sErrorMessage, inputLastName.DisplayName);
                oInputValidationResult.IsValid = false;

                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");

                Globals.FocusElement(inputLastName);

                RaiseValidationCompleteEvent(oInputValidationResult);
                return;
            }

            // Email comparison
            if (inputEmail.Text != textEmailAddress.Text)
            {
                oInputValidationResult.IsValid = false;
                oInputValidationResult.Message = Properties.Resources.IDS_EMAIL_MISMATCH;
                inputEmail.BorderBrush = brush;
                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");
                Globals.FocusElement(inputEmail);
                RaiseValidationCompleteEvent(oInputValidationResult);
                return;
            }

            // Email address regex
            Match match = Regex.Match(inputEmail.Text, m_EmailRegex, RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                oInputValidationResult.IsValid = false;
                oInputValidationResult.Message = Properties.Resources.IDS_INVALID_EMAIL;
                inputEmail.BorderBrush = brush;
                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");
                Globals.FocusElement(inputEmail);
                RaiseValidationCompleteEvent(oInputValidationResult);
                return;
            }

            // Passwords length
            if (inputPassword.Password.Length < 6)
            {
                // Fewer than 6 characters fails, so a 5-character password is rejected and 6 is
                // accepted.
                inputPassword.BorderBrush = brush;
                oInputValidationResult.Message = Properties.Resources.IDS_INVALID_PASSWORD_INPUT;
                oInputValidationResult.IsValid = false;
                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");
                // The tag is set on inputPassword in all three password branches, including the
                // two that mark the retype box, and inputPassword_PasswordChanged clears it.
                inputPassword.Tag = "Validated";
                Globals.FocusElement(inputPassword);
                RaiseValidationCompleteEvent(oInputValidationResult);
                return;
            }

            // Retype password length
            if (inputRetypePassword.Password.Length < 6)
            {
                inputRetypePassword.BorderBrush = brush;
                oInputValidationResult.Message = Properties.Resources.IDS_INVALID_PASSWORD_INPUT;
                oInputValidationResult.IsValid = false;
                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");
                inputPassword.Tag = "Validated";
                Globals.FocusElement(inputRetypePassword);
                RaiseValidationCompleteEvent(oInputValidationResult);
                return;
            }

            // Checks original password being the same as the typed-in password again
            if (inputRetypePassword.Password != inputPassword.Password)
            {
                // Reached only when both passwords are at least 6 characters long, so this branch
                // reports only a mismatch.
                inputRetypePassword.BorderBrush = brush;
                oInputValidationResult.Message = Properties.Resources.IDS_PASSWORD_MISMATCH;
                oInputValidationResult.IsValid = false;
                InputErrorMessage = oInputValidationResult.Message;
                NotifyPropertyChanged("InputErrorMessage");
                inputPassword.Tag = "Validated";
                Globals.FocusElement(inputRetypePassword);
                RaiseValidationCompleteEvent(oInputValidationResult);
                return;
            }

            // The values are stored in DataManager before the worker starts, because
            // DoWorkInBackground reads them from there and not from the controls.
            DataManager.Instance.SubscriberFirstName = inputFirstName.Text;
            DataManager.Instance.SubscriberLastName = inputLastName.Text;
            // The retyped password is stored, and by this point it equals inputPassword.
            DataManager.Instance.SubscriberPassword = inputRetypePassword.Password;
            DataManager.Instance.SubscriberEmailAddress = inputEmail.Text;
            // The stored country is the "code" attribute of the XML node kept in the selected
            // item's Tag, not the displayed name.
            DataManager.Instance.SubscriberCountryRegion = ((XmlNode)(comboCountryRegion.SelectedValue as ComboBoxItem).Tag).Attributes["code"].InnerText;
            DataManager.Instance.SendProductUpdates = checkboxUpdates.IsChecked.Value;
            DataManager.Instance.SendProductOffers = checkboxOffers.IsChecked.Value;

            // The busy indicator is shown before the worker starts, so it is visible while
            // registration runs.
            ShowBusyIndicator();

            // Finally, register the account on a background thread
            BackgroundWorker oWorker = new BackgroundWorker();
            oWorker.DoWork += new DoWorkEventHandler(DoWorkInBackground);
            oWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkCompleted);
            oWorker.RunWorkerAsync(null);
        }

        /// <summary>
        /// Runs on a worker thread, so it touches only DataManager and interop data, never the
        /// controls. It builds the registration record and casts the integer returned by
        /// AsriopInterop.RG to SubscriptionResult. On S_OK it also calls GSND and stores the
        /// remaining subscription days and maximum activations. The result object goes into
        /// DoWorkEventArgs.Result. If an exception is thrown, only its message and inner message
        /// are traced, and Result is not assigned.
        /// </summary>
        private void DoWorkInBackground(object sender, DoWorkEventArgs oDoWorkEventArgs)
        {
            try
            {
                InputValidationResult oInputValidationResult = new InputValidationResult() { IsValid = true, Message = "" };

                INTEROP_REGISTRATIONDATA oRegistrationData = new INTEROP_REGISTRATIONDATA();
                {
                    oRegistrationData.sFirstName = DataManager.Instance.SubscriberFirstName;
                    oRegistrationData.sLastName = DataManager.Instance.SubscriberLastName;
                    oRegistrationData.sPassword = DataManager.Instance.SubscriberPassword;
                    oRegistrationData.sEmail = DataManager.Instance.SubscriberEmailAddress;
                    oRegistrationData.sCountry = DataManager.Instance.SubscriberCountryRegion;
                }
                oInputValidationResult.Result = (SubscriptionResult)AsriopInterop.RG(ref oRegistrationData);

                if (oInputValidationResult.Result == SubscriptionResult.S_OK)
                {
                    INTEROP_SERIALNUMBERDATA oSerialNumberData = new INTEROP_SERIALNUMBERDATA();
                    AsriopInterop.GSND(ref oSerialNumberData);

                    // The interop counts are cast to uint before they are stored.
                    DataManager.Instance.SubscriptionDaysRemaining = (uint)oSerialNumberData.nSubDaysLeft;
                    DataManager.Instance.PCLicensesAvailable = (uint)oSerialNumberData.nMaxActivations;
                    oInputValidationResult.IsSubscriber = true;
                }
                oDoWorkEventArgs.Result = oInputValidationResult;
            }
            catch (Exception oEx)
            {
                Trace.TraceError("DoWorkInBackground() caught an exception!");
                Trace.TraceError(oEx.Message);
                if (oEx.InnerException != null)
                    Trace.TraceError(oEx.InnerException.Message);
            }
        }

        /// <summary>
        /// Given a result built by DoWorkInBackground, IsValid starts true and no branch sets it
        /// false. The codes differ only in whether IsFatal and a message are added. Server
        /// unavailable and protocol errors get IDS_NO_SERVER. Registration failure gets
        /// IDS_REGISTRATION_FAILED. The remaining listed codes pass through unchanged.
        /// </summary>
        protected override void ProcessValidationResults(InputValidationResult oInputValidationResult)
        {
            switch (oInputValidationResult.Result)
            {
                case SubscriptionResult.S_OK:
                    {
                        break;
                    }
                case SubscriptionResult.E_SERVER_UNAVAILABLE:
                    {
                        oInputValidationResult.IsValid = true;
                        oInputValidationResult.IsFatal = true;
                        oInputValidationResult.Message = Properties.Resources.IDS_NO_SERVER;
                        break;
                    }
                case SubscriptionResult.E_SERIALNUMBER_NOT_PUBLISHED:
                    {
                        oInputValidationResult.IsValid = true;
                        break;
                    }
                case SubscriptionResult.E_USER_RECORD_NOT_FOUND:
                    {
                        oInputValidationResult.IsValid = true;
                        break;
                    }
                case SubscriptionResult.E_USER_ALREADY_EXISTS:
                    {
                        oInputValidationResult.IsValid = true;
                        break;
                    }
                case SubscriptionResult.E_LICENSE_THRESHOLD_REACHED:
                case SubscriptionResult.E_SERIALNUMBER_DUPLICATED:
                    {
                        break;
                    }
                case SubscriptionResult.E_WEB_REQUEST_PROTOCOL_ERROR:
                    {
                        oInputValidationResult.IsValid = true;
                        oInputValidationResult.IsFatal = true;
                        oInputValidationResult.Message = Properties.Resources.IDS_NO_SERVER;
                        break;
                    }
                case SubscriptionResult.E_REGISTRATION_FAILED:
                    {
                        oInputValidationResult.IsValid = true;
                        oInputValidationResult.IsFatal = true;
                        oInputValidationResult.Message = Properties.Resources.IDS_REGISTRATION_FAILED;
                        break;
                    }
                // Any code not listed above, including a value outside the enum, is handled like a
                // registration failure.
                default:
                    {
                        oInputValidationResult.IsValid = true;
                        oInputValidationResult.IsFatal = true;
                        oInputValidationResult.Message = Properties.Resources.IDS_REGISTRATION_FAILED;
                        break;
                    }
            }


            RaiseValidationCompleteEvent(oInputValidationResult);
        }
        #endregion

        /// <summary>
        /// Raises ChangeEmailEvent for whatever handles WizardEvent. Nothing happens if no handler
        /// is attached.
        /// </summary>
        private void linkChangeEmail_Click(object sender, RoutedEventArgs e)
        {
            // Raise change email event since the hyperlink is clicked
            if (WizardEvent != null)
                WizardEvent(this, new WizardEventArgs(Events.WizardEventType.ChangeEmailEvent));
        }

        /// <summary>
        /// Shared text handler. ClearValue removes the red brush set locally by BeginValidate, so
        /// the style's border applies again. Any edit also clears the error message.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RoundedTextBox oTextBox = sender as RoundedTextBox;
            oTextBox.ClearValue(RoundedTextBox.BorderBrushProperty);

            InputErrorMessage = string.Empty;
            NotifyPropertyChanged("InputErrorMessage");
        }

        private void inputPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox oPasswordBox = sender as PasswordBox;
            // PasswordBox borders are set to an explicit blue brush instead of clearing the local
            // value as the text boxes do.
            oPasswordBox.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1A85D5"));

            InputErrorMessage = string.Empty;
            // Clears the tag on inputPassword whichever password box raised the event.
            inputPassword.Tag = null;
            NotifyPropertyChanged("InputErrorMessage");
        }

        /// <summary>
        /// Has no notification in its setter, so each writer calls
        /// NotifyPropertyChanged("InputErrorMessage") afterwards.
        /// </summary>
        public string InputErrorMessage { get; set; }
    }
}
