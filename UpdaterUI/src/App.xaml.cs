/*
 * Runs three startup steps in a fixed order: it adds an optional external trace listener, applies
 * the culture from application settings, and then merges an optional Styles.xaml dictionary. The
 * listener goes first so that errors traced by the later steps can reach it. Each step catches its
 * own exceptions and traces them, so a missing or broken file does not stop the application from
 * starting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace UpdaterUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            this.Startup += new StartupEventHandler(OnAppStartup);
        }

        public void OnAppStartup(object sender, StartupEventArgs e)
        {
            LoadCustomTraceListener();
            LoadCorrectCulture();
            LoadAppResources();
        }

        public void LoadAppResources()
        {

            // The file is looked up beside the executable, not in the current directory; without
            // it the application keeps only its built-in resources.
            string stylesDictionaryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Styles.xaml");
            // check if there is a styles.xaml
            if (!File.Exists(stylesDictionaryPath))
                return;

            try
            {
                // If the XAML root is not a ResourceDictionary, the cast yields null and the Add
                // throws, which reaches the catch below just like a parse error.
                using (var stream = new FileStream(stylesDictionaryPath, FileMode.Open, FileAccess.Read))
                {
                    //Parse the contents of the selected xaml dictionary file
                    var obj = XamlReader.Load(stream);

                    //Create a new resource dictionary instance
                    var resourceDictionary = obj as ResourceDictionary;

                    //Add the resource dictionary with styles to the application
                    Resources.MergedDictionaries.Add(resourceDictionary);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Could not load styles.xaml");
                Trace.TraceError(ex.Message);
            }

        }

        private void LoadCorrectCulture()
        {
            // resets the culture if needed
            Global.AppCulture = Thread.CurrentThread.CurrentUICulture;
            // The current UI culture is stored first, so Global.AppCulture still holds a usable
            // value if the configured culture name is rejected.
            try
            {
                Global.AppCulture = new System.Globalization.CultureInfo(UpdaterUI.Properties.Settings.Default.Culture);
                System.Threading.Thread.CurrentThread.CurrentCulture = Global.AppCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = Global.AppCulture;
                // Overriding the default Language for every FrameworkElement makes WPF bindings
                // and formatting follow the chosen culture; WPF allows this override only once per
                // type.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(
                  System.Windows.Markup.XmlLanguage.GetLanguage(Global.AppCulture.IetfLanguageTag)));
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failure to set the culture");
                Trace.TraceError(ex.Message);
            }
        }

        private void LoadCustomTraceListener()
        {
            try
            {
                // The assembly is searched in Config.InstallDir first and then in the Windows
                // system directory; if neither holds it, no listener is added.
                string strUpdaterUIWPFDebugPath = Path.Combine(Config.InstallDir, "WPFDebug.dll");
                if (!File.Exists(strUpdaterUIWPFDebugPath))
                {
                    strUpdaterUIWPFDebugPath = Path.Combine(Environment.SystemDirectory, "WPFDebug.dll");
                    if (!File.Exists(strUpdaterUIWPFDebugPath))
                        return;
                }

                Assembly updaterUIDebugAssembly = Assembly.LoadFrom(strUpdaterUIWPFDebugPath);
                if (null == updaterUIDebugAssembly)
                    return;
                // A missing type or one not derived from TraceListener ends the method silently,
                // while a failing constructor is traced as a warning.
                Type updaterUITraceListenerType = updaterUIDebugAssembly.GetType("WPFDebug.TraceListener");
                if (null == updaterUITraceListenerType)
                    return;

                TraceListener updaterUITraceListener = Activator.CreateInstance(updaterUITraceListenerType) as TraceListener;
                if (null == updaterUITraceListener)
                    return;

                if (!Trace.Listeners.Contains(updaterUITraceListener))
                    Trace.Listeners.Add(updaterUITraceListener);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ex.Message);
            }
        }
    }
}
