/*
 * Shows system memory as a two-section bar. It asks SystemMemoryInfo.DataInstance to refresh,
 * turns the used and free percentages into pixel widths of the bar grid, and raises
 * PropertyChanged for both width properties so bindings redraw. A refresh runs either straight on
 * a pool task or after a delay through the dispatcher. Width changes re-measure the grid and
 * recompute the sections.
 */
namespace DashboardPageWPFUI.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using System.Windows.Threading;
    using System.Threading;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Runtime.CompilerServices;

    using DashboardData;

    public partial class SystemMemoryUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when there are subscribers; the argument must match a property
        /// name exactly for bindings to update.
        /// </summary>
        private void NotifyPropertyChanged(string PropertyName_string)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName_string));
        }

        public ulong mProp_PixelWidth_SystemMemoryCurrentUsedPercentage_UInt64
        {
            get;
            private set;
        }

        public ulong mProp_PixelWidth_SystemMemoryCurrentFreePercentage_UInt64
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts at 321 pixels and stays there until OnRenderSizeChanged measures the named grid.
        /// </summary>
        private int m_DynamicColorBarWidth_int = 321;

        public SystemMemoryUserControl()
        {
            this.InitializeComponent();
            m_DynamicColorBarWidth_int = 321;
        }

        private void OnLoaded(Object sender, RoutedEventArgs e)
        {//--OnLoaded--
            UpdateData();
        }

        /// <summary>
        /// Waits two seconds on a pool thread, then queues the refresh and recalculation on this
        /// control's dispatcher at Background priority, so both run on the UI thread.
        /// </summary>
        public void UpdateData_UsingDispatcher()
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(2000);

                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new Action(() =>
                    {//--lambda expression--
                        DashboardData.SystemMemoryInfo.DataInstance.UpdateData();

                        CalculateBarSectionPercentages();
                    }
                    )//--lambda expression--
                    );
            });
        }

        /// <summary>
        /// Does nothing while the control is hidden. Unlike the dispatcher variant, the refresh and
        /// recalculation run on a pool thread, so PropertyChanged is raised from that thread.
        /// </summary>
        public void UpdateData()
        {
            if (!IsVisible)
                return;

            Task taskUpdate = Task.Factory.StartNew(
                () =>
                {//--lambda expression--
                    DashboardData.SystemMemoryInfo.DataInstance.UpdateData();

                    CalculateBarSectionPercentages();
                }
                );  //--Task taskUpdate--    
        }

        /// <summary>
        /// Each percentage is scaled to the bar width and rounded with Math.Round, which rounds
        /// halves to even. With used 33, free 66 and width 321, 105.93 becomes 106 and 211.86
        /// becomes 212.
        /// </summary>
        private void CalculateBarSectionPercentages()
        {
            double SystemMemoryUsedPercentage_double =
                (DashboardData.SystemMemoryInfo.DataInstance.mProp_SystemMemoryCurrentUsedPercentage_int / 100.0);

            double SystemMemoryFreePercentage_double =
                (DashboardData.SystemMemoryInfo.DataInstance.mProp_SystemMemoryCurrentFreePercentage_int / 100.0);

            mProp_PixelWidth_SystemMemoryCurrentUsedPercentage_UInt64
                = (ulong) Math.Round(SystemMemoryUsedPercentage_double * m_DynamicColorBarWidth_int);

            mProp_PixelWidth_SystemMemoryCurrentFreePercentage_UInt64
                = (ulong)Math.Round(SystemMemoryFreePercentage_double * m_DynamicColorBarWidth_int);

            //--For Layout Rendering Space remainder adjustment
            ulong PercentageTotalWidth_ulong =
                mProp_PixelWidth_SystemMemoryCurrentUsedPercentage_UInt64
                + mProp_PixelWidth_SystemMemoryCurrentFreePercentage_UInt64;

            // A positive remainder goes to the used section so the two sections fill the bar. In
            // the example above, 321 − 318 = 3 makes used 109. At 50/50, both 160.5 values round
            // to 160, so used becomes 161. A negative remainder is left as it is.
            int LayoutRenderingSpaceRemainder_int =
                m_DynamicColorBarWidth_int - (int)PercentageTotalWidth_ulong;

            if (LayoutRenderingSpaceRemainder_int > 0)
            {
                mProp_PixelWidth_SystemMemoryCurrentUsedPercentage_UInt64
                    += (ulong)LayoutRenderingSpaceRemainder_int;
            }//--End--For Layout Rendering Space remainder adjustment

            NotifyPropertyChanged("mProp_PixelWidth_SystemMemoryCurrentUsedPercentage_UInt64");
            NotifyPropertyChanged("mProp_PixelWidth_SystemMemoryCurrentFreePercentage_UInt64");
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo Arg_SizeChangedInfo)
        {
            if (Arg_SizeChangedInfo.WidthChanged)
            {
                string BarGrid_str = "SystemMemoryBarContentArea_Name";

                // FindName gives null until the named grid exists, and the width then stays
                // unchanged.
                var GetBarGrid = this.FindName(BarGrid_str) as Grid;
                if (GetBarGrid != null)
                {//--ColoredBar_Grid is ready!
                    m_DynamicColorBarWidth_int = (int) Math.Round(GetBarGrid.ActualWidth);
                    CalculateBarSectionPercentages();

                }//--ColoredBar_Grid is ready!
            }
        }
    }
}
