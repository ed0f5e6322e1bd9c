/*
 * Resolves named URLs from the [URL] section of the configuration, fills in the placeholders
 * listed below, caches each result per key for the life of the process, and opens URLs through
 * Process.Start. GetUrl is the one resolver: Launch and the LaunchUrl command use its result as
 * is, while LaunchWithRefId appends a query string. CanLaunch reads the raw INI value instead, so
 * a key set to "unused" disables the command whatever GetUrl would return. BindCommandToWindow
 * must be called on each window that should handle LaunchUrl.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;

namespace BELVIVEL.Common
{
    // The following strings are replaced in every URL read from the configuration before it is used.
    // %COMPANY%, %SERIAL%, %CULTURE%, %FLAVOR%, and %PRODUCT%

    public static class Url
    {
        public static readonly RoutedCommand LaunchUrl = new RoutedCommand("LAUNCHURL", typeof(Url));

        public static string Purchase => GetUrl(UrlType.Renewal);

        public static void BindCommandToWindow(System.Windows.Window window)
        {
            window.CommandBindings.Add(new CommandBinding(Url.LaunchUrl, OnLaunchUrl, CanExecuteLaunchUrl));
        }

        /// <summary>
        /// Cache keyed by URL key with no removal, so a configuration change is not seen after the
        /// first lookup of a key, and the strDefault of that first call decides the value for all
        /// later calls.
        /// </summary>
        private static Dictionary<string, string> urlDictionary = new Dictionary<string, string>();
        public static string GetUrl(string strKey, string strDefault = null)
        {
            string str = null;

            if (urlDictionary.ContainsKey(strKey))
            {
                urlDictionary.TryGetValue(strKey, out str);
                return str;
            }

            str = Config.IniFile.Read("URL", strKey, strDefault);

            // An empty configured value falls back to the native lookup, whose result is cached
            // and returned without any placeholder replacement.
            if (string.IsNullOrEmpty(str))
            {
                str = AsriopInterop.GU(strKey);
                urlDictionary.Add(strKey, str);
                return str;
            }

            // A failing serial lookup is only traced; %SERIAL% then stays in the URL and the other
            // replacements still run.
            try
            {
                INTEROP_SERIALNUMBERDATA io_SerialNumberData = new INTEROP_SERIALNUMBERDATA();
                AsriopInterop.GSND(ref io_SerialNumberData);
                str = str.Replace("%SERIAL%", io_SerialNumberData.sNumber);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
            }

            str = str.Replace("%COMPANY%", Config.Company);
            str = str.Replace("%PRODUCT%", Config.Product);
            str = str.Replace("%FLAVOR%", Config.IniFile.Read("Config", "Flavor", ""));
            // Config.Culture wins when set; otherwise the UI thread culture's two-letter code is
            // used, e.g. "de" for German.
            str = str.Replace("%CULTURE%", string.IsNullOrEmpty(Config.Culture) ? Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName : Config.Culture);
            urlDictionary.Add(strKey, str);
            return str;
        }

        public static void Launch(string urlType)
        {
            string url = GetUrl(urlType, null);

            if (!string.IsNullOrEmpty(url) && Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
            {
                Process.Start(url);
            }
        }

        /// <summary>
        /// Worked trace for a base URL without "SN=": it becomes
        /// base?SN=&lt;serial&gt;&amp;Product=&lt;product&gt;&amp;Version=&lt;main exe product
        /// version&gt;&amp;refid=&lt;refId as uint&gt;&amp;OS=&lt;OS
        /// version&gt;&amp;culture=&lt;culture&gt;&amp;bits=64 on a 64-bit OS, then &amp;days and
        /// &amp;error are added when they apply. Any exception, including from the native serial
        /// call or from reading the version info, is traced and nothing is opened.
        /// </summary>
        public static void LaunchWithRefId(string urlType, RefId refId, uint error = 0)
        {
            try
            {
                string url = GetUrl(urlType, null);
                INTEROP_SERIALNUMBERDATA io_SerialNumberData = new INTEROP_SERIALNUMBERDATA();
                AsriopInterop.GSND(ref io_SerialNumberData);

                // The serial is appended only when the URL does not already carry an "SN="
                // parameter.
                if (!url.Contains("SN="))
                {
                    url += string.Format("?SN={0}", io_SerialNumberData.sNumber);
                }

                string productVersion = FileVersionInfo.GetVersionInfo(Config.MainExe).ProductVersion.ToString();
                string culture = string.IsNullOrEmpty(Config.Culture) ? Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName : Config.Culture;
                int bits = 32;

                // Reports the operating system's bitness, not that of this process.
                if (Environment.Is64BitOperatingSystem)
                {
                    bits = 64;
                }

                url += string.Format("&Product={0}&Version={1}&refid={2}&OS={3}&culture={4}&bits={5}",
                    Config.Product,
                    productVersion,
                    (uint)refId,
                    Environment.OSVersion.Version,
                    culture,
                    bits);

                // Days left are sent only for the "RENEWAL" key, and not when the native data
                // holds int.MaxValue.
                if (urlType == "RENEWAL" && io_SerialNumberData.nSubDaysLeft != int.MaxValue)
                {
                    url += string.Format("&days={0}", io_SerialNumberData.nSubDaysLeft);
                }

                if (error != 0)
                {
                    url += string.Format("&error={0}", error);
                }

                url = url.Replace(" ", "");

                if (!string.IsNullOrEmpty(url) && Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
                {
                    Process.Start(url);
                }
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Returns false only when the configured value for urlType is "unused" in any letter case;
        /// a null or empty urlType, or any other value, gives true.
        /// </summary>
        public static bool CanLaunch(string urlType)
        {
            if (!string.IsNullOrEmpty(urlType))
            {
                string urlDisabled = Config.IniFile.Read("URL", urlType, null);

                if (urlDisabled.ToLower() == "unused")
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the wait cursor while Launch runs; a parameter that is not a string reaches Launch
        /// as null.
        /// </summary>
        public static void OnLaunchUrl(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            string urlType = e.Parameter as String;
            Url.Launch(urlType);

            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        public static void CanExecuteLaunchUrl(object sender, CanExecuteRoutedEventArgs e)
        {
            string urlType = e.Parameter as String; ;
            e.CanExecute = Url.CanLaunch(urlType);
        }
    }
}
