using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Collections.ObjectModel;
using System.Resources;
using System.Reflection;
using WPFData;
using BELVIVEL.Common;
using System.Windows;
using System.Threading;

namespace DashboardData
{
    /// <summary>
    /// This class holds data concerning the state and properties of the Hard disks on the computer.
    /// </summary>
    public class DisksInfo: INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// This event is raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Observable properties
        // mProp – Mutating property
        // tProp – Tracking property
        // pProp – Publishing property

        /// <summary>
        /// Contains a list of all ready disks.
        /// </summary>
        public ObservableCollection<string> mProp_Disks_string_ObservableCollection { get; private set; }

        /// <summary>
        /// Current disk label
        /// </summary>
        public string mProp_CurrentDiskLabel_string { get; private set; }

        /// <summary>
        /// Display text of the current disk item
        /// </summary>
        public string mProp_CurrentDiskItemDisplay_string { get; set; }

        /// <summary>
        /// Total byte space on the disk
        /// </summary>
        public string mProp_DiskSpaceTotalDisplay_string { get; private set; }

        /// <summary>
        /// Total byte space on the disk that is occupied
        /// </summary>
        public string mProp_DiskSpaceUsedCombinedDisplay_string { get; private set; }

        /// <summary>
        /// Tooltip which displays the proportion of space used.
        /// </summary>
        public string mProp_DiskSpaceUsedCombinedTooltip_string { get; private set; }

        /// <summary>
        /// Bytes space on the disk that is occupied by files that are not fragmented
        /// </summary>
        public string mProp_DiskSpaceUsedContiguousDisplay_string { get; private set; }

        /// <summary>
        /// Bytes space on the disk that is occupied by files that are fragmented
        /// </summary>
        public string mProp_DiskSpaceUsedFragmentedDisplay_string { get; private set; }

        /// <summary>
        /// Bytes space available
        /// </summary>
        public string mProp_DiskSpaceFreeDisplay_string { get; private set; }


        /// <summary>
        /// Tooltip for mProp_DiskSpaceFreeDisplay_string
        /// </summary>
        public string mProp_DiskSpaceFreeTooltip_string { get; private set; }

        /// <summary>
        /// Tooltip for mProp_DiskSpaceUsedFragmentedDisplay_string
        /// </summary>
        public string mProp_DiskSpaceUsedFragmentedTooltip_string { get; private set; }

        /// <summary>
        /// Description of how bad the fragmentation is on the drive
        /// </summary>
        public string mProp_DiskFragmentationStatusDisplay_string { get; private set; }

        /// <summary>
        /// Displays a link below the error description, which invokes the defrag tool on mouse-click.
        /// </summary>
        public string mProp_DefragNowDisplay_string { get; private set; }

        /// <summary>
        /// Total byte space on the disk
        /// </summary>
        public ulong mProp_DiskSpaceTotalBytes_UInt64 { get; private set; }

        /// <summary>
        /// Total byte space on the disk that is occupied
        /// </summary>
        public ulong mProp_DiskSpaceUsedCombinedBytes_UInt64 { get; private set; }

        /// <summary>
        /// Bytes space on the disk that is occupied by files that are not fragmented
        /// </summary>
        public ulong mProp_DiskSpaceUsedContiguousBytes_UInt64 { get; private set; }

        /// <summary>
        /// Bytes space on the disk that is occupied by files that are fragmented
        /// </summary>
        public ulong mProp_DiskSpaceUsedFragmentedBytes_UInt64 { get; private set; }

        /// <summary>
        /// Bytes space available
        /// </summary>
        public ulong mProp_DiskSpaceFreeBytes_UInt64 { get; private set; }

        /// <summary>
        /// Fragmentation Percentage of current disk
        /// </summary>
        public int mProp_DiskFragmentationPercent_int { get; private set; }

