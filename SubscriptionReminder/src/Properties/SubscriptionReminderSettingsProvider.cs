/*
 * A settings provider that only passes the name SubscriptionReminder to its shared base.
 */
namespace SubscriptionReminder.Properties
{
    class SubscriptionReminderSettingsProvider : BELVIVEL.Common.ProductSettingsProvider
    {
        public SubscriptionReminderSettingsProvider()
            : base("SubscriptionReminder")
        { }
    }
}
