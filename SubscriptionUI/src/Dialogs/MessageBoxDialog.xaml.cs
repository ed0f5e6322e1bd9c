/*
 * Modal message dialog. Show fills in the caption, message, optional sub-message, error code,
 * button text and an optional hyperlink. It then raises change notifications for every bound
 * property and blocks in ShowDialog until the button or the routed command closes the window. The
 * hyperlink launches a URL type with the error code parsed as hexadecimal.
 */
namespace SubscriptionUI.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    using BELVIVEL.Common;
    using BELVIVEL.Controls;
    using System.Windows.Media.Effects;
    using SubscriptionUI.Properties;

    /// <summary>
    /// Interaction logic for MessageBoxDialog.xaml
    /// </summary>
    public partial class MessageBoxDialog : FramelessWindow, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        public MessageBoxDialog()
        {
            InitializeComponent();
            this.DataContext = this;
            Url.BindCommandToWindow(this);
        }

        #region Properties
        /// <summary>
        /// These are plain auto-properties, so the bindings see their values only through the
        /// NotifyPropertyChanged calls in Show.
        /// </summary>
        public string Message
        {
            get;
            set;
        }

        public string SubMessage
        {
            get;
            set;
        }

        public string HyperlinkType
        {
            get;
            set;
        }

        public string HyperlinkText
        {
            get;
            set;
        }

        public string Caption
        {
            get;
            set;
        }

        public string ButtonText
        {
            get;
            set;
        }

        public string ErrorCode
        {
            get;
            set;
        }

        public void Show(string message, string urlType = null, string subMessage = null, string errorCode = null, string caption = null, string buttonText = null)
        {
            this.Message = message;
            this.SubMessage = subMessage;
            this.ErrorCode = errorCode;

            // A null or empty caption falls back to IDS_SUBSCRIPTION_ERROR, and a null or empty
            // button text below falls back to IDS_OK.
            if (string.IsNullOrEmpty(caption))
                this.Caption = Properties.Resources.IDS_SUBSCRIPTION_ERROR;
            else
                this.Caption = caption;

            if (string.IsNullOrEmpty(buttonText))
                this.ButtonText = Properties.Resources.IDS_OK;
            else
                this.ButtonText = buttonText;

            this.HyperlinkType = urlType;
            // Only the exact, case-sensitive values "SUPPORT" and "PORTAL" get link text, and
            // anything else, including null, gets an empty string. HyperlinkType keeps the raw
            // value, which Hyperlink_Click passes on.
            switch(this.HyperlinkType)
            {
                case "SUPPORT":
                    this.HyperlinkText = Properties.Resources.IDS_TECHNICAL_SUPPORT;
                    break;
                case "PORTAL":
                    this.HyperlinkText = Properties.Resources.IDS_MY_ACCOUNT;
                    break;
                default:
                    this.HyperlinkText = "";
                    break;
            }

            // All notifications must come before ShowDialog, which blocks until the window closes.
            this.NotifyPropertyChanged("HeaderBoxContent");
            this.NotifyPropertyChanged("Caption");
            this.NotifyPropertyChanged("Message");
            this.NotifyPropertyChanged("SubMessage");
            this.NotifyPropertyChanged("HyperlinkType");
            this.NotifyPropertyChanged("HyperlinkText");
            this.NotifyPropertyChanged("ButtonText");
            this.NotifyPropertyChanged("ErrorCode");

            this.ShowDialog();
        }

        /// <summary>
        /// Every read builds a new TextBlockEx from the current Message, which is why Show signals
        /// this property alongside Message.
        /// </summary>
        public UIElement HeaderBoxContent
        {
            get
            {
                return new TextBlockEx
                {
                    Text = this.Message,
                    Margin = new Thickness(44, 0, 44, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap,
                    Style = FindResource("styleDemiBoldTextBlockEx") as Style
                };
            }
        }
        #endregion Properties

        #region Window Event Methods
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Closes the window the same way as the button, when a routed command is executed on this
        /// window.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ErrorCode is read as hexadecimal, so "1A" becomes 26. Text that is not valid hex
                // throws, and the exception is only traced, so the link then does nothing.
                Url.LaunchWithRefId(this.HyperlinkType, RefId.SubscriptionUIMessageWindow, System.Convert.ToUInt32(this.ErrorCode, 16));
            }
            catch(Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }
        #endregion Window Event Methods

        public static readonly RoutedUICommand EnterKeyPressedCommand = new RoutedUICommand("EnterKeyPressedCommand", "EnterKeyPressedCommand", typeof(MessageBoxDialog));
    }
}
