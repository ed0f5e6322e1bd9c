/*
 * Starts the WPF application, merging an optional Styles.xaml from the base directory into the
 * application resources and applying the culture named in settings. The constructor loads the
 * styles at once and hooks Startup. At startup the culture is set first, and then the styles are
 * loaded again. A failure in either step is written to Trace and does not stop the app.
 */
namespace SubscriptionReminder {
    
    
    /// <summary>
    /// program entry point
    /// </summary>
    public partial class App : global::System.Windows.Application {
        
        /// <summary>
        /// App constructor
        /// </summary>
        public App() {
                this.LoadAppResources();
                this.Startup += new System.Windows.StartupEventHandler(this.OnAppStartup);
            }

        /// <summary>
        /// Handles the app startup, specifically loading the appropriate localization
        /// </summary>
        public void OnAppStartup(object sender, System.Windows.StartupEventArgs e) {
                this.LoadCorrectCulture();
                this.LoadAppResources();
            }
        
        /// <summary>
        /// Loads all the application resources
        /// </summary>
        public void LoadAppResources() {
            // Load in the latest styles.
            string assemblyLocation = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Styles.xaml");
            // A missing Styles.xaml is not an error; the app keeps whatever resources it already
            // has.
            if (!System.IO.File.Exists(assemblyLocation)) {
                return;
            };
            // Read or parse errors are caught below and only traced.
            try {
                using (System.IO.FileStream fs = new System.IO.FileStream(assemblyLocation, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                    global::System.Windows.ResourceDictionary track = System.Windows.Markup.XamlReader.Load(fs) as global::System.Windows.ResourceDictionary;
                    this.Resources.MergedDictionaries.Add(track);
                }
            }
            catch (System.Exception e) {
                System.Diagnostics.Trace.TraceError("Could not load styles.xaml");
                System.Diagnostics.Trace.TraceError(e.Message);
            }
        }
        
        /// <summary>
        /// Loads the culture based on the current settings
        /// </summary>
        private void LoadCorrectCulture() {
            // Starts from the thread's current UI culture, so if the CultureInfo constructor
            // rejects the configured name, AppCulture still holds a usable value.
            SubscriptionReminder.Global.AppCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try {
                SubscriptionReminder.Global.AppCulture = new System.Globalization.CultureInfo(SubscriptionReminder.Properties.Settings.Default.Culture);
                System.Threading.Thread.CurrentThread.CurrentCulture = SubscriptionReminder.Global.AppCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = SubscriptionReminder.Global.AppCulture;
                // Overriding the Language default makes WPF elements use this culture's IETF tag,
                // for example when formatting in bindings, instead of en-US.
                System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(typeof(System.Windows.FrameworkElement), new System.Windows.FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(SubscriptionReminder.Global.AppCulture.IetfLanguageTag)));
            }
            catch (System.Exception e) {
                System.Diagnostics.Trace.TraceError("Failure to set the culture");
                System.Diagnostics.Trace.TraceError(e.Message);
            }
        }
        
    }
}
