/*
 * Shows a loading indicator with a caption held in the DisplayText dependency property, which
 * defaults to an empty string. The inner LoadingAnimation element's Running flag follows the
 * control's visibility: becoming visible starts it and becoming hidden stops it. Start and Stop
 * can also be called directly.
 */
namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for LoadingControl.xaml
    /// </summary>
    public partial class LoadingControl : System.Windows.Controls.UserControl
    {
        public static System.Windows.DependencyProperty DisplayTextProperty = 
                                System.Windows.DependencyProperty.Register
                                ("DisplayText", typeof(string),
                                typeof(PCAnalyzerUI.Controls.LoadingControl), 
                                new System.Windows.PropertyMetadata(string.Empty));

        public string DisplayText
        {
            get
            {
                return GetValue (DisplayTextProperty) as string;
            }
            set
            {
                SetValue(DisplayTextProperty, value);
            }
        }
        public LoadingControl()
        {
            InitializeComponent();
        }

        public void Start()
        {
            this.LoadingAnimation.Running = true;
        }

        public void Stop()
        {
            this.LoadingAnimation.Running = false;
        }

        private void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Reads the control's current IsVisible rather than the event arguments; both hold the
            // new state by the time this handler runs.
            if (this.IsVisible)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

    }
}
