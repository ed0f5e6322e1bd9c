/*
 * Charts a process's recent CPU figures inside the data grid row that contains the chart. Once the
 * chart has loaded, a one-second System.Timers timer fires OnUpdateTimer on a pool thread, which
 * runs UpdateChart on the UI thread through the Dispatcher while the control is visible.
 * UpdateChart climbs the visual tree to the enclosing DataGridRow and reads its SessionItem's Pid.
 * It fetches recent records for that Pid, turns cumulative counters into per-sample deltas in
 * whole units, and passes the points, ordered by time, to SetItemsSource. SetItemsSource rebuilds
 * only the user-mode and kernel-mode series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Timers;

using Visifire.Charts;
using ProcessDBDataLayer;


namespace PCAnalyzerUI
{
	public partial class ProcessInformationChart : UserControl
	{
		public ProcessInformationChart()
		{
			this.InitializeComponent();
			// A two-brush color set is registered and then selected by its Id, so the chart draws
			// with these two brushes instead of its default palette.
			ColorSet pColorSet = new ColorSet();
			pColorSet.Id = "ProcessChartColors";
			pColorSet.Brushes.Add( new SolidColorBrush( Color.FromRgb( 255, 0, 43)));
			pColorSet.Brushes.Add( new SolidColorBrush( Color.FromRgb( 132, 255, 0)));
				
			this.chartMain.ColorSets = new ColorSets();
			this.chartMain.ColorSets.Add( pColorSet);
			this.chartMain.ColorSet = "ProcessChartColors";


		}


		//
		// set source of the bars
		//
		public void SetItemsSource( object[] i_oaSource)
		{
			// Both series are cleared first, so each call replaces the plotted data rather than
			// appending to it, and an empty array leaves both series empty.
			this.dataSeriesUserModeCpuMs.DataPoints.Clear();
			this.dataSeriesKernelModeCpuMs.DataPoints.Clear();

			// Every element must be a ProcessInformationDataPoint, or the cast in the foreach
			// throws.
			foreach( ProcessInformationDataPoint pPoint in i_oaSource)
			{
				DataPoint userPoint = new DataPoint();
				userPoint.YValue = Convert.ToDouble( pPoint.UserModeTime);		
				this.dataSeriesUserModeCpuMs.DataPoints.Add( userPoint);

				DataPoint kernelPoint = new DataPoint();
				kernelPoint.YValue = Convert.ToDouble( pPoint.KernelModeTime);		
				this.dataSeriesKernelModeCpuMs.DataPoints.Add( kernelPoint);
			}
		}


		//
		// update chart
		//
		private void  UpdateChart()
		{
			if( this.chartMain.IsVisible)
			{
				DependencyObject dO = this.chartMain;
				DataGridRow dgRow = null;
				List<ProcessInformationDataPoint> lNewDataSource = new List<ProcessInformationDataPoint>();

				// traverse tree to find the datagridrow object
				for( ; dO != null ; dO = VisualTreeHelper.GetParent( dO))
				{
					// The test is an exact type match, so a subclass of DataGridRow does not stop
					// the walk.
					if( dO.GetType() == typeof( DataGridRow))
					{
							dgRow = dO as DataGridRow;
							break;
					}
				}

				// dO is null only when the walk passed the root without finding a row, so dgRow is
				// always set inside this branch.
				if( dO != null)
				{
				    // also must have the associated process object
						SessionItem pSource = dgRow.Item as SessionItem;
						
                        // get recent process records
                       
                        ProcessDBDataLayer.DatabaseSQLite.MonitoredProcess[] paRecords = Globals.DBEngine().GetRecentProcessRecordsByPid( 5, pSource.Pid);
                        if (paRecords.Length > 0)
                        {
                            // Seeding the previous values from the first record makes that
                            // record's deltas zero, so the earliest point always shows 0 for CPU
                            // time and disk transfers.
                            long? lPrevUserTime = paRecords[0].UserModeTime;
                            long? lPrevKernelTime = paRecords[0].KernelModeTime;
                            long? lPrevReadCount = paRecords[0].ReadTransferCount;
                            long? lPrevWriteCount = paRecords[0].WriteTransferCount;

                            for (uint u = 0; u < paRecords.Length; u++)
                            {
                                long? lUserTime = paRecords[u].UserModeTime;

                                ProcessInformationDataPoint dpNew = new ProcessInformationDataPoint{ TimeStamp = paRecords[u].TimeStamp, UserModeTime = lUserTime };
                                // Arithmetic on nullable longs yields null when either operand is
                                // null; the comparison below is then false and the point gets 0.
                                dpNew.UserModeTime = dpNew.UserModeTime - lPrevUserTime;
                                // Deltas are divided by 1,000,000 with integer truncation: a delta
                                // of 2,500,000 gives 2, while anything below 1,000,000, or any
                                // negative value, becomes 0.
                                if (dpNew.UserModeTime / 1000000 > 0)
                                {
                                    dpNew.UserModeTime = dpNew.UserModeTime / 1000000;
                                }
                                else
                                {
                                    dpNew.UserModeTime = 0;
                                }

                                // The previous value tracks the raw cumulative reading, not the
                                // delta, so each point is measured against the record just before
                                // it.
                                lPrevUserTime = lUserTime;

                                lUserTime = paRecords[u].KernelModeTime;
                                dpNew.KernelModeTime = lUserTime;
                                dpNew.KernelModeTime = dpNew.KernelModeTime - lPrevKernelTime;
                                if (dpNew.KernelModeTime / 1000000 > 0)
                                {
                                    dpNew.KernelModeTime = dpNew.KernelModeTime / 1000000;
                                }
                                else
                                {
                                    dpNew.KernelModeTime = 0;
                                }

                                lPrevKernelTime = lUserTime;

                                lUserTime = paRecords[u].WorkingSetSize;
                                dpNew.WorkingSetSize = lUserTime;
                                // Working set is an absolute value rather than a delta, shown in
                                // whole multiples of 1,048,576; for example, 52,428,800 gives 50.
                                if (dpNew.WorkingSetSize / 1048576 > 0)
                                {
                                    dpNew.WorkingSetSize = dpNew.WorkingSetSize / 1048576;
                                }
                                else
                                {
                                    dpNew.WorkingSetSize = 0;
                                }


                                // Page file usage is divided without the zero clamp, so a null
                                // stays null.
                                dpNew.PageFileUsage = paRecords[u].PageFileUsage / 1048576;



                                lUserTime = paRecords[u].ReadTransferCount;
                                dpNew.DiskReadCount = lUserTime;
                                dpNew.DiskReadCount = dpNew.DiskReadCount - lPrevReadCount;

                                // Read and write transfer deltas use the same truncation as CPU
                                // time, but in whole multiples of 1,048,576.
                                if (dpNew.DiskReadCount / 1048576 > 0)
                                {
                                    dpNew.DiskReadCount = dpNew.DiskReadCount / 1048576;
                                }
                                else
                                {
                                    dpNew.DiskReadCount = 0;
                                }

                                lPrevReadCount = lUserTime;

                                lUserTime = paRecords[u].WriteTransferCount;
                                dpNew.DiskWriteCount = lUserTime;
                                dpNew.DiskWriteCount = dpNew.DiskWriteCount - lPrevWriteCount;

                                if (dpNew.DiskWriteCount / 1048576 > 0)
                                {
                                    dpNew.DiskWriteCount = dpNew.DiskWriteCount / 1048576;
                                }
                                else
                                {
                                    dpNew.DiskWriteCount = 0;
                                }
                                lPrevWriteCount = lUserTime;


                                lNewDataSource.Add(dpNew);
                            }

                            // Deltas were taken in the order the query returned the records, and
                            // only then are the points sorted by TimeStamp for display.
                            this.SetItemsSource(lNewDataSource.OrderBy(p => p.TimeStamp).ToArray());
                            
                        }
                    }
                }
		}

		private Timer m_timerUpdate;

		private void chartMain_Loaded( object sender, RoutedEventArgs e)
		{
			// trigger event every second and update graph if visible
			if( m_timerUpdate == null)
			{
				// The timer is created only once per control; later Loaded events just re-enable
				// the same timer.
				m_timerUpdate = new Timer( 1000);
				m_timerUpdate.Elapsed += new ElapsedEventHandler( OnUpdateTimer);
				// Unloading the chart stops the timer, so polling pauses until the next Loaded
				// event re-enables it.
				this.chartMain.Unloaded += ( s, a) => m_timerUpdate.Stop();
			}
			m_timerUpdate.Enabled = true;
		}

		private void OnUpdateTimer( object sender, ElapsedEventArgs e)
		{
			Timer aSender = sender as Timer;
			// Stopping the timer inside the handler keeps ticks from overlapping while the
			// blocking Dispatcher.Invoke runs the update. Restarting it afterwards means updates
			// are spaced one second after each finishes.
			aSender.Stop();

			if( this.IsVisible)
			{
				// IsVisible is checked again on the UI thread, because visibility can change
				// before the queued call runs.
				this.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal,  new Action(
						() => { if( this.IsVisible)
										UpdateChart();
									} )
				);
			}
			aSender.Start();
		}
	}
}
