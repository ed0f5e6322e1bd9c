/*
 * Hosts a multi-step subscription wizard in a frameless window, with the current step held in
 * ContentElement as a UIElement that must implement IWizardControl. Pressing Continue, or running
 * the Enter command, calls BeginValidate on the current step. The step reports back by raising a
 * bubbling routed event, and AsyncProcessValidationResult turns that result into the next step, a
 * message box, or closing the window with Result set. While a message box is up, IsWindowDisabled
 * drives an adorner over the client area, and that adorner is attached once when the window loads.
 * The support and password-reset links prefer the strings read through AsriopInterop.GU and fall
 * back to built-in addresses when those strings are empty.
 */
#region Using Directives
using BELVIVEL.Common;
using BELVIVEL.Controls;
using SubscriptionUI.ClassObjects;
using SubscriptionUI.Controls;
using SubscriptionUI.Events;
using SubscriptionUI.Interfaces;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

#endregion //Using Directives

namespace SubscriptionUI.Dialogs
{
    public partial class SubscriptionWizardDialog : FramelessWindow, System.ComponentModel.INotifyPropertyChanged
    {
        #region Member Variables

        /// <summary>
        /// Backing store for IsWindowDisabled, false by default. The adorner binding set up in
        /// OnWindowLoaded reads this value and maps true to Visible.
        /// </summary>
        public static readonly DependencyProperty IsWindowDisabledProperty = DependencyProperty.Register("IsWindowDisabled", typeof(bool), typeof(SubscriptionWizardDialog), new PropertyMetadata(false));

        /// <summary>
        /// Bubble routing means an event raised from an element inside the window climbs up to this
        /// window, where the constructor's AddHandler receives it.
        /// </summary>
        public static readonly RoutedEvent m_ContentValidationComplete_RoutedEvent = EventManager.RegisterRoutedEvent("mProp_ContentValidationComplete_RoutedEventHandler", RoutingStrategy.Bubble, typeof(ContentValidationComplete_RoutedEventHandler_Type), typeof(UserControl));
        public delegate void ContentValidationComplete_RoutedEventHandler_Type(Object sender, SubscriptionUI.ClassObjects.ValidationResultEventArgs e);
        /// <summary>
        /// This CLR wrapper forwards to AddHandler and RemoveHandler on this window, so subscribers
        /// attach to the same routed event the constructor listens on.
        /// </summary>
        public event ContentValidationComplete_RoutedEventHandler_Type mProp_ContentValidationComplete_RoutedEventHandler
        {
            add { this.AddHandler(m_ContentValidationComplete_RoutedEvent, value); }
            remove { this.RemoveHandler(m_ContentValidationComplete_RoutedEvent, value); }
        }

        /// <summary>
        /// Every validation result arrives here and is handed straight to
        /// AsyncProcessValidationResult. It runs during the routed event dispatch.
        /// </summary>
        void ContentValidationComplete_RoutedEventHandler_Function(Object sender, SubscriptionUI.ClassObjects.ValidationResultEventArgs oValidationResultEventArgs)
        {
            AsyncProcessValidationResult(oValidationResultEventArgs.m_oInputValidationResult);
        }

        /// <summary>
        /// An explicit backing delegate lets NotifyPropertyChanged check for subscribers before
        /// raising.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler m_oPropertyChangedEventHandler;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { m_oPropertyChangedEventHandler += value; }
            remove { m_oPropertyChangedEventHandler -= value; }
        }

