/*
 * Loads localized UI strings with %PRODUCT% filled in and formats byte counts into localized size
 * text.
 */
using System;
using System.Globalization;
using System.Resources;
using BELVIVEL.Common;

namespace UpdaterUI
{
    public static class Global
    {
        /// <summary>
        /// Used both for resource lookup and for upper-casing, so it must be set before LoadString
        /// is asked for the Upper transform; a null culture in the lookup falls back to the current
        /// UI culture.
        /// </summary>
        public static CultureInfo AppCulture { get; set; }

        public static string LoadString(string stringId, LoadStringTransform stringTransform = LoadStringTransform.None)
        {
            string str = Properties.Resources.ResourceManager.GetString(stringId, Global.AppCulture);
            str = str.Replace("%PRODUCT%", Config.ProductName);

            if (stringTransform.HasFlag(LoadStringTransform.Upper))
            {
                str = Global.AppCulture.TextInfo.ToUpper(str);
            }

            return str;
        }

        /// <summary>
        /// Uses 1024-based units with two decimals, except plain bytes with none. Example:
        /// 1,572,864 bytes reaches the megabyte branch as 1.5 and becomes "1.50" inserted at {0} of
        /// the megabyte string, while 500 bytes gives "500". The number is formatted with the
        /// current culture, not AppCulture.
        /// </summary>
        public static string FormatBytes(ulong bytes)
        {
            double fSize = 0.0;
            string strSizeFormat = "N2";
            string strSizeIn = "IDS_SIZE_IN_TERABYTES";

            if (1099511627776 <= bytes) // TeraByte
            {
                fSize = bytes / 1099511627776.0;
            }
            else if (1073741824 <= bytes) // GigaByte
            {
                fSize = bytes / 1073741824.0;
                strSizeIn = "IDS_SIZE_IN_GIGABYTES";
            }
            else if (1048576 <= bytes) // MegaByte
            {
                fSize = bytes / 1048576.0;
                strSizeIn = "IDS_SIZE_IN_MEGABYTES";
            }
            else if (1024 <= bytes) // KiloByte
            {
                fSize = bytes / 1024.0;
                strSizeIn = "IDS_SIZE_IN_KILOBYTES";
            }
            else // Byte
            {
                fSize = bytes;
                strSizeFormat = "N0";
                strSizeIn = "IDS_SIZE_IN_BYTES";
            }

            string strLoaded = LoadString(strSizeIn);
            return string.Format(strLoaded, fSize.ToString(strSizeFormat));
        }
    }
}
