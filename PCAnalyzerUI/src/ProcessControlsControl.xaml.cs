/*
 * Lets the user act on the process selected in ProcessDatagridControl: raise or lower its priority
 * class one step, ask it to close, or kill it. Each button handler reads the current SessionItem,
 * resolves its Pid to a live Process and swallows any exception, so a missing selection, an exited
 * process or a refused operation leaves the UI unchanged. ProcessName and ProcessPriority raise
 * PropertyChanged when assigned, so bound elements refresh. The priority handlers update
 * ProcessPriority after each successful change.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace PCAnalyzerUI
{
    public partial class ProcessControlsControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Text shown until the property is first assigned.
        /// </summary>
        private String m_ProcessName = "Loading...";
        public String ProcessName
        {
            get
            {
                return m_ProcessName;
            }

            set
            {
                m_ProcessName = value;
                NotifyPropertyChanged("ProcessName");
            }
        }

        /// <summary>
        /// Placeholder until a priority handler assigns a label. Labels use spaced words such as
        /// "Below Normal" rather than the enum names.
        /// </summary>
        private String m_ProcessPriority = "Unknown...";
        public String ProcessPriority
        {
            get
            {
                return m_ProcessPriority;
            }

            set
            {
                m_ProcessPriority = value;
                NotifyPropertyChanged("ProcessPriority");
            }
        }
        
        public ProcessControlsControl()
        {
            InitializeComponent();
        }

        private void ButtonIncrease_Click(object sender, RoutedEventArgs e)
        {
            // A null CurrentItem, or a Pid with no running process, makes the lookup below throw,
            // and the empty catch absorbs it.
            SessionItem CurrentItem = ProcessDatagridControl.CurrentItem;

            try
            {
                Process TargetProcess = Process.GetProcessById(Convert.ToInt32(CurrentItem.Pid));
                // RealTime is the top of the ladder, so the user is told and nothing changes.
                if (TargetProcess.PriorityClass == ProcessPriorityClass.RealTime)
                {
                    MessageBox.Show("The process is already using the highest priority.");
                    return;
                }
                // Moves exactly one class up the ladder: Idle, BelowNormal, Normal, AboveNormal,
                // High, RealTime. For example, a Normal process becomes AboveNormal. The label is
                // set only after the assignment succeeds, so a refused change keeps the old text.
                switch (TargetProcess.PriorityClass)
                {
                    case ProcessPriorityClass.Idle:
                        TargetProcess.PriorityClass = ProcessPriorityClass.BelowNormal;
                        ProcessPriority = "Below Normal";
                        break;
                    case ProcessPriorityClass.BelowNormal:
                        TargetProcess.PriorityClass = ProcessPriorityClass.Normal;
                        ProcessPriority = "Normal";
                        break;
                    case ProcessPriorityClass.Normal:
                        TargetProcess.PriorityClass = ProcessPriorityClass.AboveNormal;
                        ProcessPriority = "Above Normal";
                        break;
                    case ProcessPriorityClass.AboveNormal:
                        TargetProcess.PriorityClass = ProcessPriorityClass.High;
                        ProcessPriority = "High";
                        break;
                    case ProcessPriorityClass.High:
                        TargetProcess.PriorityClass = ProcessPriorityClass.RealTime;
                        ProcessPriority = "Real Time";
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void ButtonDecrease_Click(object sender, RoutedEventArgs e)
        {
            SessionItem CurrentItem = ProcessDatagridControl.CurrentItem;

            try
            {
                Process TargetProcess = Process.GetProcessById(Convert.ToInt32(CurrentItem.Pid));
                // Idle is the bottom of the ladder, so a further decrease is refused with a
                // message.
                if (TargetProcess.PriorityClass == ProcessPriorityClass.Idle)
                {
                    MessageBox.Show("The process is already using the lowest priority.");
                    return;
                }
                // Mirrors the increase ladder, moving one class down from RealTime toward Idle;
                // for example, High becomes AboveNormal.
                switch (TargetProcess.PriorityClass)
                {
                    case ProcessPriorityClass.RealTime:
                        TargetProcess.PriorityClass = ProcessPriorityClass.High;
                        ProcessPriority = "High";
                        break;
                    case ProcessPriorityClass.High:
                        TargetProcess.PriorityClass = ProcessPriorityClass.AboveNormal;
                        ProcessPriority = "Above Normal";
                        break;
                    case ProcessPriorityClass.AboveNormal:
                        TargetProcess.PriorityClass = ProcessPriorityClass.Normal;
                        ProcessPriority = "Normal";
                        break;
                    case ProcessPriorityClass.Normal:
                        TargetProcess.PriorityClass = ProcessPriorityClass.BelowNormal;
                        ProcessPriority = "Below Normal";
                        break;
                    case ProcessPriorityClass.BelowNormal:
                        TargetProcess.PriorityClass = ProcessPriorityClass.Idle;
                        ProcessPriority = "Idle";
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            SessionItem CurrentItem = ProcessDatagridControl.CurrentItem;

            try
            {
                Process TargetProcess = Process.GetProcessById(Convert.ToInt32(CurrentItem.Pid));
                // CloseMainWindow only sends a close request to the main window, and the process
                // may ignore it; unlike Kill, it does not end the process by force.
                TargetProcess.CloseMainWindow();
            }
            catch (System.Exception)
            {
            }
        }

        private void ButtonKill_Click(object sender, RoutedEventArgs e)
        {
            SessionItem CurrentItem = ProcessDatagridControl.CurrentItem;

            try
            {
                Process TargetProcess = Process.GetProcessById(Convert.ToInt32(CurrentItem.Pid));
                // Skips a process that exited between the lookup and this check; Kill ends the
                // process immediately without letting it save its state.
                if (!TargetProcess.HasExited)
                {
                    TargetProcess.Kill();
                }
            }
            catch (System.Exception)
            {
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name, which must match the property name exactly
        /// for bindings to pick up the change; the null check covers the case where nothing has
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String i_strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }
    }
}
