/*
 * Code-behind for one problem entry. Its Detail button opens a DetailUI window, modal and centered
 * on screen, bound to this control's DataContext when that is a Problem.
 */
using System.Windows.Controls;
using ProblemsPageWPFUI.Dialogs;
using ProblemsPageWPFUI.Classes;
using System.Windows;

namespace ProblemsPageWPFUI.Controls
{
    /// <summary>
    /// FixProbelmControl.xaml 的交互逻辑
    /// </summary>
    public partial class FixProbelmControl : UserControl
    {
        public FixProbelmControl()
        {
            InitializeComponent();
        }

        private void BtnDetail_Click(object sender, RoutedEventArgs e)
        {
            DetailUI detail = new DetailUI();

            if (this.DataContext != null)
            {
                // The as cast leaves the dialog's DataContext null for a non-Problem context.
                detail.DataContext = this.DataContext as Problem;

            }

            detail.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            detail.ShowDialog();
        }
    }
}
