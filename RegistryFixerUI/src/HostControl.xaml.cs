using System.Windows;
using System.Windows.Controls;
using BELVIVEL.Common;

namespace RegistryFixerUI
{
    /// <summary>
    /// The tool's entry control: a frame that opens the main page on first load.
    /// </summary>
    public partial class HostControl : UserControl, IToolUI
    {
        public HostControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (navigationFrame.Content == null)
                navigationFrame.Navigate(new MainPage());
        }

        public void Refresh()
        {
        }
    }
}
