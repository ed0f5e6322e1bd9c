/*
 * Start page of the web files cleaner, bound to the shared WebFilesVM. On load it restores which
 * browser sections are checked from the IE, Firefox and Chrome settings and updates the select-all
 * box. Each checkbox change works out again whether scanning is allowed and writes the choices
 * back to settings. Starting a scan copies each section's checked state onto all of its options
 * before switching to the scan view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.ViewModel;
using SOLLATRA.Data;
using System.ComponentModel;
using SOLLATRA.Settings;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for WebFilesStart.xaml
    /// </summary>
    public partial class WebFilesStart : UserControl
    {
        private WebFilesViewModel _vm;

        public WebFilesStart()
        {
            InitializeComponent();

            _vm = WebFilesViewModel.WebFilesVM;
            this.DataContext = _vm;

            // EnableScanning starts as true here; the checkbox handlers later replace it with the
            // result of CanScan().
            _vm.EnableScanning = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            MainControl.SollatraMainControl.SetTabToggleButtonStatus("WebFilesCleaner", true);

            LoadSelBrowsers();
            UpdateSelectAllStatus();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            WebFilesViewModel.WebFilesVM.EnableScanning = WebFilesViewModel.WebFilesVM.CanScan();

            UpdateSelectAllStatus();
            SaveSelBrowsers();
        }

        /// <summary>
        /// Checks select-all only when every visible section is checked; hidden sections are
        /// ignored, so with no visible sections the box ends up checked.
        /// </summary>
        private void UpdateSelectAllStatus()
        {
            bool isAll = true;
            foreach (BrowserSection sect in WebFilesViewModel.WebFilesVM.BrowserSections)
            {
                if (!sect.IsChecked && sect.SectionVisibility == Visibility.Visible)
                    isAll = false;
            }
            SelectAllCheckBox.IsChecked = isAll;
        }

        private void OnSelectAll(object sender, RoutedEventArgs e)
        {
            foreach (BrowserSection sect in _vm.BrowserSections)
            {
                if (sect.SectionVisibility == Visibility.Visible)
                    sect.IsChecked = SelectAllCheckBox.IsChecked.GetValueOrDefault() && SelectAllCheckBox.IsChecked.HasValue;
            }
            SaveSelBrowsers();

            _vm.EnableScanning = _vm.CanScan();
        }

        private void OnScan(object sender, RoutedEventArgs e)
        {
            // Options take their section's checked state, so the scan covers every option of a
            // checked section and none of an unchecked one.
            foreach (BrowserSection sect in _vm.BrowserSections)
                foreach (BrowserOption opt in sect.BrowserOptions)
                    opt.IsChecked = sect.IsChecked;

            WebFilesTabItem.WebFilesContainer.SwitchToView(WebFilesTabItem.WebFilesView.Scan);
        }

        /// <summary>
        /// Sections whose Index is not IE, Firefox or Chrome keep their current IsChecked.
        /// </summary>
        private void LoadSelBrowsers()
        {
            // Load by user options.
            foreach (BrowserSection browser in WebFilesViewModel.WebFilesVM.BrowserSections)
            {
                if (browser.Index == WebFilesViewModel.BrowserIndex.IE)
                    browser.IsChecked = SettingsVM.VM.WebCleanIE;
                if (browser.Index == WebFilesViewModel.BrowserIndex.FIREFOX)
                    browser.IsChecked = SettingsVM.VM.WebCleanFirefox;
                if (browser.Index == WebFilesViewModel.BrowserIndex.CHROME)
                    browser.IsChecked = SettingsVM.VM.WebCleanChrome;
            }
        }

        private void SaveSelBrowsers()
        {
            foreach (BrowserSection browser in WebFilesViewModel.WebFilesVM.BrowserSections)
            {
                if (browser.Index == WebFilesViewModel.BrowserIndex.IE)
                    SettingsVM.VM.WebCleanIE = browser.IsChecked;
                if (browser.Index == WebFilesViewModel.BrowserIndex.FIREFOX)
                    SettingsVM.VM.WebCleanFirefox = browser.IsChecked;
                if (browser.Index == WebFilesViewModel.BrowserIndex.CHROME)
                    SettingsVM.VM.WebCleanChrome = browser.IsChecked;
            }
        }
    }
}