        /// <summary>
        /// Decides if the Defrag now link is visible
        /// </summary>
        public bool mProp_ShowDefragNowLink_bool { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The byte-size strings below are all formatted with one decimal digit.
        /// </summary>
        private DisksInfo()
        {
            m_NumDecimalDigitsToDisplay_Int32 = 1;
        }
        #endregion

        #region Public data member accessors
        
        /// <summary>
        /// This property provides access to the singleton instance of this class.
        /// </summary>
        public static DisksInfo DataInstance
        {
            get { return m_oDisksInfo; }
        }
        #endregion

        #region Private implementation

        void NotifyPropertyChanged(string PropertyName_string)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName_string));
        }

        /// <summary>
        /// Makes the selected drive the current disk.
        /// </summary>
        /// <param name="SelectedIndex_int">Index of Collection that was selected.</param>
        /// <param name="SelectedItem_Object">Item of Collection that was selected</param>
        /// <param name="DriveDisplay_string">Language-dependent string label of the collection to test for.</param>
        public void DriveSelectionChanged(int SelectedIndex_int, object SelectedItem_Object, string DriveDisplay_string)
        {
            // A negative or out-of-range index, such as -1 when nothing is selected, is ignored
            // and the previous label stays current.
            if ((mProp_Disks_string_ObservableCollection != null)
                && (mProp_Disks_string_ObservableCollection.Count > SelectedIndex_int)
                && (SelectedIndex_int >= 0))
            {
                string DiskLabelNew_string = mProp_Disks_string_ObservableCollection.ElementAt(SelectedIndex_int);
                if ((!string.IsNullOrWhiteSpace(DiskLabelNew_string))
                    && (!string.IsNullOrWhiteSpace(DiskLabelNew_string)))
                {
                    // Only the label changes here. The figures follow on the next UpdateData,
                    // which finds the drive by matching this label against each drive's display
                    // string.
                    mProp_CurrentDiskLabel_string = DiskLabelNew_string;
                }
            }
        }

        /// <summary>
        ///  This method is expected to be called on a Task, if possible.
        /// </summary>
        public void UpdateData(CancellationToken oCancellationToken)
        {
            // Have we been cancelled?
            if (DashboardPage.HaveWeBeenCancelled(oCancellationToken))
                return;

            // Every cancellation check below returns at once. Properties already set in this pass
            // keep their new values, and the rest keep their old ones.
            System.Resources.ResourceManager oResourceManager = new ResourceManager("DashboardData.Properties.Resources", Assembly.GetExecutingAssembly());

            // Replaced on every pass. Items are added through the dispatcher, and bound views see
            // the new collection only after the notification at the end.
            mProp_Disks_string_ObservableCollection = new ObservableCollection<string>();

            // Includes drives that are not ready, such as an empty optical drive. The IsReady test
            // below skips them before any size or label is read, since DriveInfo throws for those.
            DriveInfo[] DriveInfoHardDisks_Array = DriveInfo.GetDrives();

            // Have we been cancelled?
            if (DashboardPage.HaveWeBeenCancelled(oCancellationToken))
                return;

            // Set only when a ready drive's display string equals the current label. If it stays
            // false, all figures are reset to zero or unknown after the loop.
            bool ValidCurrentDiskFound_bool = false;


            // Loop through all infos on Disk
            foreach (DriveInfo DriveInfoHardDisk_object in DriveInfoHardDisks_Array)
            {
                // Have we been cancelled?
                if (DashboardPage.HaveWeBeenCancelled(oCancellationToken))
                    return;

                string DiskInfo_string = "";
                DirectoryInfo RootDirectory_object = DriveInfoHardDisk_object.RootDirectory;

                DiskInfo_string += string.Format("Drive {0}\n", DriveInfoHardDisk_object.Name);
                DiskInfo_string += string.Format("  DriveType: {0}\n", DriveInfoHardDisk_object.DriveType);
                if (DriveInfoHardDisk_object.IsReady)
                {
                    // Name has the form "C:\", so this gives "C" for the letter and "C:" for the
                    // display.
                    string DriveLetter_string = DriveInfoHardDisk_object.Name.Substring(0, 1);
                    string DiskDisplay_string = DriveInfoHardDisk_object.Name.Substring(0, 2); 
                    string VolumeLabel_string = DriveInfoHardDisk_object.VolumeLabel;
                    if (string.IsNullOrWhiteSpace(VolumeLabel_string))
                    {
                        VolumeLabel_string = oResourceManager.GetString("IDS_WINDOWS_DEFAULT_DISK_LABEL");
                    }
                    // Gives, e.g., "Data (D:)". This string is both the list entry and the key
                    // compared with mProp_CurrentDiskLabel_string, so the label format must stay
                    // the same in both places.
                    DiskDisplay_string = string.Format("{0} ({1})", VolumeLabel_string, DiskDisplay_string);
                    if (!string.IsNullOrWhiteSpace(DiskDisplay_string))
                    {
                        // Have we been cancelled?
                        if (DashboardPage.HaveWeBeenCancelled(oCancellationToken))
                            return;

                        // Invoke is synchronous, so the item is in the list before the loop goes
                        // on. Running it on the UI dispatcher raises CollectionChanged on the
                        // thread that owns the bound views.
                        Application.Current.Dispatcher.Invoke(new Action(() => mProp_Disks_string_ObservableCollection.Add(DiskDisplay_string)));
                    }
                    // With no drive chosen yet, the first ready drive becomes current.
                    if (string.IsNullOrWhiteSpace(mProp_CurrentDiskLabel_string))
                    {
                        mProp_CurrentDiskLabel_string = DiskDisplay_string;
                    }

                    if (DiskDisplay_string == mProp_CurrentDiskLabel_string)
                    {
                        ValidCurrentDiskFound_bool = true;
                        // TotalSize is a long, so the subtraction is signed and a free
                        // space larger than the total clamps to zero. Example: 500 GB total and
                        // 150 GB free give 350 GB used.
                        if (DriveInfoHardDisk_object.TotalSize - DriveInfoHardDisk_object.TotalFreeSpace > 0)
                        {
                            mProp_DiskSpaceUsedCombinedBytes_UInt64 = (ulong)(DriveInfoHardDisk_object.TotalSize - DriveInfoHardDisk_object.TotalFreeSpace);
                        }
                        else
                        {
                            mProp_DiskSpaceUsedCombinedBytes_UInt64 = 0;
                        }
                        NotifyPropertyChanged("mProp_DiskSpaceUsedCombinedBytes_UInt64");
                        mProp_DiskSpaceUsedCombinedDisplay_string = StringFormat.GetDisplayableByteSize_string(
                                                                                    mProp_DiskSpaceUsedCombinedBytes_UInt64,
                                                                                    m_NumDecimalDigitsToDisplay_Int32);
                        NotifyPropertyChanged("mProp_DiskSpaceUsedCombinedDisplay_string");
                        // Uses float division, then rounds to a whole percent, e.g. 350 / 500 *
                        // 100 gives 70.
                        uint CollectivePercentageUsedOfDisk_uint = (uint)Math.Round((float)mProp_DiskSpaceUsedCombinedBytes_UInt64 / DriveInfoHardDisk_object.TotalSize * 100, 0);
                        mProp_DiskSpaceUsedCombinedTooltip_string = string.Format("{0}%", CollectivePercentageUsedOfDisk_uint);
                        NotifyPropertyChanged("mProp_DiskSpaceUsedCombinedTooltip_string");

                        mProp_DiskSpaceFreeBytes_UInt64 = (ulong)DriveInfoHardDisk_object.TotalFreeSpace;
                        NotifyPropertyChanged("mProp_DiskSpaceFreeBytes_UInt64");
                        mProp_DiskSpaceFreeDisplay_string = StringFormat.GetDisplayableByteSize_string(
                                                                                    mProp_DiskSpaceFreeBytes_UInt64,
                                                                                    m_NumDecimalDigitsToDisplay_Int32);
                        NotifyPropertyChanged("mProp_DiskSpaceFreeDisplay_string");
                        // Derived from the rounded used figure, so the two tooltips always add up
                        // to 100, e.g. 70% used gives 30% free.
                        uint PercentageDisk_free_uint32 = 100u - CollectivePercentageUsedOfDisk_uint;
                        mProp_DiskSpaceFreeTooltip_string = string.Format("{0}%", PercentageDisk_free_uint32);
                        NotifyPropertyChanged("mProp_DiskSpaceFreeTooltip_string");

                        // Enumerate fragmented bytes

                        // Get drive letter
                        char DriveLetter_char = DriveLetter_string.ElementAt(0);

                        // Fragmentation percentage
                        uint FragmentationRatingPercentage_uint = 0;
                        // Fragmentation rating as enum
                        FRAGMENTATION_RATING_ENUM FragmentationRatingPercentage_enum = default(FRAGMENTATION_RATING_ENUM);
                        // Fragmentation Rating as UINT
                        uint FragmentationRatingFiles_uint = 0;
                        // In the designer a fixed 25% is used. Otherwise the StatusMonitor call
                        // fills the ref values and blocks until it finishes, which is why this
                        // method is meant to run off the UI thread.
                        if (IsInDesignMode)
                        {
                            FragmentationRatingPercentage_uint = 25;
                            FragmentationRatingPercentage_enum = FRAGMENTATION_RATING_ENUM.HIGH;
                            FragmentationRatingFiles_uint = 0;
                        }
                        else
                        {
                            //This is a synchronous call, as we expect this to run on another Task, not the UI thread
                            StatusMonitor.GetFragmentationPercentageFromTask(DriveLetter_char, ref FragmentationRatingPercentage_uint, ref FragmentationRatingPercentage_enum, ref FragmentationRatingFiles_uint);

                            // Have we been cancelled?
                            if (DashboardPage.HaveWeBeenCancelled(oCancellationToken))
                                return;
                        }

                        // The fragmented share is taken from the used bytes, e.g. 25% of 350 GB
                        // gives 87.5 GB. Contiguous is the exact remainder, so the two always sum
                        // to the combined figure.
                        mProp_DiskSpaceUsedFragmentedBytes_UInt64 = (ulong)Math.Round((mProp_DiskSpaceUsedCombinedBytes_UInt64 * (FragmentationRatingPercentage_uint / 100.0)));
                        NotifyPropertyChanged("mProp_DiskSpaceUsedFragmentedBytes_UInt64");

                        mProp_DiskSpaceUsedContiguousBytes_UInt64 = mProp_DiskSpaceUsedCombinedBytes_UInt64 - mProp_DiskSpaceUsedFragmentedBytes_UInt64;
                        NotifyPropertyChanged("mProp_DiskSpaceUsedContiguousBytes_UInt64");

                        mProp_DiskSpaceUsedFragmentedTooltip_string = string.Format(oResourceManager.GetString("IDS_FRAGMENTATION_PERCENT_TOOLTIP"), FragmentationRatingPercentage_uint);
                        NotifyPropertyChanged("mProp_DiskSpaceUsedFragmentedTooltip_string");

                        // Under 3% counts as low and hides the link. From 3% up to 9% counts as
                        // medium and shows the plain link. 10% and above counts as high and shows
                        // the recommended text.
                        if (FragmentationRatingPercentage_uint < m_FragmentationRatingThresholdMedium_int)
                        {
                            mProp_DiskFragmentationStatusDisplay_string = string.Format(oResourceManager.GetString("IDS_FRAGMENTATION_PERCENT_LOW"), FragmentationRatingPercentage_uint);
                            NotifyPropertyChanged("mProp_DiskFragmentationStatusDisplay_string");
                            mProp_DefragNowDisplay_string = oResourceManager.GetString("IDS_DEFRAG_NOW");
                            NotifyPropertyChanged("mProp_DefragNowDisplay_string");
                            mProp_ShowDefragNowLink_bool = false;
                            NotifyPropertyChanged("mProp_ShowDefragNowLink_bool");
                        }
                        else if (FragmentationRatingPercentage_uint < m_FragmentationRatingThresholdHigh_int)
                        {
                            mProp_DiskFragmentationStatusDisplay_string = string.Format(oResourceManager.GetString("IDS_FRAGMENTATION_PERCENT_MEDIUM"), FragmentationRatingPercentage_uint);
                            NotifyPropertyChanged("mProp_DiskFragmentationStatusDisplay_string");
                            mProp_DefragNowDisplay_string = oResourceManager.GetString("IDS_DEFRAG_NOW");
                            NotifyPropertyChanged("mProp_DefragNowDisplay_string");
                            mProp_ShowDefragNowLink_bool = true;
                            NotifyPropertyChanged("mProp_ShowDefragNowLink_bool");
                        }
                        else
                        {
                            mProp_DiskFragmentationStatusDisplay_string = string.Format(oResourceManager.GetString("IDS_FRAGMENTATION_PERCENT_HIGH"), FragmentationRatingPercentage_uint);
                            NotifyPropertyChanged("mProp_DiskFragmentationStatusDisplay_string");
                            mProp_DefragNowDisplay_string = oResourceManager.GetString("IDS_DEFRAG_NOW_RECOMMENDED");
                            NotifyPropertyChanged("mProp_DefragNowDisplay_string");
                            mProp_ShowDefragNowLink_bool = true;
                            NotifyPropertyChanged("mProp_ShowDefragNowLink_bool");
                        }
                        mProp_DiskFragmentationPercent_int = (int)FragmentationRatingPercentage_uint;
                        NotifyPropertyChanged("mProp_DiskFragmentationPercent_int");
                    }
                }
            }
            // Reached when the current label matches no ready drive, for example after that drive
            // was removed, or when no drive is ready.
            if (!ValidCurrentDiskFound_bool)
            {
                mProp_DiskSpaceUsedCombinedBytes_UInt64 = 0;
                NotifyPropertyChanged("mProp_DiskSpaceUsedCombinedBytes_UInt64");
                mProp_DiskSpaceFreeBytes_UInt64 = 0;
                NotifyPropertyChanged("mProp_DiskSpaceFreeBytes_UInt64");
                mProp_DiskSpaceUsedFragmentedBytes_UInt64 = 0;
                NotifyPropertyChanged("mProp_DiskSpaceUsedFragmentedBytes_UInt64");
                mProp_DiskSpaceUsedContiguousBytes_UInt64 = 0;
                NotifyPropertyChanged("mProp_DiskSpaceUsedContiguousBytes_UInt64");
                mProp_DiskFragmentationPercent_int = 0;
                NotifyPropertyChanged("mProp_DiskFragmentationPercent_int");

                // All six strings receive the same unknown text through a chained assignment.
                mProp_DiskSpaceUsedCombinedDisplay_string = mProp_DiskSpaceUsedCombinedTooltip_string = mProp_DiskSpaceFreeDisplay_string = mProp_DiskSpaceFreeTooltip_string = mProp_DiskSpaceUsedFragmentedTooltip_string = mProp_DiskFragmentationStatusDisplay_string = oResourceManager.GetString("IDS_UNKNOWN_VALUE");
                NotifyPropertyChanged("mProp_DiskSpaceUsedCombinedDisplay_string");
                NotifyPropertyChanged("mProp_DiskSpaceUsedCombinedTooltip_string");
                NotifyPropertyChanged("mProp_DiskSpaceFreeDisplay_string");
                NotifyPropertyChanged("mProp_DiskSpaceFreeTooltip_string");
                NotifyPropertyChanged("mProp_DiskSpaceUsedFragmentedTooltip_string");
                NotifyPropertyChanged("mProp_DiskFragmentationStatusDisplay_string");

                mProp_ShowDefragNowLink_bool = false;
                NotifyPropertyChanged("mProp_ShowDefragNowLink_bool");
            }
            // Runs after the loop, so the designer's sample values override anything computed
            // above. No notifications are raised for them.
            if (IsInDesignMode)
            {
                mProp_DiskSpaceUsedCombinedDisplay_string = "351.35 GB";
                mProp_DiskSpaceUsedCombinedBytes_UInt64 = (ulong)Math.Round(377259189862.4);
                mProp_DiskSpaceFreeDisplay_string = "148.65 GB";
                mProp_DiskSpaceFreeBytes_UInt64 = (ulong)Math.Round(159611722137.6);
                mProp_DiskSpaceUsedCombinedTooltip_string = "70%";
                mProp_DiskSpaceFreeTooltip_string = "30%";
                mProp_DiskFragmentationStatusDisplay_string = "25% - High Fragmentation";
                mProp_DiskFragmentationPercent_int = 25;
                mProp_DefragNowDisplay_string = "Defrag now (if you want to)";
                mProp_ShowDefragNowLink_bool = true;
            }
            else
            {
                // Raised last, after the current drive's figures, so bound views switch to the new
                // list only once it has been filled.
                NotifyPropertyChanged("mProp_Disks_string_ObservableCollection");
            }
        }
        #endregion
        #region Private members
        private bool IsInDesignMode
        {
            get
            {
                return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
            }
        }

        private int m_NumDecimalDigitsToDisplay_Int32;

        /// <summary>
        /// Static fields initialize in textual order. The thresholds below are still 0 while this
        /// constructor runs, so it must not read them.
        /// </summary>
        private static DisksInfo m_oDisksInfo = new DisksInfo();

        /// <summary>
        /// The thresholds are whole percentages compared against the fragmentation rating.
        /// </summary>
        private static int m_FragmentationRatingThresholdMedium_int = 3;
        private static int m_FragmentationRatingThresholdHigh_int = 10;
        #endregion
    }
}
