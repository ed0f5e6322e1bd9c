/*
 * Charts recent CPU, memory and disk read and write figures, keeping one rolling collection of
 * points per measure with the newest point first. ChartMode chooses what ChartDataSourceA and
 * ChartDataSourceB return: CPU or memory fills source A alone, while disk I/O puts reads in A and
 * writes in B. Each Add method stores its point whatever the mode, but raises PropertyChanged for
 * its source only when that measure is on display. InitializeView with PM_ACTIVE seeds the CPU
 * collection from the database, and hovering a point sets ToolTipText.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.ComponentModel;

using Visifire.Charts;
using ProcessDBDataLayer.DatabaseSQLite;
using PCAnalyzerUI.Types;

namespace PCAnalyzerUI
{
    /// <summary>
    /// Data point that carries a text description beside its value. The disk I/O Add methods fill
    /// it with size text that the tooltip shows.
    /// </summary>
    public class ChartDataPoint : Visifire.Charts.DataPoint
    {
        private string m_DataDesc = "";

        public string DataDesc
        {
            get { return (m_DataDesc); }
            set { m_DataDesc = value; }
        }
    }

    public partial class CpuUsageChart : UserControl, INotifyPropertyChanged
    {
        #region Private Data Members

        private bool m_bInitialized = false;

        DataPointCollection m_CPUDataCollection = new DataPointCollection();
        DataPointCollection m_MEMDataCollection = new DataPointCollection();
        DataPointCollection m_DIOReadDataCollection = new DataPointCollection();
        DataPointCollection m_DIOWriteDataCollection = new DataPointCollection();
        DataPointCollection m_DummyDataCollection = new DataPointCollection();

        /// <summary>
        /// Starts in CPU mode, so until ChartMode is set, source A is the CPU collection and source
        /// B is null.
        /// </summary>
        ChartDisplayMode m_DisplayMode = ChartDisplayMode.CPU;

        Dictionary<Visifire.Charts.DataPoint, string> m_ToolTipHelpers = new Dictionary<Visifire.Charts.DataPoint, string>();

        string m_ToolTipText = "";

        #endregion

        #region Public Properties

        public DataPointCollection CPUDataCollection
        {
            get { return (m_CPUDataCollection); }
            set { m_CPUDataCollection = value; }
        }

        public DataPointCollection MEMDataCollection
        {
            get { return (m_MEMDataCollection); }
            set { m_MEMDataCollection = value; }
        }

        public DataPointCollection DIOReadDataCollection
        {
            get { return (m_DIOReadDataCollection); }
            set { m_DIOReadDataCollection = value; }
        }

        public DataPointCollection DIOWriteDataCollection
        {
            get { return (m_DIOWriteDataCollection); }
            set { m_DIOWriteDataCollection = value; }
        }


        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Methods

        public CpuUsageChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A sender that is not a ChartDataPoint leaves the tooltip unchanged. Handled stays false
        /// so the event keeps routing.
        /// </summary>
        public void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            UpdateTooltip(sender as ChartDataPoint);
            e.Handled = false;
        }

        private void UpdateTooltip(ChartDataPoint dp)
        {
            if (dp != null)
            {
                // Example: YValue 3.14159 with DataDesc "4 KB" gives "#XValue, 3.14, 4 KB". Points
                // from the CPU and memory Add methods keep an empty DataDesc, so their text ends
                // with ", ".
                m_ToolTipText = String.Format("#XValue, {0:0.00}, {1}", dp.YValue, dp.DataDesc);
                NotifyPropertyChanged("ToolTipText");
            }
        }

        public void NotifyPropertyChanged(string i_strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }

        /// <summary>
        /// Inserts at index 0 so the newest sample leads, then trims the oldest once the count
        /// reaches 120. Because the check follows the insert, the collection settles at 119 points:
        /// the insert that makes 120 is followed by removing the last.
        /// </summary>
        public void AddCPUDataPoint(double i_dYValue)
        {
            ChartDataPoint dp = new ChartDataPoint();
            dp.YValue = i_dYValue;
            m_CPUDataCollection.Insert(0, dp);
            if( m_CPUDataCollection.Count >= 120)
            {
                m_CPUDataCollection.RemoveAt(m_CPUDataCollection.Count-1);
            }

            if (m_DisplayMode == ChartDisplayMode.CPU)
                NotifyPropertyChanged("ChartDataSourceA");
        }

        /// <summary>
        /// Same rolling window as the CPU collection, notifying source A only in MEM mode.
        /// </summary>
        public void AddMemoryDataPoint(double i_dYValue)
        {
            ChartDataPoint dp = new ChartDataPoint();
            dp.YValue = i_dYValue;
            m_MEMDataCollection.Insert(0, dp);
            if (m_MEMDataCollection.Count >= 120)
            {
                m_MEMDataCollection.RemoveAt(m_MEMDataCollection.Count - 1);
            }

            if (m_DisplayMode == ChartDisplayMode.MEM)
                NotifyPropertyChanged("ChartDataSourceA");
        }

        /// <summary>
        /// Stores the description with the value for the tooltip. When no description is passed, it
        /// reads Error.
        /// </summary>
        public void AddIOReadDataPoint(double i_dYValue, string sSizeDesc = "Error")
        {
            ChartDataPoint dp = new ChartDataPoint();
            dp.YValue = i_dYValue;
            dp.DataDesc = sSizeDesc;
            m_DIOReadDataCollection.Insert(0, dp);
            if (m_DIOReadDataCollection.Count >= 120)
            {
                m_DIOReadDataCollection.RemoveAt(m_DIOReadDataCollection.Count - 1);
            }

            if (m_DisplayMode == ChartDisplayMode.DIO)
                NotifyPropertyChanged("ChartDataSourceA");
        }

        /// <summary>
        /// Writes go to the collection behind source B, so only ChartDataSourceB is notified, and
        /// only in DIO mode.
        /// </summary>
        public void AddIOWriteDataPoint(double i_dYValue, string sSizeDesc = "Error")
        {
            ChartDataPoint dp = new ChartDataPoint();
            dp.YValue = i_dYValue;
            dp.DataDesc = sSizeDesc;
            m_DIOWriteDataCollection.Insert(0, dp);
            if (m_DIOWriteDataCollection.Count >= 120)
            {
                m_DIOWriteDataCollection.RemoveAt(m_DIOWriteDataCollection.Count - 1);
            }

            if (m_DisplayMode == ChartDisplayMode.DIO)
                NotifyPropertyChanged("ChartDataSourceB");
        }

        /// <summary>
        /// Raises change notifications for both sources without touching the data, so bindings
        /// re-read the getters. This is needed after ChartMode changes, since its setter raises
        /// nothing.
        /// </summary>
        public void Reset()
        {
            NotifyPropertyChanged("ChartDataSourceA");
            NotifyPropertyChanged("ChartDataSourceB");
        }

        /// <summary>
        /// Clears the points held by both chart series, not only A. The stored collections are
        /// untouched.
        /// </summary>
        public void ClearDataSourceA()
        {
            dataSeriesA.DataPoints.Clear();
            dataSeriesB.DataPoints.Clear();
        }

        /// <summary>
        /// Returns the stored collection itself for the current mode. Any mode outside the three
        /// cases yields null.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Visifire.Charts.DataPoint> ChartDataSourceA
        {
            get
            {
                switch (m_DisplayMode)
                {
                    case ChartDisplayMode.CPU:
                        return m_CPUDataCollection;
                    case ChartDisplayMode.MEM:
                        return m_MEMDataCollection;
                    case ChartDisplayMode.DIO:
                        return m_DIOReadDataCollection;
                }

                return null;
            }
        }

        /// <summary>
        /// Only DIO mode has a second series. In CPU and MEM modes this returns null.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Visifire.Charts.DataPoint> ChartDataSourceB
        {
            get
            {
                switch (m_DisplayMode)
                {
                    case ChartDisplayMode.DIO:
                        return m_DIOWriteDataCollection;
                }

                return null;
            }
        }

        public void InitializeView(PM_STATE i_eMode)
        {
            if (i_eMode == PM_STATE.PM_ACTIVE)
                Load();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter empties both chart series before switching mode but raises no change
        /// notification. Call Reset afterwards so bindings fetch the new collections.
        /// </summary>
        public ChartDisplayMode ChartMode
        {
            get { return m_DisplayMode; }
            set 
            { 
                dataSeriesA.DataPoints.Clear();
                dataSeriesB.DataPoints.Clear();
                m_DisplayMode = value;
            }
        }

        #endregion

        #region Private Methods

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_bInitialized == false)
            {
                DesignerProperties.GetIsInDesignMode(this);
            }
        }

        /// <summary>
        /// Seeds the CPU collection from the database. Each stat becomes a point whose value is
        /// user time plus privileged time; for example, 12.5 and 3.0 give 15.5. Points are gathered
        /// in a temporary series, then appended to m_CPUDataCollection in reverse of the order
        /// returned. These appends go through no 120-point trim, unlike AddCPUDataPoint, and
        /// earlier contents of the collection are kept.
        /// </summary>
        private void Load()
        {
            ProcessorStat[] pstat = Globals.DBEngine().GetRecentCpuUsage(2);

            Visifire.Charts.DataSeries source = new Visifire.Charts.DataSeries();
            foreach (ProcessorStat stat in pstat)
            {
                Visifire.Charts.DataPoint dp = new Visifire.Charts.DataPoint();
                dp.YValue = (double)(stat.PercentUserTime + stat.PercentPrivilegedTime);

                source.DataPoints.Add(dp);
            }

            // Clears series A's current points before the history is appended.
            if (dataSeriesA.DataPoints != null)
            {
                dataSeriesA.DataPoints.Clear();
            }

            // Copy the collection in reverse
            foreach(Visifire.Charts.DataPoint dp in source.DataPoints.Reverse())
            {
                m_CPUDataCollection.Add(dp);
            }
        }
        #endregion

        /// <summary>
        /// Read-only. UpdateTooltip sets it and raises PropertyChanged so a bound tooltip
        /// refreshes.
        /// </summary>
        public string ToolTipText
        { get { return (m_ToolTipText); } }
    }
}
