/*
 * Shows the web files section of the overview and lets the user clean it from there. Outside the
 * designer it binds to the shared WebFilesViewModel, so its state matches what the overview page
 * changes. On load it copies the section visibility from MainViewModel and, only if visible,
 * prepares the clean button and collapses the section. Clicking the header toggles expansion and
 * its icon, and the clean-all box spreads to every browser section and option before cleaning is
 * re-evaluated.
 */
using SOLLATRA.Data;
using SOLLATRA.ViewModel;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for OverViewWebFilesResultControl.xaml
    /// </summary>
    public partial class OverViewWebFilesResultControl : UserControl
    {
       
        /// <summary>
        /// Stays null in design mode; the handlers that use it are only reached at run time.
        /// </summary>
        private WebFilesViewModel _vm;
        public OverViewWebFilesResultControl()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                _vm = WebFilesViewModel.WebFilesVM;
                DataContext = _vm;
            }
        }

       

        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The icon shows the action a click will take: expand while collapsed, contract while
            // expanded.
            if (this.WebFilesSection.IsExpanded)
            {
                this.WebFilesSection.IsExpanded = false;
                this.ImageExpander.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/SOLLATRA;component/Resources/Images/expand.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                this.WebFilesSection.IsExpanded = true;
                this.ImageExpander.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/SOLLATRA;component/Resources/Images/contract.png", UriKind.RelativeOrAbsolute));
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The clean-all state is copied to every browser section without checking
            // SectionVisibility, and each option follows its section's flag.
            foreach (BrowserSection browserSection in _vm.BrowserSections)
            {
                browserSection.IsChecked = _vm.IsCleanAllChecked;
                foreach (var option in browserSection.BrowserOptions)
                {
                    option.IsChecked = browserSection.IsChecked;
                }
            }
            _vm.EnableCleaning = _vm.CanClean();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            this.WebFilesSection.Visibility = MainViewModel.MainVM.SectionVisibilityWebFiles;
            // A hidden section returns here and leaves the clean button state as it was.
            if (this.WebFilesSection.Visibility != Visibility.Visible)
            {
                return;
            }

            _vm.ButtonCleanVisiblity = Visibility.Visible;
            _vm.EnableCleaning = _vm.CanClean();
            // The button text is looked up by resource key at run time.
            _vm.ButtonCleanText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Clean");
            this.WebFilesSection.IsExpanded = false;
            this.ImageExpander.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/SOLLATRA;component/Resources/Images/expand.png", UriKind.RelativeOrAbsolute));
        }

        private void ButtonClean_Click(object sender, RoutedEventArgs e)
        {
            // If the expired-message command can execute, it runs instead and no cleaning starts.
            if (BELVIVEL.Common.Commands.ExpiredMessage.CanExecute(null, this))
            {
                BELVIVEL.Common.Commands.ExpiredMessage.Execute(null, this);
                return;
            }
                _vm.Clean();
        }
    }
}
