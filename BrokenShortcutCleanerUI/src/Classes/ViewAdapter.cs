/*
 * Adapts the broken-shortcut dataset into a flat, bindable row list and a set of status properties
 * for a WPF view. The constructor builds three drive groups and sorts the dataset's drives into
 * them. AddItemToViewItemVec flattens each group into a level 0 group row followed by level 1
 * drive rows, and broken shortcuts found during a scan are inserted as level 2 rows. Scanning runs
 * one checked drive at a time: StartScan resets the counters and calls the finished handler, which
 * starts the next drive each time the dataset reports that a drive is done. Removal runs on a
 * background thread that hands each file removal to the UI dispatcher.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using BrokenShortcutCleanerUI.Properties;

namespace BrokenShortcutCleanerUI.Classes
{
    public class ViewAdapter : INotifyPropertyChanged
    {
        #region Public Delegrate Notification
        
        public delegate void FinishAllScanNotification( object sender, EventArgs e );

        /// <summary>
        /// Raised once the scan loop finds no further checked drive after the current one; the
        /// sender is the adapter and the event args passed are null.
        /// </summary>
        public event FinishAllScanNotification FinishAllScanEvent;
        #endregion


        #region Public Constructor
        public ViewAdapter()
        {
            // All selection flags start true, matching the three groups below, which are all
            // created checked.
            _bIsSelectedAll = true;
            _bSomeItemsSelected = true;
            _bViewAdapterUnLocked = true;
            _bAllBrokenShortcutItemsSelected = true;            
            _bIsFinished = false;

            // Both progress strings start from a resource string; they get numeric text once
            // scanning or removal reports progress.
            PercentForCleaner = BrokenShortcutCleanerUI.Properties.Resources.IDS_NAN;
            PercentForDrives = BrokenShortcutCleanerUI.Properties.Resources.IDS_NAN;

            _vecGroupItem = new ObservableCollection<GroupItem>();
            // The handler is hooked before any group is added, so each of the three groups gets
            // OnGroupItemPropertyChanged attached as it is added.
            _vecGroupItem.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler( GroupItemCollectionChanged );
            _vecListItemForView = new ObservableCollection<ViewItem>();

            // The groups must be added in this order, because InitializeViewAdapter places drives
            // by position 0, 1 or 2; each GroupID is set to the same number as its position.
            GroupItem GroupItemForFixedDrives = new GroupItem();
            GroupItemForFixedDrives.GroupHeader = BrokenShortcutCleanerUI.Properties.Resources.IDS_FIXEDDRV_GROUPHEADER;
            GroupItemForFixedDrives.Description = BrokenShortcutCleanerUI.Properties.Resources.IDS_FIXEDDRV_GROUPHEADER_DES;
            // Only this group is graded eNormal, so it is the only group listed in the normal
            // view; the two eAdvanced groups are unchecked there and left out of the rows.
            GroupItemForFixedDrives.GroupGrade = EnumViewType.eNormal;
            GroupItemForFixedDrives.GroupID = 0;
            GroupItemForFixedDrives.GroupItemCheckStatus = true;
            _vecGroupItem.Add( GroupItemForFixedDrives );

            GroupItem GroupItemForRmvDrives = new GroupItem();
            GroupItemForRmvDrives.GroupHeader = BrokenShortcutCleanerUI.Properties.Resources.IDS_REMOVABLEDRV_GROUPHEADER;
            GroupItemForRmvDrives.Description = BrokenShortcutCleanerUI.Properties.Resources.IDS_REMOVABLEDRV_GROUPHEADER_DES;
            GroupItemForRmvDrives.GroupGrade = EnumViewType.eAdvanced;
            GroupItemForRmvDrives.GroupID = 1;
            GroupItemForRmvDrives.GroupItemCheckStatus = true;
            _vecGroupItem.Add( GroupItemForRmvDrives );

            GroupItem GroupItemForRmtDrives = new GroupItem();
            GroupItemForRmtDrives.GroupHeader = BrokenShortcutCleanerUI.Properties.Resources.IDS_NETDRV_GROUPHEADER;
            GroupItemForRmtDrives.Description = BrokenShortcutCleanerUI.Properties.Resources.IDS_NETDRV_GROUPHEADER_DES;
            GroupItemForRmtDrives.GroupGrade = EnumViewType.eAdvanced;
            GroupItemForRmtDrives.GroupID = 2;
            GroupItemForRmtDrives.GroupItemCheckStatus = true;
            _vecGroupItem.Add( GroupItemForRmtDrives );

            // Runs only after the groups exist, because it adds drives to them by index.
            InitializeViewAdapter();
        }

        /// <summary>
        /// Creates the dataset, subscribes to its scan and change events, and distributes its
        /// drives among the three groups.
        /// </summary>
        void InitializeViewAdapter()
        {
            _OriginalDataset = new BrokenShortcutsDataSet();

            //event registration
            _OriginalDataset.TotalBrokenShortcutsChangedEvent += new BrokenShortcutsDataSet.TotalBrokenShortcutsEventHandle( OnTotalBrokenShortcutsChanged );
            _OriginalDataset.ScanningFileEvent += new BrokenShortcutsDataSet.ScanningFileEventHandle( OnScanningFileNotification );
            _OriginalDataset.ScanningFolderEvent += new BrokenShortcutsDataSet.ScanningFolerEventHandle( OnScanningFolderNotification );
            _OriginalDataset.ScanningFinishedEvent += new BrokenShortcutsDataSet.ScanningFinishedEventHandle( OnScanningFinishedNotification );
            // Of the dataset's property changes, only RemovedBrokenShortcuts is acted on, in
            // OnOriginalDatasetChanged.
            _OriginalDataset.PropertyChanged += new PropertyChangedEventHandler( OnOriginalDatasetChanged );
            
            // Declared outside the loop, so a drive with an unlisted type ID keeps the previous
            // drive's group position, or position 0 if it comes first.
            int nGroupVecPos = 0;
            foreach( TargetDriveInfoEx targetDriveInfo in _OriginalDataset.DriveInfoExVec )
            {
                // IDs 2 and 5 go to position 1, IDs 3 and 6 to position 0, and ID 4 to position 2,
                // matching the removable, fixed and network group headers set in the constructor.
                switch( targetDriveInfo.DriveTypeID )
                {
                case 2:
                case 5:
                    nGroupVecPos = 1;
                    break;
                case 3:
                case 6:
                    nGroupVecPos = 0;
                    break;
                case 4:
                    nGroupVecPos = 2;
                    break;
                default:
                    break;
                }

                _vecGroupItem[nGroupVecPos].Drives.Add( targetDriveInfo );
            }            
        }
        #endregion


        #region Private Event Handle
        /// <summary>
        /// Attaches the check-state handler to each group as it is added, using e.NewStartingIndex
        /// to find it in the collection.
        /// </summary>
        void GroupItemCollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            if( null == sender )
                return;

            if( System.Collections.Specialized.NotifyCollectionChangedAction.Add == e.Action )
                _vecGroupItem[e.NewStartingIndex].PropertyChanged += new PropertyChangedEventHandler( OnGroupItemPropertyChanged );
            else
                _vecGroupItem[e.OldStartingIndex].PropertyChanged -= new PropertyChangedEventHandler( OnGroupItemPropertyChanged );
        }

        /// <summary>
        /// Keeps the adapter-wide flags in step with group changes. GroupItemCheckStatus updates
        /// IsSelectAll, AllBrokenShortcutItemsSelected and EnableScanning; DriveStatusChanged
        /// recomputes SomeItemsSelected; UncheckedBrokenShortcutItem clears
        /// AllBrokenShortcutItemsSelected.
        /// </summary>
        void OnGroupItemPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if( "GroupItemCheckStatus" == e.PropertyName )
            {
                // A group being checked can only make the all-selected flags true, and a group
                // being unchecked only clears IsSelectAll.
                if( true == (sender as GroupItem).GroupItemCheckStatus )
                {
                    bool bIsAllGroupSelected = true;
                    foreach( GroupItem groupItem in _vecGroupItem )
                    {
                        if( false == groupItem.GroupItemCheckStatus )
                        {
                            bIsAllGroupSelected = false;
                            break;
                        }
                    }

                    if( true == bIsAllGroupSelected )
                    {
                        // Writes the field, not IsSelectAll, because that setter would push the
                        // value back to every group and re-enter this handler.
                        _bIsSelectedAll = true;
                        OnPropertyChanged( "IsSelectAll" );
                    }

                    // All broken shortcuts count as selected when every drive that has broken
                    // shortcuts is checked and none of its items is eUnavailable; drives with no
                    // broken shortcuts are ignored either way. Example: an unchecked drive with 2
                    // found items makes this false.
                    bool bIsAllBrokenShortcutItemsSelected = true;
                    foreach( GroupItem groupItem in _vecGroupItem )
                    {
                        foreach( TargetDriveInfoEx driveItem in groupItem.Drives )
                        {
                            if( false == driveItem.IsChecked )
                            {
                                if( 0 < driveItem.BrokenShortItemExVec.Count() )
                                {
                                    bIsAllBrokenShortcutItemsSelected = false;
                                    // Leaves only the drive loop; the check after that loop ends
                                    // the group loop too.
                                    break;
                                }
                                    
                                continue;
                            }

                            if( 0 < driveItem.BrokenShortItemExVec.Count() )
                            {
                                foreach( BrokenShortcutItemEx brokenShortcutItem in driveItem.BrokenShortItemExVec )
                                {
                                    if( EnumBrokenShortcutItemStatus.eUnavailable == brokenShortcutItem.Status )
                                    {
                                        bIsAllBrokenShortcutItemsSelected = false;
                                        break;
                                    }
                                }

                                if( false == bIsAllBrokenShortcutItemsSelected )
                                    break;
                            }
                        }

                        if( false == bIsAllBrokenShortcutItemsSelected )
                            break;
                    }

                    if( true == bIsAllBrokenShortcutItemsSelected )
                    {
                        _bAllBrokenShortcutItemsSelected = true;
                        OnPropertyChanged( "AllBrokenShortcutItemsSelected" );
                    }
                }
                else
                {
                    _bIsSelectedAll = false;
                    OnPropertyChanged( "IsSelectAll" );
                }

                // Scanning stays enabled only while at least one drive in any group is checked.
                EnableScanning = IsThereCheckedDrives();
            }
            else if( "DriveStatusChanged" == e.PropertyName )
            {
                // This local stays true only while no checked drive has a broken shortcut, so
                // SomeItemsSelected is set below to its inverse.
                bool bSomeItemsSelected = true;

                foreach( GroupItem groupItem in _vecGroupItem )
                {
                    foreach( TargetDriveInfoEx driveItem in groupItem.Drives )
                    {
                        if( true == driveItem.IsChecked )
                        {
                            if( 0 < driveItem.BrokenShortItemExVec.Count() )
                            {
                                bSomeItemsSelected = false;
                                break;
                            }
                        }
                    }

                    if( false == bSomeItemsSelected )
                        break;
                }

                if( true == bSomeItemsSelected )
                    SomeItemsSelected = false;
                else
                    SomeItemsSelected = true;
            }
            else if( "UncheckedBrokenShortcutItem" == e.PropertyName )
            {
                _bAllBrokenShortcutItemsSelected = false;
                OnPropertyChanged( "AllBrokenShortcutItemsSelected" );
            }
        }

        /// <summary>
        /// Turns the dataset's removed count into a whole percentage for PercentForCleaner. Integer
        /// division truncates: 1 removed of 3 gives 33, and 3 removed of 12 gives 25.
        /// </summary>
        public void OnOriginalDatasetChanged( object sender, PropertyChangedEventArgs e )
        {
            if( "RemovedBrokenShortcuts" == e.PropertyName )
            {
                uint nPercent = _OriginalDataset.RemovedBrokenShortcuts * 100 / _OriginalDataset.TotalBrokenShortcuts;
                
                PercentForCleaner = string.Format( "{0}", nPercent );
                
                OnPropertyChanged( "RemovedBrokenShortcuts" );
            }
        }

        /// <summary>
        /// Runs when the dataset reports a new broken shortcut on the drive being scanned. It takes
        /// the last entry of that drive's BrokenShortItemExVec and inserts it as a checked,
        /// unlocked level 2 row directly below the drive row at _nListItemIndex, so later finds
        /// appear above earlier ones. Any exception is swallowed and no row is added.
        /// </summary>
        void OnTotalBrokenShortcutsChanged( object sender, EventArgs e )
        {
            try
            {
                ViewItem viewItem = new ViewItem();
                viewItem.GroupID = _vecListItemForView[_nListItemIndex].GroupID;
                viewItem.Level = 2;
                viewItem.BrokenShortcutItem = _vecListItemForView[_nListItemIndex].DriveItem.BrokenShortItemExVec[_vecListItemForView[_nListItemIndex].DriveItem.BrokenShortItemExVec.Count - 1];
                viewItem.ItemCheckStatus = true;
                viewItem.ItemUnLocked = true;
                viewItem.IsShowItem = true;
                // Inserting at index + 1 keeps _nListItemIndex pointing at the drive row, since
                // only rows after it shift.
                _vecListItemForView.Insert( _nListItemIndex + 1, viewItem );

                // A newly added checked row means at least one item is now selected.
                SomeItemsSelected = true;

                OnPropertyChanged( "TotalBrokenShortcuts" );
                return;
            }
            catch( System.Exception )
            {
                return;
            }        
        }

        /// <summary>
        /// Re-raises the change so bindings read CurrentScanningFile from the dataset again.
        /// </summary>
        void OnScanningFileNotification( object sender, EventArgs e )
        {
            OnPropertyChanged( "CurrentScanningFile" );
        }

        void OnScanningFolderNotification( object sender, EventArgs e )
        {
            // A new folder also means a new file, so both paths are refreshed.
            OnPropertyChanged( "CurrentScanningFolder" );
            OnPropertyChanged( "CurrentScanningFile" );
        }

        /// <summary>
        /// Drives the drive-by-drive scan: StartScan calls it once with _nListItemIndex at 0, and
        /// the dataset's ScanningFinishedEvent calls it again after each drive. Each call searches
        /// the rows for the next checked drive, marks the previous drive eDone, starts ScanDrive on
        /// the new one and stops; when none is found the whole scan is complete.
        /// </summary>
        void OnScanningFinishedNotification( object sender, EventArgs e )
        {
            OnPropertyChanged( "CurrentScanningFolder" );
            OnPropertyChanged( "CurrentScanningFile" );

            bool bIsAllChechedDrivesScanned = true;
            // On the first call the index is 0 and the search starts at row 0 itself; later calls
            // start just past the row of the drive that finished.
            int nStart = ( _nListItemIndex > 0 ) ? ( _nListItemIndex + 1 ) : _nListItemIndex;
            for( int i = nStart; i < _vecListItemForView.Count(); i++ )
            {
                // Only rows carrying a checked DriveItem qualify; group rows and broken-shortcut
                // rows built in this class have no DriveItem.
                if( null != _vecListItemForView[i].DriveItem && true == _vecListItemForView[i].DriveItem.IsChecked )
                {
                    // On the first call the row at index 0 can be a group row with no drive, hence
                    // the null check.
                    if( null != _vecListItemForView[_nListItemIndex].DriveItem )
                        _vecListItemForView[_nListItemIndex].DriveItem.Status = EnumDriveItemStatus.eDone;

                    _nListItemIndex = i;
                    _vecListItemForView[_nListItemIndex].DriveItem.Status = EnumDriveItemStatus.eScanning;
                    
                    _OriginalDataset.ScanDrive( _vecListItemForView[_nListItemIndex].DriveItem );

                    bIsAllChechedDrivesScanned = false;

                    // Uses the count before incrementing, so with 4 checked drives the successive
                    // starts report 0, 25, 50 and 75, and the final 100 is set once no drive
                    // remains.
                    PercentForDrives = string.Format( "{0}", ( _nScannedDrives++ * 100 ) / _nAllCheckedDrives );

                    break;
                }
            }

            if( true == bIsAllChechedDrivesScanned )
            {
                // The index still points at the last drive started, which is marked done here.
                _vecListItemForView[_nListItemIndex].DriveItem.Status = EnumDriveItemStatus.eDone;
                this.PercentForDrives = "100";
                

                if( null != FinishAllScanEvent )
                    FinishAllScanEvent( this, null );
            }

            return;
        }
        #endregion


        #region Public Interface
        /// <summary>
        /// The flat row list a view binds to; ViewType and RemoveScanningResult rebuild it whole,
        /// and scanning grows it.
        /// </summary>
        public ObservableCollection<ViewItem> ViewModel
        {
            get
            {
                return _vecListItemForView;
            }
        }

        /// <summary>
        /// Removal progress as text; writing an equal value is ignored, so no redundant
        /// notification is raised.
        /// </summary>
        public string PercentForCleaner
        {
            get
            {
                return _strPercentForBrokenShortcutRemoved;
            }
            set
            {
                if( _strPercentForBrokenShortcutRemoved == value )
                    return;

                _strPercentForBrokenShortcutRemoved = value;
                OnPropertyChanged( "PercentForCleaner" );
            }
        }

        /// <summary>
        /// Drive-scan progress as text; a change also announces PercentForDrives2, which reads the
        /// same field.
        /// </summary>
        public string PercentForDrives
        {
            get
            {
                return _strPercentForDriveScanned;
            }
            set
            {
                if( _strPercentForDriveScanned == value )
                    return;

                _strPercentForDriveScanned = value;
                OnPropertyChanged( "PercentForDrives" );
                OnPropertyChanged( "PercentForDrives2" );
            }
        }

        /// <summary>
        /// Integer form of PercentForDrives, parsed from the stored text on each read; for example,
        /// "25" gives 25.
        /// </summary>
        public int PercentForDrives2
        {
            get
            {
                return int.Parse( _strPercentForDriveScanned );
            }
        }        

        /// <summary>
        /// Write-only trigger: writing true resets the progress counters, sets every drive to
        /// eWaiting with zero broken shortcuts, counts the checked drives as the percentage
        /// denominator, then starts the first drive through OnScanningFinishedNotification. Writing
        /// false does nothing.
        /// </summary>
        public bool StartScan
        {
            set
            {
                if( true == value )
                {
                    _nListItemIndex = 0;
                    _nScannedDrives = 0;
                    _nAllCheckedDrives = 0;

                    foreach( GroupItem groupItem in _vecGroupItem )
                    {
                        foreach( TargetDriveInfoEx driveItem in groupItem.Drives )
                        {
                            driveItem.Status = EnumDriveItemStatus.eWaiting;
                            driveItem.BrokenShortcuts = 0;

                            if( true == driveItem.IsChecked )
                                _nAllCheckedDrives++;
                        }
                    }

                    OnScanningFinishedNotification( this, null );
                }
            }
        }

        /// <summary>
        /// Write-only trigger; true forwards a stop request to the dataset, false does nothing.
        /// </summary>
        public bool StopScan
        {
            set
            {
                if( true == value )
                    _OriginalDataset.StopScan();
            }
        }

        /// <summary>
        /// Write-only trigger that discards scan results: it clears every row and each drive's
        /// broken list and counts, then rebuilds the group and drive rows.
        /// </summary>
        public bool RemoveScanningResult
        {
            set
            {
                if( true == value )
                {
                    _vecListItemForView.Clear();

                    foreach( GroupItem groupItem in _vecGroupItem )
                    {
                        foreach( TargetDriveInfoEx driveItem in groupItem.Drives )
                        {
                            driveItem.BrokenShortItemExVec.Clear();
                            driveItem.AllShortcuts = 0;
                            driveItem.BrokenShortcuts = 0;
                        }
                        
                        // The advanced view lists every group; the normal view skips groups that
                        // are unchecked.
                        if( this.ViewType == EnumViewType.eAdvanced )
                            AddItemToViewItemVec( groupItem );
                        else
                        {//normal view
                            if( groupItem.GroupItemCheckStatus == false )
                                continue;
                            
                            AddItemToViewItemVec( groupItem );
                        }
                    }

                    // Totals and current paths are read from the dataset, so bindings are told to
                    // read them again.
                    OnPropertyChanged( "TotalBrokenShortcuts" );
                    OnPropertyChanged( "CurrentScanningFile" );
                    OnPropertyChanged( "CurrentScanningFolder" );                    
                }
            }
        }

        /// <summary>
        /// Writing true locks the adapter and every row, then starts RemoveTargetFileThread as a
        /// background thread, which does not keep the process alive on exit.
        /// </summary>
        public bool RemoveTargetFile
        {
            set
            {
                if( true == value )
                {
                    ViewAdapterUnLocked = false;
                    foreach( ViewItem viewItem in _vecListItemForView )
                    {
                        viewItem.ItemUnLocked = false;
                    }

                    Thread RemoveThread = new Thread( new ThreadStart( RemoveTargetFileThread ) );
                    RemoveThread.IsBackground = true;
                    RemoveThread.Start();
                }
            }
        }

        public bool ViewAdapterUnLocked
        {
            get
            {
                return _bViewAdapterUnLocked;
            }

            set
            {
                if( value == _bViewAdapterUnLocked )
                    return;

                _bViewAdapterUnLocked = value;
                OnPropertyChanged( "ViewAdapterUnLocked" );
            }
        }

        /// <summary>
        /// Set true by the removal thread after every available item of each checked drive has been
        /// passed to the dataset.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                return this._bIsFinished;
            }
            set
            {
                if( value == _bIsFinished )
                    return;

                _bIsFinished = value;
                OnPropertyChanged( "IsFinished" );
            }
        }

        /// <summary>
        /// Pushes the new value to every group only when it differs from the current one; each
        /// group change then runs OnGroupItemPropertyChanged, which also recomputes EnableScanning.
        /// </summary>
        public bool IsSelectAll
        {
            get
            {
                return _bIsSelectedAll;
            }
            set
            {
                if( true == value )
                {
                    if( true != _bIsSelectedAll )
                    {
                        _bIsSelectedAll = value;
                        foreach( GroupItem groupItem in _vecGroupItem )
                        {
                            groupItem.GroupItemCheckStatus = value;
                        }

                        OnPropertyChanged( "IsSelectAll" );
                    }
                }
                else
                {
                    if( true != _bIsSelectedAll )
                        return;

                    _bIsSelectedAll = value;
                    foreach( GroupItem groupItem in _vecGroupItem )
                    {
                        groupItem.GroupItemCheckStatus = value;
                    }

                    OnPropertyChanged( "IsSelectAll" );
                }
            }
        }

        public bool SomeItemsSelected
        {
            get
            {
                return _bSomeItemsSelected;
            }
            set
            {
                if( _bSomeItemsSelected == value )
                    return;

                _bSomeItemsSelected = value;
                OnPropertyChanged( "SomeItemsSelected" );
            }
        }

        /// <summary>
        /// Unlike the other setters, this one has no equality check: each write sets every group's
        /// check status and raises the notification.
        /// </summary>
        public bool AllBrokenShortcutItemsSelected
        {
            get
            {
                return _bAllBrokenShortcutItemsSelected;
            }
            set
            {
                _bAllBrokenShortcutItemsSelected = value;

                foreach( GroupItem groupItem in _vecGroupItem )
                {
                    groupItem.GroupItemCheckStatus = value;
                }
                
                OnPropertyChanged( "AllBrokenShortcutItemsSelected" );
            }
        }

        /// <summary>
        /// Switching the view rebuilds the row list. Normal keeps only eNormal-grade groups,
        /// checked, and unchecks the rest without listing them; Advanced checks and lists all
        /// groups. Check states are set before AddItemToViewItemVec so the new rows copy them.
        /// </summary>
        public EnumViewType ViewType
        {
            get
            {
                return _nViewType;
            }
            set
            {                
                _nViewType = value;
                if( EnumViewType.eNormal == value )
                {
                    _vecListItemForView.Clear();

                    foreach( GroupItem groupItem in _vecGroupItem )
                    {
                        if( EnumViewType.eNormal == groupItem.GroupGrade )
                        {
                            groupItem.GroupItemCheckStatus = true;
                            AddItemToViewItemVec( groupItem );
                        }
                        else
                        {
                            groupItem.GroupItemCheckStatus = false;
                        }
                    }
                }

                if( EnumViewType.eAdvanced == value )
                {
                    _vecListItemForView.Clear();

                    foreach( GroupItem groupItem in _vecGroupItem )
                    {
                        groupItem.GroupItemCheckStatus = true;
                        AddItemToViewItemVec( groupItem );
                    }
                }                

                OnPropertyChanged( "ViewType" );
            }
        }        
        
        /// <summary>
        /// Totals and scan paths are read live from the dataset; the event handlers above raise
        /// their change notifications.
        /// </summary>
        public uint TotalShortcuts
        {
            get
            {
                return _OriginalDataset.TotalShortcuts;
            }
        }
        
        public uint TotalBrokenShortcuts
        {
            get
            {
                return _OriginalDataset.TotalBrokenShortcuts;
            }
        }

        public uint RemovedBrokenShortcuts
        {
            get
            {
                return _OriginalDataset.RemovedBrokenShortcuts;
            }
        }

        public string CurrentScanningFolder
        {
            get
            {
                return _OriginalDataset.ScanningDir;
            }
        }

        public string CurrentScanningFile
        {
            get
            {
                return _OriginalDataset.ScanningFile;
            }
        }

        /// <summary>
        /// Kept equal to IsThereCheckedDrives() by OnGroupItemPropertyChanged.
        /// </summary>
        public bool EnableScanning
        {
            get
            {
                return _bEnableScanning;
            }
            set
            {
                if( _bEnableScanning == value )
                    return;

                _bEnableScanning = value;

                OnPropertyChanged( "EnableScanning" );
            }
        }
        #endregion


        #region Private Implement
        /// <summary>
        /// Appends one level 0 row for the group, then one level 1 row per drive, each copying the
        /// current check state and starting unlocked; level 2 rows are inserted later during
        /// scanning. Assigning GroupItem or DriveItem on a row makes that row listen to the
        /// object's changes.
        /// </summary>
        void AddItemToViewItemVec( GroupItem item )
        {
            ViewItem groupViewItem = new ViewItem();
            groupViewItem.Level = 0;
            groupViewItem.GroupID = item.GroupID;
            groupViewItem.GroupItem = item;
            groupViewItem.ItemCheckStatus = item.GroupItemCheckStatus;
            groupViewItem.ItemUnLocked = true;
            _vecListItemForView.Add( groupViewItem );

            foreach( TargetDriveInfoEx driveItem in item.Drives )
            {
                ViewItem driveViewItem = new ViewItem();
                driveViewItem.GroupID = item.GroupID;
                driveViewItem.Level = 1;
                driveViewItem.DriveItem = driveItem;
                driveViewItem.ItemCheckStatus = driveItem.IsChecked;
                driveViewItem.ItemUnLocked = true;
                _vecListItemForView.Add( driveViewItem );
            }
        }

        /// <summary>
        /// Returns on the first checked drive found; with no drives, or none checked, it returns
        /// false.
        /// </summary>
        public bool IsThereCheckedDrives()
        {
            foreach( GroupItem groupItem in _vecGroupItem )
            {
                foreach( TargetDriveInfoEx driveItem in groupItem.Drives )
                {
                    if( true == driveItem.IsChecked )
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows each row whose check is set and hides every other row, by writing IsShowItem.
        /// </summary>
        public void HideItems()
        {
            foreach( ViewItem viewItem in _vecListItemForView )
            {
                if( true == viewItem.ItemCheckStatus )
                    viewItem.IsShowItem = true;
                else
                    viewItem.IsShowItem = false;
            }
        }

        /// <summary>
        /// Removes the available broken shortcuts of every checked drive. Each RemoveLinkFile call
        /// goes through Dispatcher.Invoke, which blocks this thread until the UI thread has run it,
        /// so removals happen one at a time on the UI thread. Finally, also on the UI thread, it
        /// sets IsFinished and sets PercentForCleaner to 100.
        /// </summary>
        void RemoveTargetFileThread()
        {
            Thread.Sleep( 10 );

            foreach( GroupItem groupItem in _vecGroupItem )
            {
                foreach( TargetDriveInfoEx driveItem in groupItem.Drives )
                {
                    if( true != driveItem.IsChecked )
                        continue;

                    //begin to remove
                    driveItem.Status = EnumDriveItemStatus.eRemovingShortcut;

                    foreach( BrokenShortcutItemEx itemBrokenShortcut in driveItem.BrokenShortItemExVec )
                    {
                        // Items marked eUnavailable were unchecked in the view and are left in
                        // place.
                        if( EnumBrokenShortcutItemStatus.eAvailable == itemBrokenShortcut.Status )
                            Application.Current.Dispatcher.Invoke( new System.Action( () => { _OriginalDataset.RemoveLinkFile( itemBrokenShortcut ); } ) );
                    }
                }
            }

            Application.Current.Dispatcher.Invoke( new System.Action( () => { _bIsFinished = true; OnPropertyChanged( "IsFinished" ); this.PercentForCleaner = "100"; } ) );
        }
        #endregion


        #region Private Members
        /// <summary>
        /// The three drive groups, at positions 0 fixed, 1 removable and 2 network, as built in the
        /// constructor.
        /// </summary>
        private ObservableCollection<GroupItem> _vecGroupItem;
        private ObservableCollection<ViewItem> _vecListItemForView;
        private BrokenShortcutsDataSet _OriginalDataset;
        private EnumViewType _nViewType;
        /// <summary>
        /// Row index in _vecListItemForView of the drive being scanned; new broken-shortcut rows
        /// are inserted right after it.
        /// </summary>
        private int _nListItemIndex;
        /// <summary>
        /// Numerator and denominator of the PercentForDrives calculation.
        /// </summary>
        private int _nScannedDrives;
        private int _nAllCheckedDrives;
        private string _strPercentForBrokenShortcutRemoved;
        private string _strPercentForDriveScanned;
        private bool _bIsFinished;
        private bool _bIsSelectedAll;
        private bool _bViewAdapterUnLocked;
        private bool _bSomeItemsSelected;
        private bool _bAllBrokenShortcutItemsSelected;
        private bool _bEnableScanning;
        #endregion



        #region INotifyPropertyChanged 成员
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged( string strProperty )
        {
            if( null != PropertyChanged )
                PropertyChanged( this, new PropertyChangedEventArgs( strProperty ) );
        }
        #endregion
    }
}
