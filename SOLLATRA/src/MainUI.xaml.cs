/*
 * Embeds the tool's navigation frame, which starts on a new MainControl page, and saves history
 * only while that page is the frame's current content.
 */
namespace SOLLATRA
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using BELVIVEL.Common;
    using SOLLATRA.Utilities;
    using SOLLATRA.ViewModel;

    /// <summary>
    /// Interaction logic for MainUI.xaml
    /// </summary>
    public partial class MainUI : UserControl, IToolUI
    {
        private object _content;
        public MainUI()
        {
            InitializeComponent();
            navigaationFrame.Navigate(new MainControl());
        }

        void IToolUI.Refresh()
        {
        }

        /// <summary>
        /// When user close SOLLATRA program..save History.
        /// </summary>
        public void Save()
        {
            if (this._content is MainControl)
            {
                (this._content as MainControl).Save();
            }
        }
        private void OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Tracks the frame's current page, so after navigating to settings, Save does nothing
            // until the frame returns to MainControl.
            this._content = e.Content;
        }
    }
}
