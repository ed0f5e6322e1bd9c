using System;
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Settings
{
    /// <summary>
    /// The tool's options (wizard bar OPTIONS). Back returns through the Frame journal to the
    /// kept-alive MainControl.
    /// </summary>
    public partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
            cmbNameSimilar.ItemsSource = Enum.GetValues(typeof(SettingsVM.EmNameSimilar));
            cmbSizeSimilar.ItemsSource = Enum.GetValues(typeof(SettingsVM.EmSizeSimilar));
            DataContext = SettingsVM.VM;
        }

        private void OnBack(object sender, RoutedEventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }
    }
}