        /// <summary>
        /// CommandBinding_Executed treats every execution of this command exactly like a Continue
        /// click.
        /// </summary>
        public static readonly RoutedUICommand EnterKeyPressedCommand = new RoutedUICommand("EnterKeyPressedCommand", "EnterKeyPressedCommand", typeof(SubscriptionWizardDialog));

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. It is used for the
        /// derived step properties and for IsWindowDisabled.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (m_oPropertyChangedEventHandler != null)
                m_oPropertyChangedEventHandler(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        #endregion //Member Variables

        #region Properties

        /// <summary>
        /// AsyncProcessValidationResult sets this to true for the duration of each message box and
        /// back to false afterwards, which shows and hides the adorner.
        /// </summary>
        public bool IsWindowDisabled
        {
            get { return (bool)GetValue(IsWindowDisabledProperty); }
            set { SetValue(IsWindowDisabledProperty, value); }
        }

        /// <summary>
        /// Holds the dialog's outcome: S_OK from the success step, E_FAIL from the close command,
        /// or the result code of a fatal result or of a sign-in or new-user step.
        /// </summary>
        public SubscriptionResult Result
        {
            get;
            private set;
        }

        /// <summary>
        /// The three URL properties are filled from AsriopInterop.GU with the keys PWRESET, SUPPORT
        /// and HOME. An empty string makes the link handlers fall back to a built-in address.
        /// </summary>
        public String szUrlForgotPassword
        {
            get;
            private set;
        }

        public String szUrlSupport
        {
            get;
            private set;
        }

        public String szUrlHome
        {
            get;
            private set;
        }

        #endregion //Properties

        #region Constructors

        public SubscriptionWizardDialog()
        {
            InitializeComponent();

            // Bindings without an explicit source resolve against this window's own properties.
            DataContext = this;

            Url.BindCommandToWindow(this);

            // Adorner setup waits for Loaded because the adorner layer is found through the visual
            // tree, which is not built yet inside the constructor.
            Loaded += OnWindowLoaded;

            AddHandler(m_ContentValidationComplete_RoutedEvent, new ContentValidationComplete_RoutedEventHandler_Type(ContentValidationComplete_RoutedEventHandler_Function));

            // Only the length of sNumber in the struct passed by ref is used below.
            INTEROP_SERIALNUMBERDATA oSerialNumberData = new INTEROP_SERIALNUMBERDATA();
            AsriopInterop.GSND(
                ref oSerialNumberData);

            szUrlHome = AsriopInterop.GU("HOME");
            szUrlSupport = AsriopInterop.GU("SUPPORT");
            szUrlForgotPassword = AsriopInterop.GU("PWRESET");

            // An empty serial number, or any run under a debugger, starts the wizard at serial
            // entry. Otherwise it starts at email entry.
            if (oSerialNumberData.sNumber.Length == 0 || Debugger.IsAttached)
            {
                ContentElement = new EnterSerialControl(szUrlSupport);
            }
            else
            {
                ContentElement = new EnterEmailControl();
            }
        }

        /// <summary>
        /// The handler unsubscribes itself first, so the adorner is added only once even if Loaded
        /// fires again.
        /// </summary>
        public void OnWindowLoaded(object sender, EventArgs e)
        {
            Loaded -= OnWindowLoaded;

            WindowDisabledAdorner windowDisabledAdorner = new WindowDisabledAdorner(ClientArea);
            // The explicit Source ties the adorner's Visibility to this window regardless of the
            // adorner's own DataContext. True shows the adorner and false collapses it.
            var windowDisabledAdornerBinding = new Binding("IsWindowDisabled")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            };
            windowDisabledAdorner.SetBinding(VisibilityProperty, windowDisabledAdornerBinding);

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(ClientArea);
            adornerLayer.Add(windowDisabledAdorner);
        }

        #endregion Constructors

        #region Control Properties

        /// <summary>
        /// Setting a step raises notifications for itself and for the title and button text read
        /// from it, so all three refresh together. There is no equality check, so assigning any
        /// step notifies.
        /// </summary>
        public UIElement ContentElement
        {
            get { return m_UIElement; }

            set
            {
                m_UIElement = value;

                NotifyPropertyChanged("ContentElement");
                NotifyPropertyChanged("ContentTitle");
                NotifyPropertyChanged("ButtonText");
            }
        }

        /// <summary>
        /// Precondition: every step assigned to ContentElement must implement IWizardControl,
        /// because this getter and ButtonText cast with "as" and then read from the cast result.
        /// </summary>
        public String ContentTitle
        {
            get
            {
                if (null == ContentElement)
                    return String.Empty;
                else
                    return (ContentElement as IWizardControl).ControlTitle;
            }
        }

        public String ButtonText
        {
            get
            {
                if (null == ContentElement)
                    return String.Empty;
                else
                    return (ContentElement as IWizardControl).ButtonText;
            }
        }

        private UIElement m_UIElement;

        #endregion //Control Properties

        #region Control Methods

