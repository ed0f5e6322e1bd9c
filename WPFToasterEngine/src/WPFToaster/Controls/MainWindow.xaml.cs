using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace WPFToaster.Controls
{
    /// <summary>
    /// The toaster window that ToasterManager fills from a template: the title, the template's content
    /// in DynamicContent, a close button while IsCloseable, and with AutoFade a timer that fades the
    /// window out and closes it FadeAfter seconds after it loads. It sits at the bottom-right of the
    /// work area.
    /// </summary>
    public partial class MainWindow : Window
    {
        private DispatcherTimer m_FadeTimer;

        public MainWindow()
        {
            InitializeComponent();
        }

        public bool AutoFade { get; set; }

        public int FadeAfter { get; set; }

        public bool IsCloseable
        {
            get { return CloseButton.Visibility == Visibility.Visible; }
            set { CloseButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Stops the fade timer, and a fade already running, so the window stays until closed.
        /// </summary>
        public void StopTimer()
        {
            if (null != m_FadeTimer)
            {
                m_FadeTimer.Stop();
            }
            BeginAnimation(OpacityProperty, null);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Left = SystemParameters.WorkArea.Right - ActualWidth;
            Top = SystemParameters.WorkArea.Bottom - ActualHeight;

            if (AutoFade)
            {
                m_FadeTimer = new DispatcherTimer();
                m_FadeTimer.Interval = TimeSpan.FromSeconds(FadeAfter);
                m_FadeTimer.Tick += new EventHandler(OnFadeTimer);
                m_FadeTimer.Start();
            }
        }

        private void OnFadeTimer(object sender, EventArgs e)
        {
            m_FadeTimer.Stop();
            DoubleAnimation fade = new DoubleAnimation(0.0, TimeSpan.FromSeconds(1));
            fade.Completed += (object s, EventArgs args) => Close();
            BeginAnimation(OpacityProperty, fade);
        }

        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            StopTimer();
            Close();
        }
    }
}
