/*
 * A settings page with nothing to store: it only builds its XAML content, saves nothing and
 * reports itself as not enabled.
 */
using System;
using System.Windows.Controls;
using PCAnalyzerUI.Classes;
using PCAnalyzerUI.Interfaces;

namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for PlaceholderTriggerSettings.xaml
    /// </summary>
    public partial class PlaceholderTriggerSettings : UserControl, ISettingsPage
    {
        public event EventHandler<OnSettingEnabledEventArgs> OnSettingEnabled;

        public PlaceholderTriggerSettings()
        {
            InitializeComponent();
        }

        void ISettingsPage.StoreSettings()
        {
        }
        bool ISettingsPage.IsEnabled()
        {
            // Returns false without reading any control state.
            return false;
        }
    }
}
