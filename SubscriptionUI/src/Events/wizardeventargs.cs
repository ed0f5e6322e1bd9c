/*
 * Carries which WizardEventType a step raised, so the dialog's OnWizardEvent can switch on it.
 */
using System;

namespace SubscriptionUI.Events
{
    public class WizardEventArgs : EventArgs
    {
        public WizardEventArgs(WizardEventType eventType)
        {
            EventType = eventType;
        }

        public WizardEventType EventType { get; set; }
    }
}
