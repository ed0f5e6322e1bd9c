/*
 * Code-behind for an expandable result panel of browser sections and options. A header click
 * toggles the ResultItem expander and its expand or contract icon, and the panel opens expanded on
 * load. Checkbox clicks sync a section with its options, then update the static view model's
 * select-all flag and, in the Fix_Waiting status only, its cleaning enablement. A preview wheel
 * handler forwards scrolling to outer containers once the inner ScrollViewer cannot move further.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SOLLATRA.Data;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for WebExpanderResultControl.xaml
    /// </summary>
    public partial class WebExpanderResultControl : UserControl
    {
        public WebExpanderResultControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The expand image is shown while collapsed and the contract image while expanded.
        /// </summary>
        void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ResultItem.IsExpanded)
            {
                ResultItem.IsExpanded = false;
                ImageExpander.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SOLLATRA;component/Resources/Images/expand.png", UriKind.RelativeOrAbsolute));

            }
            else
            {
                ResultItem.IsExpanded = true;
                ImageExpander.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SOLLATRA;component/Resources/Images/contract.png", UriKind.RelativeOrAbsolute));
            }
        }
        /// <summary>
        /// Section and option states must be final before the view-model checks below run. A sender
        /// that is not a CheckBox fails at the DataContext access.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb.DataContext is BrowserOption)
            {
                // Checking an option re-derives its section's box from IsAllOptionsSelected.
                var curBrowserOption = (BrowserOption)cb.DataContext;
                var curSectionContext = curBrowserOption.UIParent;
                curSectionContext.IsChecked = curSectionContext.IsAllOptionsSelected();
            }
            else if (cb.DataContext is BrowserSection)
            {
                // Checking a section copies its state to every option it holds.
                var curSection = (BrowserSection)cb.DataContext;
                foreach (var browseroption in curSection.BrowserOptions)
                {
                    browseroption.IsChecked = curSection.IsChecked;
                }
            }
            WebFilesViewModel.WebFilesVM.IsCleanAllChecked = WebFilesViewModel.WebFilesVM.IsAllVisibleOptionChecked();
            // Outside Fix_Waiting, EnableCleaning is left unchanged.
            if (WebFilesViewModel.WebFilesVM.ProgressStatus == WebFilesProgressStatus.Fix_Waiting)
            {
                WebFilesViewModel.WebFilesVM.EnableCleaning = WebFilesViewModel.WebFilesVM.CanClean();
            }
        }
        
        void WebHandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollviewTmp = sender as ScrollViewer;
            if (scrollviewTmp != null
            && e.Handled == false
                && sender != null)
            {
                // Example: with ExtentHeight 800 and ViewportHeight 300, the bottom offset is 500.
                // Wheeling down at 500, or up at 0, forwards the event; any other position scrolls
                // the inner viewer.
                if ((e.Delta > 0 && scrollviewTmp.VerticalOffset == 0)
                    || (e.Delta <= 0
                        && scrollviewTmp.VerticalOffset >= (scrollviewTmp.ExtentHeight - scrollviewTmp.ViewportHeight)))
                {
                    // Handling the original stops the inner viewer from using it. The copy is
                    // raised as a bubbling MouseWheel from this control, so a parent can scroll.
                    e.Handled = true;

                    var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = MouseWheelEvent;
                    eventArg.Source = sender;
                    RaiseEvent(eventArg);

                }
            }

        }
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // At design time nothing is set. At run time the panel opens expanded, matching the
            // contract icon.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            ResultItem.IsExpanded = true;
            ImageExpander.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SOLLATRA;component/Resources/Images/contract.png", UriKind.RelativeOrAbsolute));
        }
    }
}
