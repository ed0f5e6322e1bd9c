/*
 * A pop-out window showing a main chart plus one or two mini charts, with text properties that
 * bound labels read. Callers push values through AddDataPoint, which replaces the single point in
 * series A and, optionally, in series B. When UseIOPercent is false it rescales byte rates first,
 * and it then raises change notifications so bound labels re-read DisplayValue and
 * DisplayValueAlt. The label text depends on the main chart's ChartMode; in disk I/O mode series A
 * shows reads and series B shows writes.
 */
using System;
using System.Windows;
using PCAnalyzerUI.Types;
using BELVIVEL.Controls;
using Visifire.Charts;
using System.ComponentModel;
using System.Linq;

namespace PCAnalyzerUI.Dialogs
{
    /// <summary>
    /// Implement INotifyPropertyChanged to allow binding for the popout chart
    /// </summary>
    public partial class PopoutChart : CustomWindow, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region INotifyProperty
        private void NotifyPropertyChanged(string i_strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }
        #endregion

        #region public String
        public string _DisplayValueText;
        public string _DisplayValueTextAlt;
        public string _DisplayValueAlt;
        public string _DisplayValue;
        /// <summary>
        /// Unit strings filled through ref by Globals.RoundBytesPerSec when raw byte rates are
        /// shown, and appended after the number in DisplayValue and DisplayValueAlt.
        /// </summary>
        private string m_ReadDataSize = "";
        private string m_WriteDataSize = "";
        #endregion

        /// <summary>
        /// Toggle between using percent and raw values.
        /// </summary>
        public bool UseIOPercent
        {
            get
            {
                return m_bUseIOPercent;
            }
            set
            {
                // Turning percent mode off fixes all three Y axes at a maximum of 1024 with steps
                // of 102. Setting it back to true leaves those axis settings in place, and it must
                // be set before AddDataPoint for points to be converted.
                if(!value)
                {
                    PopoutMiniChartA.AxesY[0].AxisMaximum = 1024;
                    PopoutMiniChartA.AxesY[0].Interval = 102;
                    PopoutMiniChartB.AxesY[0].AxisMaximum = 1024;
                    PopoutMiniChartB.AxesY[0].Interval = 102;
                    ChartMain.chartMain.AxesY[0].AxisMaximum = 1024;
                    ChartMain.chartMain.AxesY[0].Interval = 102;
                }
                m_bUseIOPercent = value;
            }
        }
        private bool m_bUseIOPercent = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public PopoutChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handle close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Get Data Series
        /// </summary>
        public DataSeries PopoutMiniChartADataSeries
        {
            get
            {
                return this.DataSeriesPopoutMiniChartA;
            }
        }
        public DataSeries PopoutMiniChartBDataSeries
        {
            get
            {
                return this.DataSeriesPopoutMiniChartB;
            }
        }

        /// <summary>
        /// Add a data point pair, one for each data series (B can be null if there is only one item)
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="dp2"></param>
        public void AddDataPoint(DataPoint dp, DataPoint dp2 = null)
        {
            // Clearing first keeps exactly one point per series, which the display properties read
            // with ElementAt(0). In raw mode YValue is replaced by the rounded value and the unit
            // goes into m_ReadDataSize.
            PopoutMiniChartADataSeries.DataPoints.Clear();
            if(!UseIOPercent)
            {
                dp.YValue = Globals.RoundBytesPerSec(dp.YValue, ref m_ReadDataSize);
            }
            PopoutMiniChartADataSeries.DataPoints.Add(dp);
            if(dp2 != null)
            {
                PopoutMiniChartBDataSeries.DataPoints.Clear();
                if (!UseIOPercent)
                {
                    dp2.YValue = Globals.RoundBytesPerSec(dp2.YValue, ref m_WriteDataSize);
                }
                PopoutMiniChartBDataSeries.DataPoints.Add(dp2);
                // DisplayValueAlt is announced only when a second point arrives. When dp2 is null,
                // the B container is collapsed and its previous point is left in place.
                NotifyPropertyChanged("DisplayValueAlt");
                MiniChartBContainer.Visibility = Visibility.Visible;
            }
            else
            {
                MiniChartBContainer.Visibility = Visibility.Collapsed;
            }
            NotifyPropertyChanged("DisplayValue");
        }


        /// <summary>
        /// Access the chart itself
        /// </summary>
        public CpuUsageChart MainDisplayChart
        {
            get
            {
                return this.ChartMain;
            }
        }

        #region bindings
        public string DisplayValueText
        {
            get
            {
                // In DIO mode the A label names the read percentage, while DisplayValueTextAlt
                // always names the write percentage.
                switch (this.ChartMain.ChartMode)
                {
                    case ChartDisplayMode.CPU:
                        return Globals.GetString("IDS_COMBO_ITEM_CPU");
                    case ChartDisplayMode.MEM:
                        return Globals.GetString("IDS_COMBO_ITEM_MEM");
                    case ChartDisplayMode.DIO:
                        return Globals.GetString("IDS_IO_READ_PERCENT");
                    default:
                        return "Error";
                }
                
            }
        }
        public string DisplayValueTextAlt
        {
            get
            {
                return Globals.GetString("IDS_IO_WRITE_PERCENT");
            }
        }
        public string DisplayValueAlt
        {
            get
            {
                if(UseIOPercent)
                {
                    // The "{0:00.00}" format pads to two integer digits, so 5.3 shows as 05.30.
                    // Raw mode shows, for example, 512.50 followed by m_WriteDataSize.
                    return String.Format("{0:00.00}", Convert.ToDouble(PopoutMiniChartBDataSeries.DataPoints.ElementAt(0).YValue));
                }
                else
                {
                    return String.Format("{0:0.00} {1}", PopoutMiniChartBDataSeries.DataPoints.ElementAt(0).YValue, m_WriteDataSize);
                }
            }
        }
        public string DisplayValue
        {
            get
            {
                // CPU and MEM append a percent sign, while DIO in percent mode shows none, and any
                // other mode returns the literal "Error". A point must already be in series A.
                switch (this.ChartMain.ChartMode)
                {
                    case ChartDisplayMode.CPU:
                        return String.Format("{0:00.00}%", Convert.ToDouble(PopoutMiniChartADataSeries.DataPoints.ElementAt(0).YValue));
                    case ChartDisplayMode.MEM:
                        return String.Format("{0:00.00}%", Convert.ToDouble(PopoutMiniChartADataSeries.DataPoints.ElementAt(0).YValue));
                    case ChartDisplayMode.DIO:
                        if (UseIOPercent)
                        {
                            return String.Format("{0:00.00}", Convert.ToDouble(PopoutMiniChartADataSeries.DataPoints.ElementAt(0).YValue));
                        }
                        else
                        {
                            return String.Format("{0:0.00} {1}", PopoutMiniChartADataSeries.DataPoints.ElementAt(0).YValue, m_ReadDataSize);
                        }
                    default:
                        return "Error";
                }
            }
        }
        #endregion bindings

    }
}
