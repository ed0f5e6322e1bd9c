/*
 * Runs either a startup or a shutdown sequence from EltaLinUtilities on a background thread and
 * shows its progress in this window. The constructor flag picks the sequence. On load, the window
 * subscribes to the utility's events, sizes the progress bar to the operation count and starts the
 * worker. Progress and completion events are marshalled to the UI thread through the Dispatcher,
 * and completion hides the window.
 */
namespace EltaLinUI
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Resources;

    using BELVIVEL.Common;
    using EltaLin.Classes;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private Assembly _Assembly;
        private ResourceManager _ResourceManager;

        private bool _bStartup = true;

        public MainWindow(bool bStartup)
        {
            _bStartup = bStartup;
            InitializeComponent();

            _Assembly = this.GetType().Assembly;
            // The base name must match the embedded resources, because OnAntivirusDetected looks
            // up IDS_AV_WARNING through this manager.
            _ResourceManager = new ResourceManager("EltaLinUI.Properties.Resources", _Assembly);
        }

        /// <summary>
        /// The window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            EltaLinUtilities setup = new EltaLinUtilities();
            // Subscribed before StartupAQ or ShutdownAQ runs, so a detection raised during that
            // call is handled.
            setup.AntivirusDetectedEvent += OnAntivirusDetected;

            if (_bStartup)
                setup.StartupAQ();
            else
                setup.ShutdownAQ();
            // Attached before RunWorkerAsync, so events raised by ExecuteOperations reach these
            // handlers.
            setup.ProgressUpdateEvent += new EltaLinUtilities.ProgressUpdateEventHandler(OnProgressUpdateEvent);
            setup.OperationsCompletedEvent += new EltaLinUtilities.OperationsCompletedEventHandler(OnOperationsCompletedEvent);

            // Setup UI
            this.progressBar_status.Minimum = 0;
            // With Maximum set to the operation count, each CurrentOperation value fills the bar
            // proportionally; for example, operation 2 of 4 shows half.
            this.progressBar_status.Maximum = setup.OperationCount();
            this.progressBar_status.Value = 0;

            // Setup Backgroundworker
            var bw = new BackgroundWorker();
            // DoWork runs on a thread-pool thread, so it must not touch UI elements directly.
            bw.DoWork += (sx, ex) =>
            {
                if (_bStartup)
                    setup.ExecuteOperations(true);
                else
                    setup.ExecuteOperations(false);
            };

            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Handles the progress updates coming in from the backend.
        /// </summary>
        public void OnProgressUpdateEvent(object sender, ProgressUpdateEventArgs e)
        {
            // BeginInvoke queues the update on the UI thread without blocking the worker.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                textBlock_Status.Text = e.ProgressMessage;
                this.progressBar_status.Value = e.CurrentOperation;
            }));
        }

        /// <summary>
        /// Handles setup completion
        /// </summary>
        public void OnOperationsCompletedEvent(object sender, OperationsCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Visibility = System.Windows.Visibility.Hidden;
            }));
        }

        /// <summary>
        /// An antivirus app has been detected on the system that could interfere with shutdown.
        /// </summary>
        public void OnAntivirusDetected(object sender, string sDetected)
        {
            string sBase = _ResourceManager.GetString("IDS_AV_WARNING");
            // Turns the literal backslash-n sequences in the resource text into real line breaks.
            sBase = sBase.Replace("\\n", "\n");

            // Placeholder {0} receives the detected name and {1} receives the product name.
            string sText = string.Format(sBase, sDetected, Config.ProductName);

            MessageBox.Show(sText, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
