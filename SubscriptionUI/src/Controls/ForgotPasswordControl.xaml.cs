/*
 * Provides the forgot-password wizard step's title and button label from resources. Unlike the
 * email and sign-in steps, it derives directly from UserControl, so it has no WizardBaseControl
 * members.
 */
namespace SubscriptionUI.Controls
{
    using SubscriptionUI.Events;
    using System;
    using System.Windows.Controls;
    using SubscriptionUI.Interfaces;

    public partial class ForgotPasswordControl : UserControl, IWizardControl
    {
        #region Constructors

        public ForgotPasswordControl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        #region IWizardControl Members

        public event EventHandler<WizardEventArgs> WizardEvent;

        public string ControlTitle
        {
            get { return Properties.Resources.IDS_FORGOT_PASSWORD; }
        }

        public string ButtonText
        {
            // The button reuses the sign-in label rather than having a label of its own.
            get { return Properties.Resources.IDS_SIGN_IN; }
        }

        #endregion IWizardControl Members

        #endregion Properties

        #region Methods

        public void BeginValidate()
        {
        }

        #endregion Methods
    }
}
