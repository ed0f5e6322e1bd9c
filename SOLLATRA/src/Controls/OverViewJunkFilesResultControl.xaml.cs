/*
 * Code-behind for a junk-file result panel bound to the shared JunkFileViewModel.JunkFileVM. It
 * keeps the header check box, the row check boxes and the clean button in step with the IsSelected
 * flags of SelectedActions. The header pushes its state down to every action, while a row click
 * recomputes both the header and the button from all actions. A markup-extension converter maps a
 * JunkTaskState to title visibility.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static BELVIVEL.Common.Commands;
using System.Windows.Media.Imaging;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for OverViewJunkFilesResultControl.xaml
    /// </summary>
    public partial class OverViewJunkFilesResultControl : UserControl
    {
        JunkFileViewModel _vm = null;
        public OverViewJunkFilesResultControl()
        {
            InitializeComponent();
            _vm = JunkFileViewModel.JunkFileVM;
            this.DataContext = _vm;
        }

        #region Control Events
        /// <summary>
        /// Toggles ResultItem's expansion and swaps the arrow image to match: a collapsed item
        /// shows expand.png and an expanded one shows contract.png.
        /// </summary>
        void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ResultItem.IsExpanded)
            {
                ResultItem.IsExpanded = false;
                ImageExpander.Source = new BitmapImage(new Uri("/SOLLATRA;component/Resources/Images/expand.png", UriKind.RelativeOrAbsolute));;
            }
            else
            {
                ResultItem.IsExpanded = true;
                ImageExpander.Source = new BitmapImage(new Uri("/SOLLATRA;component/Resources/Images/contract.png", UriKind.RelativeOrAbsolute));
            }
        }
        void OnTitleCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;

            foreach (var action in _vm.SelectedActions)
            {
                // Only a definite true selects the actions; false or indeterminate (null) clears
                // IsSelected on every action.
                action.IsSelected = (checkBox.IsChecked == true) && (checkBox.IsChecked.HasValue);
            }
            // Enabled when the header is checked or indeterminate, and disabled only when it is
            // false.
            btnCleanNow.IsEnabled = (checkBox.IsChecked == true) || (checkBox.IsChecked == null);
        }
        void OnCellCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            bool titleIsSelected = true;
            bool cleanIsEnable = true;
            // cleanIsEnable stays true only while no action is selected, so the button is enabled
            // once any action is selected. For example, three actions with one selected leave both
            // flags false, which unchecks the header and enables the button. An empty list leaves
            // both flags true, which checks the header and disables the button.
            foreach (var action in _vm.SelectedActions)
            {
                if (!action.IsSelected)
                    titleIsSelected = false;
                if (action.IsSelected)
                    cleanIsEnable = false;
            }
            CheckBoxJunkFile.IsChecked = titleIsSelected;
            btnCleanNow.IsEnabled = !cleanIsEnable;
        }

        void ButtonClean_Click(object sender, RoutedEventArgs e)
        {
            // If the ExpiredMessage command can run here, it runs instead of cleaning, and the
            // method returns with the button left as it was.
            if (ExpiredMessage.CanExecute(null, this))
            {
                ExpiredMessage.Execute(null, this);
                return;
            }
            // Disabled before Clean runs; within this class, only OnLoaded turns it back on.
            btnCleanNow.IsEnabled = false;
            _vm.Clean();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            btnCleanNow.IsEnabled = true;

            // The list source and the button label are set on every Loaded event, so showing the
            // control again re-enables the button and restores the IDS_WEB_Clean text.
            lstResult.ItemsSource = _vm.SelectedActions;
            _vm.CleanButtonText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Clean");
        }
        #endregion
        private delegate void TaskEventHandler(object sender, TaskEventArgs e);
    }
}
namespace SOLLATRA.Controls
{
    using SOLLATRA.ViewModel;
    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// With parameter "true", the element is visible in the Ready, Scanning and ScanFinish states
    /// and collapsed otherwise. Any other parameter gives the reverse. A value that is not a
    /// JunkTaskState always collapses.
    /// </summary>
    class JunkTaskState2TitleVisibilityConverter : MarkupExtension, IValueConverter
    {
        private static JunkTaskState2TitleVisibilityConverter Instance = new JunkTaskState2TitleVisibilityConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is JunkFileViewModel.JunkTaskState)
            {
                // A null parameter casts to null and takes the reverse branch; a parameter that is
                // not a string makes this cast throw.
                var param = (string)parameter;
                var state = (JunkFileViewModel.JunkTaskState)value;
                
                if((state == JunkFileViewModel.JunkTaskState.Scanning) || 
                    state == JunkFileViewModel.JunkTaskState.Ready || 
                    state ==JunkFileViewModel.JunkTaskState.ScanFinish)
                {
                    if (param == "true")
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                else
                {
                    if (param == "true")
                        return Visibility.Collapsed;
                    else
                        return Visibility.Visible;
                }
             
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use of this markup extension returns the same static instance, which
            // keeps no per-binding state.
            return Instance;
        }
    }
}
