/*
 * Runs the page where the user picks registry sections to scan in either a normal or an advanced
 * mode. The page keeps one view model, which is its DataContext and is handed to the progress page
 * on scan. When the page loads, it wraps every section in a single "select all" group that the
 * list binds to. Each section change recomputes that group's checked state and whether scanning is
 * allowed. The mode buttons swap which sections can be edited and which description text is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Navigation;
using BELVIVEL.Common;
using BELVIVEL.Controls;
using RegistryFixer.Settings.UI;


namespace RegistryFixerUI
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Shared with ProgressPage in OnScan, so the scan works on the sections selected here.
        /// </summary>
        readonly ViewModel _vm;
        /// <summary>
        /// Holds only the single "select all" group added in OnLoaded; it is empty before that,
        /// which is why every use of index 0 checks Count first.
        /// </summary>
        private List<ViewModel.RegistryGroup> _groups = new List<ViewModel.RegistryGroup>();

        public MainPage()
        {
            InitializeComponent();
            _vm = new ViewModel();
            DataContext = _vm;

            //we computer group checkstate according to all registry section checkstates.
            foreach (RegistrySection section in _vm.RegistrySections)
            {
                // Subscribing before the assignments below means the handler may run during them;
                // _groups is still empty then, so only the scan button would be affected.
                section.CheckChanged += OnSectionCheckChanged;
                section.IsChecked = true;
                // Pages start in normal mode: every section selected, with per-section checkboxes
                // hidden until advanced mode reveals them.
                section.IsCheckBoxVisible = false;
                section.CheckBoxVisibility = Visibility.Visible;
            }

            _vm.bCurrentToolModeIsNormal = true;
        }

        void OnCanDone(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void OnSectionCheckChanged(object sender, System.ComponentModel.HandledEventArgs e)
        {
            sectionCheckChanged();
        }

        private void sectionCheckChanged()
        {
            // Both flags start true and each section clears one; for example, with one section
            // checked out of two, both end false, so the group is cleared and scanning stays
            // enabled.
            bool bAllIsChecked = true;
            bool bAllIsNotChecked = true;

            foreach (RegistrySection section in _vm.RegistrySections)
            {
                if (section.IsChecked)
                    bAllIsNotChecked = false;
                else
                    bAllIsChecked = false;
            }

            if (_groups.Count > 0)
                _groups[0].IsSelected = bAllIsChecked;

            // Scanning is disabled only when no section at all is checked.
            if (bAllIsNotChecked)
                buttonScan.IsEnabled = false;
            else
                buttonScan.IsEnabled = true;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel.RegistryGroup groupAll = new ViewModel.RegistryGroup();
            groupAll.GroupHeader =    RegistryFixerUI.Properties.Resources.ResourceManager.GetString("IDS_SELECTALL");
            groupAll.IsSelected = true;
            // The group shares the view model's collection, so the group checkbox and the
            // individual checkboxes act on the same section objects.
            groupAll.RegistrySections = _vm.RegistrySections;

            _groups.Add(groupAll);

            RegList.DataContext = _groups;
            //currentMode is normal
            if (_vm.bCurrentToolModeIsNormal)
            {
                buttonNormal.IsChecked = true;
                buttonNormal.IsEnabled = false;

                buttonAdvanced.IsEnabled = true;
            }
            else
            {
                buttonAdvanced.IsChecked = true;
                buttonNormal.IsEnabled = true;

                buttonAdvanced.IsEnabled = false;
            }

            // Repeated here because the group did not exist when the constructor's assignments
            // ran.
            sectionCheckChanged();

            this.ClipBorder.UpdateLayout();
            // Sizes the clip to the scroll view once layout is done; later resizes are handled by
            // OnClipBorderSizeChanged, which uses ClipBorder's size instead.
            this.ClipRect.Rect = new System.Windows.Rect(0, 0, this.ScrollView.ActualWidth, this.ScrollView.ActualHeight);
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonAdvancedChecked(object sender, RoutedEventArgs e)
        {
            buttonNormal.IsEnabled = true;
            buttonAdvanced.IsEnabled = false;

            // The mode-flag guard makes repeated Checked events harmless; only a real switch from
            // normal shows the checkboxes and header and changes the texts.
            if (_vm.bCurrentToolModeIsNormal == true)
            {
                _vm.bCurrentToolModeIsNormal = false;
                buttonNormal.IsChecked = false;

                if (_groups.Count > 0)
                    _groups[0].GroupHeaderVisible = true;

                foreach (RegistrySection section in _vm.RegistrySections)
                    section.IsCheckBoxVisible = true;

                sectionCheckChanged();

                textToolmodeDescription.Text = RegistryFixerUI.Properties.Resources.ResourceManager.GetString("IDS_INFO6");
                textScanModeDescription.Text = RegistryFixerUI.Properties.Resources.ResourceManager.GetString("IDS_SCANMODE_DESCRIPTION_ADVANCED");
            }
        }

        private void ButtonNormalChecked(object sender, RoutedEventArgs e)
        {
            buttonNormal.IsEnabled = false;
            buttonAdvanced.IsEnabled = true;
            // Enabled unconditionally because switching to normal re-checks every section below.
            buttonScan.IsEnabled = true;

            if (_vm.bCurrentToolModeIsNormal == false)
            {
                _vm.bCurrentToolModeIsNormal = true;
                buttonAdvanced.IsChecked = false;

                if (_groups.Count > 0)
                    _groups[0].GroupHeaderVisible = false;

                foreach (RegistrySection section in _vm.RegistrySections)
                {
                    // Normal mode discards any advanced-mode deselections, so a later switch back
                    // to advanced starts with every section selected.
                    section.IsChecked = true;
                    section.IsCheckBoxVisible = false;
                }

                textToolmodeDescription.Text = RegistryFixerUI.Properties.Resources.ResourceManager.GetString("IDS_INFO1");
                textScanModeDescription.Text =  RegistryFixerUI.Properties.Resources.ResourceManager.GetString("IDS_SCANMODE_DESCRIPTION_NORMAL");
            }
        }

        private void OnScan(object sender, RoutedEventArgs e)
        {
            ProgressPage progressPage = new ProgressPage();
            progressPage.Return += ProgressPage_Return;           
            // Set before navigating so the progress page already has the view model when it is
            // shown.
            progressPage._vm = _vm;
            NavigationService.Navigate(progressPage);
        }

        void ProgressPage_Return(object sender, ReturnEventArgs<object> e)
        {
        }

        void OnWizardButton(object sender, RoutedEventArgs e)
        {
            var args = e as WizardButtonEventArgs;
            switch (args.Button)
            {
                case BUTTONS.HELP:
                    System.Int32 helpContext = 500;
                    Commands.Help.Execute(helpContext, this);
                    break;
                case BUTTONS.SETTINGS:
                    {
                        NavigationService.Navigate(new SettingsPage());
                    }
                    break;
                case BUTTONS.DONE:
                    Commands.Done.Execute(null, this);
                    break;
                case BUTTONS.BACK:
                    // BACK runs the same Done command as DONE.
                    Commands.Done.Execute(null, this);
                    break;
                default:
                    break;
            }
        }
        void OnGroupCheckBoxClick(object sender, RoutedEventArgs e)
        {
            // The sections and the scan button are updated directly here, so the result matches
            // what sectionCheckChanged would compute.
            bool isChecked = (bool)((CheckBox)sender).IsChecked;
            foreach (RegistrySection section in _vm.RegistrySections)
                section.IsChecked = isChecked;

            buttonScan.IsEnabled = isChecked;
        }

        void GoToUndo(object sender, MouseButtonEventArgs e)
        {
            // The command parameter joins the target and the tool title with a "|" separator.
            Commands.GoTo.Execute("undo-it|" + Properties.Resources.IDS_TOOLTITLE, this);
        }

        private void OnClipBorderSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ClipRect.Rect = new System.Windows.Rect(0,0,ClipBorder.ActualWidth,ClipBorder.ActualHeight);
        }

     
    }
}
