/*
 * Carries the outcome of checking wizard input: pass or fail, the subscription result code, a
 * user-facing message, and subscriber and fatal flags.
 */
using System.ComponentModel;
using BELVIVEL.Common;


namespace SubscriptionUI.ClassObjects
{
    public class InputValidationResult
    {
        [DefaultValue(false)]
        public bool IsValid { get; set; }
        [DefaultValue(false)]
        public bool IsSubscriber { get; set; }
        [DefaultValue(SubscriptionResult.HR_SS_INVALID_SERIAL)]
        public SubscriptionResult Result { get; set; }
        public string Message { get; set; }
        [DefaultValue(false)]
        public bool IsFatal { get; set; }
    }
}
