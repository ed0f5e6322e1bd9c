/*
 * Result body of the overview. The constructor binds the large-file view button and the duplicates
 * view button to their own shared view models. A mouse wheel over an inner ScrollViewer that is
 * already at its top or bottom is re-raised from this control, so the wheel reaches its ancestors.
 * The view buttons first run the expired-message command when it can execute; otherwise they go to
 * the result page chosen by the button's Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static BELVIVEL.Common.Commands;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for OverViewResultBodyControl.xaml
    /// </summary>
    public partial class OverViewResultBodyControl : UserControl
    {
        public OverViewResultBodyControl()
        {
            InitializeComponent();

            LargeFileViewButton.DataContext = LargeFilesFinderViewModel.LargeFilesVM;
            btnViewDuplicate.DataContext = DuplicatesFinderViewModel.DuplicatesVM;
        }

        private void WebHandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only a ScrollViewer sender is handled; any other sender is ignored.
            ScrollViewer viewer = sender as ScrollViewer;
            if (null == viewer)
            {
                return;
            }

            // An event already marked handled is left alone, so it is not forwarded a second time.
            if (e.Handled || sender == null)
            {
                return;
            }

            // Scrolling-up                   
            if (e.Delta > 0 && viewer.VerticalOffset == 0)
            {
                // A positive Delta means the wheel moved up; at offset 0 the viewer cannot scroll
                // further up, so the event is taken over.
                e.Handled = true;
            }
            else
                // Scrolling-down
                if (e.Delta <= 0 && viewer.VerticalOffset >= viewer.ExtentHeight - viewer.ViewportHeight)
                {
                    // The bottom is reached when the offset equals ExtentHeight minus
                    // ViewportHeight; for example, an extent of 800 and a viewport of 300 give
                    // 500.
                    e.Handled = true;
                }
                else
                // User is scrolling thru text, not at the extremes
                {
                    e.Handled = false;
                }

            if (e.Handled)
            {
                // A fresh event with the same device, time and delta is raised from this control,
                // because the original one is now marked handled and would stop routing.
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender,
                };

                this.RaiseEvent(eventArg);
            }
        }

        private void ButtonView_Click(object sender, RoutedEventArgs e)
        {
            // When the expired-message command can run, it runs instead of any navigation.
            if (ExpiredMessage.CanExecute(null, this))
            {
                ExpiredMessage.Execute(null, this);
                return;
            }

            // The Tag is compared with the localized task names; a Tag that matches neither name
            // does nothing.
            if ((sender as Button).Tag.ToString().Equals(Properties.Resources.IDS_Task_Name_LargeFile))
            {
                MainControl.SollatraMainControl.GotoLargeFilesResult();
            }
            else if ((sender as Button).Tag.ToString().Equals(Properties.Resources.IDS_Task_Name_Duplicate))
            {
                MainControl.SollatraMainControl.GotoDuplicatesResult();
            }
        }

    }

}
