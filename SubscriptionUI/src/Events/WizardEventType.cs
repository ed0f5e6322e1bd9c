/*
 * Lists the kinds of request a wizard step raises through WizardEvent.
 */
using System;


namespace SubscriptionUI.Events
{
    #region Enum

    public enum WizardEventType : uint
    {
        ChangeEmailEvent = 0,
        ForgotPasswordEvent
    }

    #endregion
}
