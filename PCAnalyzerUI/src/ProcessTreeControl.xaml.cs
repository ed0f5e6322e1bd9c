/*
 * Builds a process tree from the processes DBDataManager reports, then keeps each node's CPU
 * percentage updated from WMI raw performance counters. InitializeView creates a ProcessTreeItem
 * per process. Each item is attached under its parent when that parent is already placed, and
 * otherwise becomes a root. The result is mirrored into TreeListViewItems whose Tag holds the
 * item, and a timer is started. On each tick the handler takes two counter samples 100 ms apart,
 * computes per-process CPU use scaled by the logical processor count, and writes the values into
 * matching tree nodes on the UI thread. Each call to InitializeView attaches the timer handler
 * again.
 */
using ProcessDBDataLayer.DatabaseSQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.Management;
using System.Timers;

namespace PCAnalyzerUI
{
    /// <summary>
    /// Interaction logic for ProcessTreeControl.xaml
    /// </summary>
    public partial class ProcessTreeControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String i_strPropName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropName));
            }
        }

        /// <summary>
        /// Read once from Win32_ComputerSystem and used as a divisor. For example, one fully busy
        /// core on 4 logical processors shows 25.
        /// </summary>
        private int m_LogicalProcCount;
        /// <summary>
        /// The handler stops this timer on entry and restarts it at the end, so no new tick is
        /// scheduled while one is running.
        /// </summary>
        private System.Timers.Timer m_UpdateTimer = new System.Timers.Timer();
        /// <summary>
        /// Used for both samples of a tick, because raw counters only mean something as differences
        /// between two reads.
        /// </summary>
        private System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PerfRawData_PerfProc_Process");

        public ProcessTreeControl()
        {
            InitializeComponent();

            // First() throws if the query returns no rows.
            System.Management.ManagementObjectSearcher systemSearcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");

            System.Management.ManagementObject obj = systemSearcher.Get().Cast<ManagementObject>().ToList().First();
            
                m_LogicalProcCount = Convert.ToInt32(obj["NumberOfLogicalProcessors"]);
        }

        public void InitializeView()
        {
            List<MonitoredProcess> processList = DBDataManager.Instance().GetCurrentProcesses();

            List<ProcessTreeItem> allItems = new List<ProcessTreeItem>();
            List<ProcessTreeItem> rootItems = new List<ProcessTreeItem>();

            foreach(MonitoredProcess process in processList)
            {
                ProcessTreeItem item = new ProcessTreeItem(process);

                allItems.Add(item);
            }
           
            foreach(ProcessTreeItem item in allItems)
            {            
                // A null ParentProcessId makes the comparison false, so such items become roots in
                // the else branch, as do items whose parent id is 0.
                if (item.ParentProcessId > 0 && item.ParentProcessId != null)
                {
                    ProcessTreeItem parent = null;

                    // Look up the parent among all captured processes.
                    foreach (ProcessTreeItem rootItem in allItems)
                    {
                        if (rootItem.ProcessId == item.ParentProcessId)
                        {
                            parent = rootItem;
                            break;
                        }
                    }
        
                    // Possible if we don't capture the process we captured's parent.
                    if (parent != null)
                    {
                        // Placement depends on list order: a child lands under a parent only if
                        // that parent is a root or already in a root's subtree. For example, with
                        // [pid 5 (parent 3), pid 3 (parent 0)], pid 5 is processed first, finds
                        // pid 3 unplaced, and becomes a root; then pid 3 becomes a root too.
                        if (rootItems.Contains(parent))
                        {
                            parent.Add(item);
                        }
                        else
                        {
                            bool bFound = false;
                            // Try to resolve the root item higher up the tree.
                            foreach (ProcessTreeItem rootItem in rootItems)
                            {
                                ProcessTreeItem foundRoot = null;
                                // Searches each root's descendants depth-first, which finds a
                                // parent that was placed below some root.
                                FindParent(rootItem, item.ParentProcessId, ref foundRoot);
                                if (foundRoot != null)
                                {
                                    bFound = true;
                                    foundRoot.Add(item);
                                    break;
                                }
                            }
                            if (!bFound)
                            {
                                rootItems.Add(item);
                            }
                        }
                    }
                    else // add to root, in case we don't resolve the parent.
                    {
                        rootItems.Add(item);
                    }
                }
                else
                {
                    rootItems.Add(item);
                }
            }

            // Only roots are added here; AddTreeItem recurses into Children to build the rest.
            foreach(ProcessTreeItem item in rootItems)
            {
                AddTreeItem(item, null);
            }

            m_UpdateTimer.Elapsed += new ElapsedEventHandler(OnUpdateTimer);
            // A 1 ms interval makes the next tick follow Start almost at once; the real pacing is
            // the 500 ms minimum inside OnUpdateTimer.
            m_UpdateTimer.Interval = 1.0d;
            m_UpdateTimer.Enabled = true;
        }

        /// <summary>
        /// Depth-first search below i_Item, not including i_Item itself, for a child with the given
        /// id. For example, with root A, child B and grandchild C, searching for C's id from A
        /// checks B, recurses into B and finds C.
        /// </summary>
        private void FindParent(ProcessTreeItem i_Item, long? i_lProcessId, ref ProcessTreeItem o_Item)
        {
            ProcessTreeItem item = null;

            foreach(ProcessTreeItem child in i_Item.Children)
            {
                if (child.ProcessId == i_lProcessId)
                {
                    item = child;
                    break;
                }
                if (child.Children.Count > 0)
                {
                    FindParent(child, i_lProcessId, ref item);
                    if (item != null)
                    {
                        break;
                    }
                }
            }

            // Always overwrites o_Item, so it ends as the match or null.
            o_Item = item;
        }

        /// <summary>
        /// Wraps the item in a TreeListViewItem styled with treeItemStyle, which is null if the
        /// resource is not found. The item is stored in Tag, which UpdateCPUPercent later reads.
        /// </summary>
        private void AddTreeItem(ProcessTreeItem i_Item, TreeViewItem i_Parent)
        {
            TreeListViewItem tlvi = new TreeListViewItem();

            tlvi.Tag = i_Item;
            tlvi.Style = this.TryFindResource("treeItemStyle") as Style;

            if (i_Parent == null)
            {
                processTreeView.Items.Add(tlvi);
            }
            else
            {
                i_Parent.Items.Add(tlvi);
            }

            foreach (ProcessTreeItem child in i_Item.Children)
            {
                AddTreeItem(child, tlvi);
            }
        }

        private void RemoveTreeItem(MonitoredProcess i_MonitoredProcess)
        {

        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why tree updates
        /// below go through the Dispatcher.
        /// </summary>
        private void OnUpdateTimer(object sender, ElapsedEventArgs e)
        {
            m_UpdateTimer.Stop();

            // Each tick lasts at least 500 ms from this point; any remainder is slept at the end
            // before the timer restarts.
            DateTime minFinishTime = DateTime.Now.AddMilliseconds(500);

            if (this.IsVisible)
            {
                List<MonitoredProcess> processList = DBDataManager.Instance().GetCurrentProcesses();

                ManagementObjectCollection collection = searcher.Get();

                List<ManagementObject> firstSample = collection.Cast<ManagementObject>().ToList();

                // Both PercentProcessorTime and Timestamp_Sys100NS are raw 100 ns counters, so
                // their deltas over this 100 ms gap give the busy fraction.
                System.Threading.Thread.Sleep(100);

                ManagementObjectCollection secondCollection = searcher.Get();

                List<ManagementObject> secondSample = secondCollection.Cast<ManagementObject>().ToList();
                
                foreach (MonitoredProcess process in processList)
                {
                   try 
                    {
                        // Any exception from GetProcessById, such as for a process that is gone,
                        // skips it; the idle and System entries bypass this existence check.
                        if (process.Name != ("System Idle Process") && 
                            process.Name != ("System"))
                        {
                            Process pr = Process.GetProcessById(Convert.ToInt32(process.ProcessId));
                            if (pr.HasExited)
                            {
                                continue;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Rows are matched to the process by comparing IDProcess and ProcessId as
                    // strings.
                    List<ManagementObject> firstobj = (from x in firstSample where x.Properties["IDProcess"].Value.ToString() == process.ProcessId.ToString()
                                                       select x).ToList();
                    List<ManagementObject> secondObj = (from x in secondSample where x.Properties["IDProcess"].Value.ToString() == process.ProcessId.ToString()
                                                        select x).ToList();
                    if (firstobj.Count > 0 && secondObj.Count > 0)
                    {
                        Int64 _percentProcessorTime = Convert.ToInt64(firstobj.First()["PercentProcessorTime"]);
                        Int64 _percentProcessorTimeLater = Convert.ToInt64(secondObj.First()["PercentProcessorTime"]);

                        Int64 _timestamp_Sys100NS = Convert.ToInt64(firstobj.First()["Timestamp_Sys100NS"]);
                        Int64 _timestamp_Sys100NS_Later = Convert.ToInt64(secondObj.First()["Timestamp_Sys100NS"]);

                        // For example, deltaPerfTime 2,000,000 over deltaRefTime 1,000,000 gives
                        // 200 percent, which on 8 logical processors becomes 25.
                        double deltaPerfTime = _percentProcessorTimeLater - _percentProcessorTime;
                        double deltaRefTime = _timestamp_Sys100NS_Later - _timestamp_Sys100NS;

                        if (deltaRefTime > 0 && deltaPerfTime > 0)
                        {
                            double percentProcessorTime = deltaPerfTime / deltaRefTime * 100;
                            // Convert.ToUInt64 rounds the two-decimal value to a whole number,
                            // with ties going to even, so 12.5 becomes 12.
                            process.CPUPercent = (long)Convert.ToUInt64(Math.Round(percentProcessorTime / m_LogicalProcCount, 2));
                        }
                        else
                        {
                            process.CPUPercent = 0;
                        }

                        // Invoke blocks the timer thread until the UI thread has searched every
                        // top-level node; this happens once per matched process.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                            delegate()
                            {
                                foreach (TreeListViewItem tlvi in processTreeView.Items)
                                {
                                    UpdateCPUPercent(tlvi, process);
                                }
                            }
                        )
                        );
                    }
                }
            }

            // Pads the tick out to the 500 ms minimum, then restarts the timer, whose 1 ms
            // interval starts the next tick almost immediately.
            int minTimeToSleep = 0;
            if ((minTimeToSleep = (int)(minFinishTime - DateTime.Now).TotalMilliseconds) > 0)
            {
                Thread.Sleep(minTimeToSleep);
            }
            m_UpdateTimer.Start();
        }

        /// <summary>
        /// Walks a node and its descendants looking for the matching id; once a node matches, its
        /// children are not searched.
        /// </summary>
        private void UpdateCPUPercent(TreeListViewItem tlvi, MonitoredProcess p)
        {
            if (p.ProcessId == ((ProcessTreeItem)tlvi.Tag).ProcessId)
            {
                ((ProcessTreeItem)tlvi.Tag).CPUPercent = p.CPUPercent;
            }
            else
            {
                foreach (TreeListViewItem child in tlvi.Items)
                {
                    UpdateCPUPercent(child, p);
                }
            }
        }

    }
}
