/*
 * Shows a splash window with Splash.png from the application's base directory, asks itself to
 * close after three seconds, and fades out before it actually closes. Every close request goes
 * through OnClosing, which cancels it and starts the "FadeOutStoryboard" resource once. When
 * OnCompleted runs, it sets the completion flag and calls Close again, and this time the close is
 * allowed. A hook on the window's message loop answers the registered WM_IS_SPLASH_SCREEN message
 * with 1, so a sender can tell this window is the splash screen.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SplashScreen
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set only in OnCompleted; while it is false, OnClosing cancels every close request.
        /// </summary>
        private bool m_bFadeOutCompleted = false;
        /// <summary>
        /// Keeps the storyboard from starting a second time when more close requests arrive during
        /// the fade, such as a timer tick followed by a user close.
        /// </summary>
        private bool m_bStoryboardStarted = false;

        #region ctor
        //******************************************************************************
        public MainWindow()
        //******************************************************************************
        {
            InitializeComponent();

            // Load and set the image from a hardcoded filename
            // If that fails, bail out
            try
            {
                string splashImage = AppDomain.CurrentDomain.BaseDirectory + "Splash.png";
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(splashImage, UriKind.Absolute);
                // OnLoad reads the whole image during EndInit, so the file is not held open
                // afterwards and a failure to read it is thrown inside this try block.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();

                SplashImage.Source = bi;
            }
            catch (Exception)
            {
                // If the image cannot be loaded, the window asks to close instead of showing an
                // empty splash.
                this.Close();
            }
        }

        #region WndProc
        //*****************************************************************************
        private IntPtr WindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool bHandled)
        //*****************************************************************************
        {
            if (msg == Win32.MESSAGE.WM_IS_SPLASH_SCREEN)
            {
                // Marking the message handled stops further processing, and the sender receives 1
                // as the result. Every other message returns zero with bHandled left false, so
                // normal handling goes on.
                bHandled = true;
                return new IntPtr(1);
            }
            else
            {
                return IntPtr.Zero;
            }
        }
        #endregion ctor

        #region Event Handlers
        #region OnSourceInitialized
        //*************************************************************************
        private void OnSourceInitialized(object sender, EventArgs e)
        //*************************************************************************
        {
            // create and start a timer to close the spash screen after three seconds
            DispatcherTimer dt = new DispatcherTimer();
            dt.Tick += new EventHandler(OnTimerTick);
            dt.Interval = new TimeSpan(0, 0, 3);
            dt.Start();

            // The native handle exists by the time SourceInitialized is raised, so the hook can be
            // attached here.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            HwndSource hwndSource = HwndSource.FromHwnd(hwnd);

            hwndSource.AddHook(new HwndSourceHook(WindowProc));
        }
        #endregion OnSourceInitialized

        #region OnClosing Event
        //*************************************************************************
        private void OnClosing(object sender, CancelEventArgs e)
        //*************************************************************************
        {
            if (!m_bFadeOutCompleted)
            {
                // We can't close excep tin our code.
                //
                // Start the fadeout if it hasn't been started
                if (!m_bStoryboardStarted)
                {
                    m_bStoryboardStarted = true;

                    Storyboard sb = this.FindResource("FadeOutStoryboard") as Storyboard;

                    sb.Begin();
                }
                // The close stays cancelled while the fade runs, including any repeated close
                // requests made during it.
                e.Cancel = true;


            }
        }
        #endregion OnClosing Event

        #region FadeOutComplete
        //*************************************************************************
        private void OnCompleted(object sender, EventArgs e)
        //*************************************************************************
        {
            m_bFadeOutCompleted = true;

            // This second Close passes through OnClosing because the flag is now true.
            this.Close();
        }
        #endregion FadeOutComplete

        //*************************************************************************
        private void OnTimerTick(object sender, EventArgs e)
        //*************************************************************************
        {
            // close the splash screen
            this.Close();
        }
        #endregion Event Handlers
        #endregion WndProc
    }
}
