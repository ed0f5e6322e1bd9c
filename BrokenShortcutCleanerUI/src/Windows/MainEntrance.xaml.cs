/*
 * Hosts the tool's UI as a user control that implements IToolUI; on load it puts a MainWnd page
 * into its navigation frame, while the unload handler and Refresh do no work.
 */
using System.Windows;
using System.Windows.Controls;
using BELVIVEL.Common;

namespace BrokenShortcutCleanerUI.Windows
{
    public partial class MainEntrance : UserControl, IToolUI
    {
        public MainEntrance()
        {
            InitializeComponent();
        }

        #region 实现自主型界面接口

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The wizard starts on its first page; later loads keep the page shown.
            if (null == navigationFrame.Content)
                navigationFrame.Navigate(new MainWnd());
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
             
        }

        #endregion


        #region 实现IToolUI接口
        public void Refresh()
        {
             
        }
        #endregion
    }
}
