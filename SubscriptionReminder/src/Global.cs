using System.Globalization;
using BELVIVEL.Common;

namespace SubscriptionReminder
{
    public static class Global
    {
        public static CultureInfo AppCulture { get; set; }

        /// <summary>
        /// The stringId must exist, since a missing resource returns null. %PRODUCT% becomes
        /// ProductName. The Upper flag needs AppCulture set.
        /// </summary>
        public static string LoadString(string stringId, LoadStringTransform stringTransform)
        {
            string str = Properties.Resources.ResourceManager.GetString(stringId, Global.AppCulture);
            str = str.Replace("%PRODUCT%", Config.ProductName);

            if (stringTransform.HasFlag(LoadStringTransform.Upper))
            {
                str = Global.AppCulture.TextInfo.ToUpper(str);
            }

            return str;
        }
    }
}
