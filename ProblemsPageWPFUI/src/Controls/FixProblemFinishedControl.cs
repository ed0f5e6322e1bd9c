/*
 * Shows how many problems were fixed and lets the user return to the problem page. The text is
 * built from IDS_PROBLEMFIXED and FixedCount only when DataContext changes to non-null, so set
 * FixedCount first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ProblemsPageWPFUI.Controls
{
    /// <summary>
    /// FixProblemFinishedControl.xaml 的交互逻辑
    /// </summary>
    public partial class FixProblemFinishedControl : UserControl
    {
        public int FixedCount { get; set; }

        public FixProblemFinishedControl()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(FixProblemFinishedControl_DataContextChanged);

        }

        void FixProblemFinishedControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ProbelsFixed.Text = string.Format(
                    Properties.Resources.IDS_PROBLEMFIXED,
                    FixedCount);
            }
        }
        /// <summary>
        /// Swaps this control for a new ProblemsPageControl in its parent DockPanel. The direct
        /// cast throws for any other non-null parent type, and nothing happens when there is no
        /// parent.
        /// </summary>
        private void BtnDone_Click(object sender, RoutedEventArgs e)
        {

            DockPanel panel = (DockPanel)this.Parent;
            if (panel != null)
            {
                panel.Children.Remove(this);
                ProblemsPageControl controller = new ProblemsPageControl();
                panel.Children.Add(controller);

            }
        }
    }
}
