namespace EltaLinUI
{
    using System;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The portable launcher starts this program plainly to set up the portable copy, and with
        /// /shutdown to tear it down again.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            bool startup = !e.Args.Any(a => string.Equals(a, "/shutdown", StringComparison.OrdinalIgnoreCase));
            new MainWindow(startup).ShowDialog();
            Shutdown();
        }
    }
}
