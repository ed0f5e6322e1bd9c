/*
 * Bindable item describing one maintenance task on the problems page: display index, the task it
 * runs, name, description, icon, detail text, selection state and owning ProblemGroup. Static
 * helpers turn a StatusMonitorTaskIndex into a PNG resource path, loaded through ImageUtilities as
 * a BitmapImage, and into a localized display name from Properties.Resources. Only IsSelected
 * raises PropertyChanged, so a binding sees the other properties only as they were when it read
 * them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel;
using BELVIVEL.Common;
using System.Windows.Media.Imaging;
using ProblemsPageWPFUI.Classes;

namespace ProblemsPageWPFUI
{
    public class Problem : INotifyPropertyChanged
    {
        #region icons

        /// <summary>
        /// Filled once by the static constructor with one entry for each of the 17 enum members and
        /// never changed afterwards.
        /// </summary>
        static Dictionary<StatusMonitorTaskIndex, string> IconMapping;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so a duplicate entry here fails the static
        /// constructor and every later use of Problem with a TypeInitializationException.
        /// </summary>
        static Problem()
        {
            IconMapping = new Dictionary<StatusMonitorTaskIndex, string>();
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_SMART, "Resources/SmartDiskCheck.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_DEFRAGSTATUS, "Resources/DiskDefrag.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_STARTUPLIST, "Resources/StartupCommander.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_THREATDEFINITIONS, "Resources/ThreatDefinitionsUpdate.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_REGREPAIR, "Resources/RegistryRepair.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_REGCLEAN, "Resources/RegistryCleaner.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_DISKCLEANER, "Resources/FileCleaner.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_ACTIVEPROTECTION, "Resources/ActiveDefense.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_EMAILPROTECTION, "Resources/emaildefense.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_FIREWALL, "Resources/NetDefense.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_INTERNETSPEED, "Resources/InternetSpeed.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_MEMORYOPTIMIZER, "Resources/MemoryOptimizer.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_TOTALSCAN, "Resources/TotalScan.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_QUICKSCAN, "Resources/QuickScan.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_BROKENSHORTCUTFIXER, "Resources/BrokenShortcutFixer.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_CREATECHECKPOINT, "Resources/CreateCheckpoint.png");
            IconMapping.Add(StatusMonitorTaskIndex.SMTI_PROGRAMACCELERATOR, "Resources/ProgramAccelerator.png");
        }

        /// <summary>
        /// Builds a new ImageUtilities on each call and passes zero for all three size arguments,
        /// as BitmapExtension does by default.
        /// </summary>
        public static ImageSource GetIconFromTaskIndex(StatusMonitorTaskIndex index)
        {
            // unfortunately we provide png format icons, do conversion here
            // unless we use .NET 4.0 convert should not have quality lost
            ImageUtilities img = 
                new ImageUtilities(System.Reflection.Assembly.GetExecutingAssembly(), true);

            // The indexer throws KeyNotFoundException for an int cast to the enum with no entry,
            // for example 17; TaskIndex2Name returns an empty string in that case instead.
            return img.Load<System.Drawing.Bitmap, BitmapImage>(IconMapping[index], 0, 0, 0);
        }

        #endregion

        /// <summary>
        /// Values run from 0 to 16 in declaration order, so inserting a member shifts the number of
        /// every member after it.
        /// </summary>
        public enum StatusMonitorTaskIndex
        {
            SMTI_SMART = 0,
            SMTI_DEFRAGSTATUS,
            SMTI_STARTUPLIST,
            SMTI_THREATDEFINITIONS,
            SMTI_REGREPAIR,
            SMTI_REGCLEAN,
            SMTI_DISKCLEANER,
            SMTI_ACTIVEPROTECTION,
            SMTI_EMAILPROTECTION,
            SMTI_FIREWALL,
            SMTI_INTERNETSPEED,
            SMTI_MEMORYOPTIMIZER,
            SMTI_TOTALSCAN,
            SMTI_QUICKSCAN,
            SMTI_BROKENSHORTCUTFIXER,
            SMTI_CREATECHECKPOINT,
            SMTI_PROGRAMACCELERATOR
        }

        // display index
        public int Index { get; set; }

        // decide which tool should run
        public StatusMonitorTaskIndex TaskIndex { get; set; }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public ImageSource Icon
        {
            get;
            set;
        }

        public string Detail
        {
            get;
            set;
        }

        /// <summary>
        /// IsSelected is the only property in this class that notifies, and it does so on every set
        /// even when the value is unchanged.
        /// </summary>
        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        // the fix group one problem belongs to
        ProblemGroup m_group = null;

        /// <summary>
        /// Only stores the reference; nothing here adds this problem to the group or removes it
        /// from an earlier one.
        /// </summary>
        public ProblemGroup Group
        {
            set { m_group = value; }
            get { return m_group; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        /// <summary>
        /// Every enum member has its own case, so the default branch is reached only by values
        /// outside the enum, which yield an empty string instead of an exception.
        /// </summary>
        public static string TaskIndex2Name(StatusMonitorTaskIndex index)
        {
            switch (index)
            {
                case StatusMonitorTaskIndex.SMTI_SMART:
                    return Properties.Resources.IDS_SMART_NAME;
                case StatusMonitorTaskIndex.SMTI_DEFRAGSTATUS:
                    return Properties.Resources.IDS_DEFRAG_NAME;
                case StatusMonitorTaskIndex.SMTI_STARTUPLIST:
                    return Properties.Resources.IDS_STARUPCOMMANDER_NAME;
                case StatusMonitorTaskIndex.SMTI_THREATDEFINITIONS:
                    return Properties.Resources.IDS_THREATDEFFS_NAME;
                case StatusMonitorTaskIndex.SMTI_REGREPAIR:
                    return Properties.Resources.IDS_REGREPAIR_NAME;
                case StatusMonitorTaskIndex.SMTI_REGCLEAN:
                    return Properties.Resources.IDS_REGCLEAN_NAME;
                case StatusMonitorTaskIndex.SMTI_DISKCLEANER:
                    return Properties.Resources.IDS_FILECLEANER_NAME;
                case StatusMonitorTaskIndex.SMTI_ACTIVEPROTECTION:
                    return Properties.Resources.IDS_ACTIVEPROTECTION_NAME;
                case StatusMonitorTaskIndex.SMTI_EMAILPROTECTION:
                    return Properties.Resources.IDS_EMAILPROTECTION_NAME;
                case StatusMonitorTaskIndex.SMTI_INTERNETSPEED:
                    return Properties.Resources.IDS_INTERNETSPEED_NAME;
                case StatusMonitorTaskIndex.SMTI_MEMORYOPTIMIZER:
                    return Properties.Resources.IDS_MEMORYOPTIMIZER_NAME;
                case StatusMonitorTaskIndex.SMTI_TOTALSCAN:
                    return Properties.Resources.IDS_TOTALSCAN_NAME;
                case StatusMonitorTaskIndex.SMTI_QUICKSCAN:
                    return Properties.Resources.IDS_QUICKSCAN_NAME;
                case StatusMonitorTaskIndex.SMTI_BROKENSHORTCUTFIXER:
                    return Properties.Resources.IDS_BROKENSHORTCUTFIXER_NAME;
                case StatusMonitorTaskIndex.SMTI_CREATECHECKPOINT:
                    return Properties.Resources.IDS_RECOVERYCOMMANDERCHECKPOINT_NAME;
                case StatusMonitorTaskIndex.SMTI_PROGRAMACCELERATOR:
                    return Properties.Resources.IDS_PROGRAMACCELERATOR;
                case StatusMonitorTaskIndex.SMTI_FIREWALL:
                    {
                        // An exact, case-sensitive comparison with the current product name picks
                        // the Windows firewall text; every other product name gets the NetDefense
                        // text.
                        if (WPFData.ProgramData.Current.ProductName == "Fix-It Utilities")
                            return Properties.Resources.IDS_WINDOWFIREWALL_NAME;

                        else
                            return Properties.Resources.IDS_NETDEFENSE_NAME;
                    }
                default:
                    return "";
            }
        }
    }
}
