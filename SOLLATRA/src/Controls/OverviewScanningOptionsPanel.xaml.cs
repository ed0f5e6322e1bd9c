/*
 * Panel of scan options. Outside the designer it binds to the main view model and lists
 * ScanOptionsGroups. The group checkbox copies its checked state to every scanning option and to
 * the first group's CanScanNow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;

using static BELVIVEL.Common.Commands;

using SOLLATRA.Data;
using SOLLATRA.ViewModel;
using SOLLATRA.Controls;

namespace SOLLATRA.Controls
{
    public partial class OverViewScanningOptionsPanel : UserControl
    {
        public OverViewScanningOptionsPanel()
        {
            InitializeComponent();
        }

        private void OnScanOptionsLoaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = MainViewModel.MainVM;
                scanningOptions.ItemsSource = MainViewModel.MainVM.ScanOptionsGroups;
            }
        }

        private void GroupCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value assumes a true or false state; an indeterminate (null) state would
            // throw here.
            bool isChecked = (sender as CheckBox).IsChecked.Value;
            foreach (var item in MainViewModel.MainVM.LstScanningOption)
            {
                item.IsChecked = isChecked;
            }

            // Only ScanOptionsGroups[0] is updated, and it gets the same value as the options.
            MainViewModel.MainVM.ScanOptionsGroups[0].CanScanNow = isChecked;
        }
    }
}
