/*
 * Spins a canvas as a loading indicator: once the control loads, a dispatcher timer rotates the
 * canvas transform every 100 ms until StopAnimation halts the timer.
 */
namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for LoadingAnimationControl.xaml
    /// </summary>
    public partial class LoadingAnimationControl : System.Windows.Controls.UserControl
    {
        private System.Windows.Threading.DispatcherTimer m_AnimationTimer = null;
        private delegate void AnimationDelegate();

        public LoadingAnimationControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.m_AnimationTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
            this.m_AnimationTimer.Tick += new System.EventHandler(this.OnAnimationTimer);
            this.m_AnimationTimer.Interval = System.TimeSpan.FromMilliseconds(100);
            this.m_AnimationTimer.Start();
        }

        private void OnAnimationTimer (object sender, System.EventArgs e)
        {
            // Each tick turns 30 degrees, so a full turn takes 12 ticks, about 1.2 seconds.
            // Reaching 360 resets the angle to 0, keeping it between 0 and 330.
            this.CanvasTransform.Angle += 30;

            if (this.CanvasTransform.Angle >= 360)
            {
                this.CanvasTransform.Angle = 0;
            }

        }

        /// <summary>
        /// Works only after the control has loaded, because the timer is created in the Loaded
        /// handler.
        /// </summary>
        public void StopAnimation()
        {
            this.m_AnimationTimer.Stop();
        }
    }
}
