/*
 * Serializes startup across processes with a named system mutex, adds a toaster from the startup
 * arguments, releases the mutex, then shuts the application down.
 */
using System.Windows;
using WPFToasterEngine.Classes;
using System.Diagnostics;
using System.Threading;

namespace WPFToaster
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            Mutex mutex = new Mutex(false, "WPFToaster");
            try
            {
                // If a previous owner ended without releasing the mutex, WaitOne still grants
                // ownership and throws AbandonedMutexException, so swallowing it lets startup
                // continue.
                mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {

            }

            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.RealTime;
            Thread.CurrentThread.Priority = ThreadPriority.Highest;
            ToasterManager.Instance.AddToaster(e);
            mutex.ReleaseMutex();

            this.Shutdown();
        }
    }
}
