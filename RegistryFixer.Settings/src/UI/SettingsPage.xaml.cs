/*
 * Binds the scan settings page to one MainSettingsData instance. The constructor fills every label
 * from localized resources and makes that instance the DataContext, so the XAML bindings and the
 * handlers below read and change the same object. Clicking Fixed or Network selects or clears
 * every drive of that type. OK saves and navigates back. Cancel navigates back without saving.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using RegistryFixer.Settings.Data;

namespace RegistryFixer.Settings.UI
{
    /// <summary>
    /// Scan settings: red/yellow items and the drives to scan. OK saves and goes back.
    /// </summary>
    public partial class SettingsPage : Page
    {
        /// <summary>
        /// Shared by the bindings, as DataContext, and by the click handlers, which change the same
        /// instance.
        /// </summary>
        private readonly MainSettingsData _data = new MainSettingsData();

        public SettingsPage()
        {
            InitializeComponent();
            textSettingsInfo.Text = Properties.Resources.IDS_SETTINGS_INFO;
            textDangerLevels.Text = Properties.Resources.IDS_DANGER_LEVELS;
            textDangerInfo.Text = Properties.Resources.IDS_DANGER_INFO;
            checkRed.Content = Properties.Resources.IDS_SHOW_RED_ITEMS;
            checkYellow.Content = Properties.Resources.IDS_SHOW_YELLOW_ITEMS;
            textDrivesToScan.Text = Properties.Resources.IDS_DRIVES_TO_SCAN;
            checkFixed.Content = Properties.Resources.IDS_FIXED;
            checkNetwork.Content = Properties.Resources.IDS_NETWORK;
            textSelectedDrives.Text = Properties.Resources.IDS_SELECTED_DRIVES;
            buttonOK.Content = Properties.Resources.IDS_OK;
            buttonCancel.Content = Properties.Resources.IDS_CANCEL;
            DataContext = _data;
        }

        /// <summary>
        /// Sets Selected on each drive whose DriveType equals type and leaves drives of other types
        /// as they are; an empty drive list changes nothing.
        /// </summary>
        private void SelectDrives(DriveType type, bool select)
        {
            foreach (Drive drive in _data.Drives)
                if (drive.DriveType == type)
                    drive.Selected = select;
        }

        private void OnFixedClick(object sender, RoutedEventArgs e)
        {
            // The flag is compared with != true, so null counts like false. Example: a flag of
            // false or null selects every fixed drive, and a flag of true clears them.
            SelectDrives(DriveType.Fixed, _data.ScanFixedDrives != true);
        }

        private void OnNetworkClick(object sender, RoutedEventArgs e)
        {
            SelectDrives(DriveType.Network, _data.ScanNetworkDrives != true);
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // Save runs before GoBack, so the settings are stored before the page is left.
            _data.Save();
            NavigationService.GoBack();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Leaves without calling Save, so the changes made on this page are not stored.
            NavigationService.GoBack();
        }
    }
}
