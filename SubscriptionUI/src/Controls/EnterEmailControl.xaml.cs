/*
 * Collects the subscriber's email address as one wizard step. BeginValidate trims the typed text
 * and checks its format on the UI thread. A bad format is reported at once; otherwise a
 * BackgroundWorker passes the address to AsriopInterop.RC off the UI thread.
 * ProcessValidationResults saves the address in DataManager, turns the returned SubscriptionResult
 * into flags and a message, and raises the completion event. The error text lives in
 * InputErrorMessage and is cleared on every edit of the box.
 */
namespace SubscriptionUI.Controls
{
    using System;
    using System.Diagnostics;
    using BELVIVEL.Common;
    using BELVIVEL.Controls;
    using SubscriptionUI.Events;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using SubscriptionUI.ClassObjects;
    using SubscriptionUI.Interfaces;
    using System.ComponentModel;
    using System.Text.RegularExpressions;

    public partial class EnterEmailControl : WizardBaseControl, IWizardControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String property)
        {
            // Copied to a local so that a listener unsubscribing between the null check and the
            // call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler temp = this.PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(property));
            }
        }
       
        #region Constructors

        public EnterEmailControl()
        {
            InitializeComponent();
            // Bindings that name no source resolve against this control. InputErrorMessage is a
            // plain auto-property, so each assignment to it is paired with NotifyPropertyChanged.
            DataContext = this;

            if (Debugger.IsAttached == true)
            {
                // The box is prefilled with a sample address only while a debugger is attached.
                inputEmail.Text = "test.user@mail.example";
            }
            
            // Set the focus on the email text box as soon as the control is loaded.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                inputEmail.Focus();
            }));
        }
        #endregion Constructors
      
        #region Regular Expressions

        private string m_EmailRegex = @"^[^@]+@([^@.]+\.)*[^@.]{2,65}$";
        #endregion Regular Expressions

        #region Member Variables

        /// <summary>
        /// Trimmed address from the last BeginValidate call; it is both the worker's argument and
        /// the value stored in DataManager.
        /// </summary>
        private string m_emailAddress;

        #endregion Member Variables

        #region Properties

        #region IWizardControl Members

        public event EventHandler<WizardEventArgs> WizardEvent;

        public string ControlTitle
        {
            get { return Properties.Resources.IDS_COMPLETE_ACTIVATION; }
        }

        public string ButtonText
        {
            get { return Properties.Resources.IDS_CONTINUE; }
        }

        #endregion IWizardControl Members

        #endregion Properties

        #region Methods

        public void BeginValidate()
        {
            this.m_emailAddress = inputEmail.Text.Trim();

            // Test email format.
            Match emailMatch = Regex.Match(this.m_emailAddress, m_EmailRegex, RegexOptions.IgnoreCase);

            InputValidationResult oInputValidationResult = new InputValidationResult();

            if(emailMatch.Success == false)
            {
                oInputValidationResult.IsValid = false;
                oInputValidationResult.Message = Properties.Resources.IDS_INVALID_EMAIL;

                // The red border stays until inputEmail_TextChanged clears it on the next edit.
                inputEmail.BorderBrush = new SolidColorBrush(Colors.Red);
                Globals.FocusElement(inputEmail);

                InputErrorMessage = oInputValidationResult.Message;
                this.NotifyPropertyChanged("InputErrorMessage");

                RaiseValidationCompleteEvent(oInputValidationResult);
            }
            else
            {
                Mouse.OverrideCursor = Cursors.Wait;

                BackgroundWorker oBackgroundWorker = new BackgroundWorker();

                oBackgroundWorker.DoWork += new DoWorkEventHandler(DoWorkInBackground);
                oBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkCompleted);
                // The address travels as the worker argument so the background method never reads
                // the text box, which belongs to the UI thread.
                oBackgroundWorker.RunWorkerAsync(m_emailAddress);
            }
        }

        private void DoWorkInBackground(Object sender, DoWorkEventArgs oDoWorkEventArgs)
        {
            try
            {
                // Get the email address.
                String emailAddress = oDoWorkEventArgs.Argument as String;

                InputValidationResult oInputValidationResult = new InputValidationResult();
                // IsValid is true for any returned code, so the outcome is carried only in Result.
                // That value is cast straight from RC's return, so even a value with no named
                // member passes through.
                oInputValidationResult.IsValid = true;
                oInputValidationResult.Result = (SubscriptionResult)AsriopInterop.RC(emailAddress);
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
            // Stored for the sign-in step, which sends this address together with the password,
            // and for the new-account step, which shows it for the retype check.
            DataManager.Instance.SubscriberEmailAddress = this.m_emailAddress;
            // Only two codes change the result: a found account marks the user as a subscriber,
            // and no server makes it fatal and shows a message. Any other code passes on with its
            // flags untouched.
            switch (oInputValidationResult.Result)
            {
                case SubscriptionResult.SubscriptionResult_EmailAccountFound:
                    {
                        // Prepare to sign in the existing subscriber.
                        oInputValidationResult.IsSubscriber = true;
                    }
                    break;
                case SubscriptionResult.SubscriptionResult_NoServer:
                    {
                        oInputValidationResult.Message = Properties.Resources.IDS_NO_SERVER;
                        oInputValidationResult.IsFatal = true;
                        InputErrorMessage = oInputValidationResult.Message;
                        this.NotifyPropertyChanged("InputErrorMessage");
                    }
                    break;
            }
            RaiseValidationCompleteEvent(oInputValidationResult);
        }

        #endregion Methods

        #region ERROR Validation

        private void inputEmail_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // ClearValue drops the red brush set in BeginValidate, so the border returns to its
            // styled or default value. The error hides on any keystroke, and the format is checked
            // again only by BeginValidate.
            RoundedTextBox oRoundedTextBox = sender as RoundedTextBox;
            // Reset the border color.
            oRoundedTextBox.ClearValue(RoundedTextBox.BorderBrushProperty);

            // Hide Error message
            InputErrorMessage = string.Empty;
            this.NotifyPropertyChanged("InputErrorMessage");
        }

        public string InputErrorMessage { get; set; }
        #endregion

    }
}
