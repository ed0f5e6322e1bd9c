using System;
using SubscriptionUI.Events;


namespace SubscriptionUI.Interfaces
{
    /// <summary>
    /// Contract every step must meet to be shown in the dialog.
    /// </summary>
    public interface IWizardControl
    {
        event EventHandler<WizardEventArgs> WizardEvent;
        String ControlTitle { get; }
        String ButtonText { get; }
        void BeginValidate(); // controls should validate in their own context, use event messaging to pass results back
    }
}