        /// <summary>
        /// Results come back later through the routed event, not as a return value. If an exception
        /// is thrown here it is only traced, and Continue stays disabled until a validation result
        /// arrives.
        /// </summary>
        private void DoValidation()
        {
            try
            {
                (ContentElement as IWizardControl).BeginValidate();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Picks the next wizard step from the current step's type and the result. Continue is
        /// re-enabled first, and invalid input leaves the step in place. A valid, non-OK fatal
        /// result shows a message box and records Result without moving on. Otherwise a per-step
        /// branch chooses the next step or closes the window, and the step left in ContentElement
        /// gets OnWizardEvent attached to its WizardEvent.
        /// </summary>
        public void AsyncProcessValidationResult(InputValidationResult controlResult)
        {
            try
            {
                btnContinue.IsEnabled = true;

                // An invalid result keeps the current step shown so the user can correct the
                // input.
                if (null != controlResult && false == controlResult.IsValid)
                    return;

                // is result fatal
                if (true == controlResult.IsValid &&
                   SubscriptionResult.S_OK != controlResult.Result &&
                   true == controlResult.IsFatal)
                {
                    // The adorner covers the client area while the message box is up. The result
                    // code is passed in hexadecimal, so a value of 255 would be shown as FF.
                    IsWindowDisabled = true;
                    NotifyPropertyChanged("IsWindowDisabled");
                    MessageBoxDialog window = new MessageBoxDialog { Owner = this };
                    window.Show(controlResult.Message, "SUPPORT",
                        null, ((uint)controlResult.Result).ToString("X"), null, null);
                    // The fatal code is recorded, but the window stays open on the same step.
                    Result = controlResult.Result;
                    IsWindowDisabled = false;
                    NotifyPropertyChanged("IsWindowDisabled");
                    return;
                }

                // show next control
                if (ContentElement.GetType() == typeof(EnterSerialControl))
                {
                    // This flag is cleared only for API failures, so the URLs are read again after
                    // every other serial result, including results that no case matches.
                    bool bGetSerialNumberData = true;

                    // A result that matches no case leaves the serial step in place.
                    switch (controlResult.Result)
                    {
                        case SubscriptionResult.S_OK:
                            {
                                ContentElement = new ActivationSucceededControl();
                                break;
                            }
                        case SubscriptionResult.IDS_E_SUBSCRIPTION_INVALID_SERIAL_NUMBER:
                            {
                                ContentElement = new EnterEmailControl(); // first time ever
                                break;
                            }
                        case SubscriptionResult.IDS_E_SUBSCRIPTION_API_FAILED:
                            {
                                // After an API failure the serial step stays shown once the
                                // message box returns.
                                bGetSerialNumberData = false;

                                IsWindowDisabled = true;
                                NotifyPropertyChanged("IsWindowDisabled");
                                MessageBoxDialog window = new MessageBoxDialog { Owner = this };
                                window.Show(controlResult.Message, "SUPPORT",
                                    null, ((uint)controlResult.Result).ToString("X"), null, null);
                                IsWindowDisabled = false;
                                NotifyPropertyChanged("IsWindowDisabled");

                                break;
                            }
                    }

                    if (bGetSerialNumberData)
                    {
                        szUrlHome = AsriopInterop.GU("HOME");
                        szUrlSupport = AsriopInterop.GU("SUPPORT");
                        szUrlForgotPassword = AsriopInterop.GU("PWRESET");
                    }
                }
                else if (ContentElement.GetType() == typeof(ActivationSucceededControl))
                {
                    // Any valid, non-fatal result that arrives while the success step is shown
                    // ends the wizard with S_OK.
                    Result = SubscriptionResult.S_OK;
                    Close();
                }
                else if (ContentElement.GetType() == typeof(EnterEmailControl))
                {
                    // Valid email results branch on IsSubscriber: subscribers go to sign-in and
                    // everyone else goes to registration.
                    if (true == controlResult.IsValid &&
                        true == controlResult.IsSubscriber)
                    {
                        ContentElement = new ExistingUserSignInControl();
                    }
                    else if (true == controlResult.IsValid &&
                       false == controlResult.IsSubscriber)
                    {
                        ContentElement = new NewUserControl();
                    }
                }
                else if (ContentElement.GetType() == typeof(ExistingUserSignInControl) ||
                   ContentElement.GetType() == typeof(NewUserControl))
                {
                    // Result is recorded before the switch, so closing early because of maximum
                    // activations leaves that code in Result.
                    Result = controlResult.Result;

                    switch (controlResult.Result)
                    {
                        case SubscriptionResult.S_OK:
                            {
                                ContentElement = new ActivationSucceededControl();
                                break;
                            }
                        case SubscriptionResult.IDS_E_SUBSCRIPTION_ACTIVATED_MAX:
                            {
                                // Returning here also skips attaching OnWizardEvent, since the
                                // window is closing.
                                Close();
                                return;
                            }
                        case SubscriptionResult.IDS_E_SUBSCRIPTION_PRODUCT_NOT_FOUND:
                        case SubscriptionResult.IDS_E_SUBSCRIPTION_ALREADY_ACTIVATED:
                            {
                                ContentElement = new EnterSerialControl(szUrlSupport); // try with another account 
                                break;
                            }
                        case SubscriptionResult.IDS_E_SUBSCRIPTION_INVALID_PASSWORD:
                            {
                                // After the password error is shown, the wizard goes back to email
                                // entry.
                                IsWindowDisabled = true;
                                NotifyPropertyChanged("IsWindowDisabled");
                                MessageBoxDialog window = new MessageBoxDialog { Owner = this };
                                window.Show(controlResult.Message, "SUPPORT",
                                    null, ((uint)controlResult.Result).ToString("X"), null, null);
                                IsWindowDisabled = false;
                                NotifyPropertyChanged("IsWindowDisabled");
                                ContentElement = new EnterEmailControl(); // second or third time through
                                break;
                            }
                    }
                }
                else
                {
                    // Any other step type moves straight to the success step.
                    ContentElement = new ActivationSucceededControl();
                }

                (ContentElement as IWizardControl).WizardEvent += OnWizardEvent;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Handles requests that steps raise through WizardEvent. ChangeEmailEvent swaps back to
        /// email entry and subscribes the new step, and ForgotPasswordEvent opens a page through
        /// the shell.
        /// </summary>
        public void OnWizardEvent(object sender, WizardEventArgs e)
        {
            switch (e.EventType)
            {
                case WizardEventType.ChangeEmailEvent:
                    {
                        ContentElement = new EnterEmailControl();
                        (ContentElement as IWizardControl).WizardEvent += OnWizardEvent;
                        break;
                    }
                // user clicked "Forgot Password"
                case WizardEventType.ForgotPasswordEvent:
                    {
                        // The fallback order is the PWRESET URL, then the HOME URL, then this
                        // built-in address.
                        String szUrlForgotPasswordTemp = "https://www.vendor.example/user/password";

                        if (szUrlForgotPassword.Length > 0)
                        {
                            szUrlForgotPasswordTemp = szUrlForgotPassword;
                        }
                        else if (szUrlHome.Length > 0)
                        {
                            szUrlForgotPasswordTemp = szUrlHome;
                        }

                        Process.Start(new System.Diagnostics.ProcessStartInfo(szUrlForgotPasswordTemp));

                        break;                    
                    }
                default:
                    {
                        MessageBox.Show("No handler implemented");
                        break;
                    }
            }
        }

        #endregion Control Methods

        #region Ux Event Handlers

        /// <summary>
        /// Passing null for both arguments works because btnContinue_Click reads neither of them.
        /// </summary>
        void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            btnContinue_Click(null, null);
        }

        /// <summary>
        /// Continue closes the wizard from the success step and returns from ForgotPasswordControl
        /// to sign-in without validating. For any other step it disables itself and starts
        /// validation, and AsyncProcessValidationResult turns it back on.
        /// </summary>
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            if (null == ContentElement)
                return;

            if (ContentElement.GetType() == typeof(ActivationSucceededControl))
            {
                Close();
            }
            else if (ContentElement.GetType() == typeof(ForgotPasswordControl))
            {
                ContentElement = new ExistingUserSignInControl();
                (ContentElement as IWizardControl).WizardEvent += OnWizardEvent;
            }
            else
            {
                btnContinue.IsEnabled = false;
                DoValidation();
            }
        }

        private void linkPrivacyPolicy_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            String szUrlPrivacyPolicy = "http://www.vendor.example/privacy-policy";

            Process.Start(new System.Diagnostics.ProcessStartInfo(szUrlPrivacyPolicy));

            // Marking the event handled stops the hyperlink from also attempting its own
            // navigation.
            e.Handled = true;
        }

        private void linkFAQ_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            String szUrlFaq = "http://www.vendor.example/support";

            // A non-empty support URL replaces the built-in address.
            if (szUrlSupport.Length > 0)
            {
                szUrlFaq = szUrlSupport;
            }

            Process.Start(new System.Diagnostics.ProcessStartInfo(szUrlFaq));

            e.Handled = true;
        }

        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing through this command always reports E_FAIL, even after a successful step.
            Result = SubscriptionResult.E_FAIL;
            Close();
        }

        #endregion Ux Event Handlers
    }
}
