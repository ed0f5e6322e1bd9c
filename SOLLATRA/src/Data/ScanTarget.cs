/*
 * Groups scanned files by byte size so that same-size files can be reported together, and models
 * the two-level tree of disk and folder scan targets shown to the user. SizeDictionary takes file
 * objects from scanning threads. It stores each one in a size-keyed map and in a pending map that
 * GetDupStacks drains, and it keeps byte totals per category through Interlocked. ScanTarget and
 * ScanTargetGroup keep a tri-state selection: a child's change makes its parent recompute, and a
 * group's definite value is pushed down to its children. ScanTargetTable merges stored targets
 * from the database helper with the drives and folders present now, lays them out as a flat
 * observable list of each group followed by its children, and writes additions, removals and
 * selection states back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading;


namespace SOLLATRA.Data
{
    #region Duplicated Objects
    /// <summary>
    /// Map from a file size in bytes to the group of files with that size. Being a
    /// ConcurrentDictionary lets several scanning threads add files at once. The per-category byte
    /// totals beside it are updated only through Interlocked.
    /// </summary>
    class SizeDictionary
        : System.Collections.Concurrent.ConcurrentDictionary<long, SmallGroupObject>
    {
        private long _largeFileSize;
        private long _musicSize;
        private long _imagesSize;
        private long _videoSize;
        private long _appsSize;
        private long _documentsSize;
        private long _otherSize;
        /// <summary>
        /// Sum of every size passed to AddFileObject, counted whether or not the category totals
        /// are calculated, so it can exceed the sum of the category fields.
        /// </summary>
        private long _totalSize;
    
        #region Properties
        public long LargeFileSize
        {
            get { return _largeFileSize; }
            set { _largeFileSize = value; }
        }

        public long MusicSize
        {
            get { return _musicSize; }
            set { _musicSize = value; }
        }

        public long ImagesSize
        {
            get { return _imagesSize; }
            set { _imagesSize = value; }
        }

        public long VideoSize
        {
            get { return _videoSize; }
            set { _videoSize = value; }
        }

        public long AppsSize
        {
            get { return _appsSize; }
            set { _appsSize = value; }
        }

        public long DocumentsSize
        {
            get { return _documentsSize; }
            set { _documentsSize = value; }
        }

        public long OtherSize
        {
            get { return _otherSize; }
            set { _otherSize = value; }
        }

        public long TotalSize
        {
            get { return _totalSize; }
            set { _totalSize = value; }
        }

        #endregion properties

        private object pendingStackLock = new object();
        /// <summary>
        /// Second size-keyed map holding only the files added since GetDupStacks last emptied each
        /// group; the base map keeps every file.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<long, SmallGroupObject> pendingStack
                        = new System.Collections.Concurrent.ConcurrentDictionary<long, SmallGroupObject>();

        public SizeDictionary()
            : base()
        {
        }


        /// <summary>
        /// Adds the size of the file object to the total of its file type
        /// </summary>
        /// <param name="sfObj"></param>
        private void CheckSize(SmallFileObject sfObj)
        {
            // The returned category code is compared with FileType values cast to int; any code
            // not listed below is added to _otherSize.
            int fileType = Utilities.FileExtensionUtility.Utility.GetFileType(sfObj.FullPath);
            switch (fileType)
            {
                case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Music:
                    Interlocked.Add(ref _musicSize, sfObj.Size);
                    break;
                case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Video:
                    Interlocked.Add(ref _videoSize, sfObj.Size);
                    break;
                case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Image:
                    Interlocked.Add(ref _imagesSize, sfObj.Size);
                    break;
                case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Application:
                    Interlocked.Add(ref _appsSize, sfObj.Size);
                    break;
                case (int)SOLLATRA.Utilities.FileExtensionUtility.FileType.Document:
                    Interlocked.Add(ref _documentsSize, sfObj.Size);
                    break;
                default:
                    Interlocked.Add(ref _otherSize, sfObj.Size);
                    break;
            }
           
        }

        /// <summary>
        /// Adds a file under its size to both maps, then updates the totals. Example: two 4096-byte
        /// files end up in the same SmallGroupObject under key 4096.
        /// </summary>
        public void AddFileObject(SmallFileObject sfObj, bool isCalculateScanSize)
        {
            // GetOrAdd may run NewValueFactory more than once under contention, but only one group
            // is stored for a key and it is returned to every caller, so concurrent pushes land in
            // the same group.
            SmallGroupObject groupObj = this.GetOrAdd(sfObj.Size, NewValueFactory);
            groupObj.Push(sfObj);

            // pendingStackLock is used to make Add (on pendingStack) and Clear
            // threadsafe and mutually exclusive
            lock (pendingStackLock)
            {
                SmallGroupObject pendingStackGroupObj = pendingStack.GetOrAdd(sfObj.Size, NewValueFactory);
                pendingStackGroupObj.Push(sfObj);
            }

            Interlocked.Add(ref _totalSize, sfObj.Size);
            // Category totals are only kept when the caller asks for them; _totalSize is updated
            // either way.
            if (isCalculateScanSize)
            {
                CheckSize(sfObj);
            }            
        }

        /// <summary>
        /// Resets every total atomically to zero, LargeFileSize included.
        /// </summary>
        private void InitSize()
        {
            Interlocked.Exchange(ref _largeFileSize, 0);
            Interlocked.Exchange(ref _musicSize, 0);
            Interlocked.Exchange(ref _imagesSize, 0);
            Interlocked.Exchange(ref _videoSize, 0);
            Interlocked.Exchange(ref _appsSize, 0);
            Interlocked.Exchange(ref _documentsSize, 0);
            Interlocked.Exchange(ref _otherSize, 0);
            Interlocked.Exchange(ref _totalSize, 0);
        }

        /// <summary>
        /// 'new' hides ConcurrentDictionary.Clear, so a call made through a base-class or interface
        /// reference empties only the main map and leaves pendingStack and the totals untouched.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            pendingStack.Clear();
            InitSize();
        }

        private SmallGroupObject NewValueFactory(long key)
        {
            return new SmallGroupObject();
        }

        /// <summary>
        /// Returns copies of the pending groups whose IsMultiple is true and that hold items, then
        /// empties those groups, so a later call reports only files added since. Example: three
        /// 10-byte files yield one group; a fourth 10-byte file added later is, on the next call,
        /// returned only if its emptied group then reports IsMultiple.
        /// </summary>
        public IEnumerable<SmallGroupObject> GetDupStacks()
        {
            System.Collections.ObjectModel.Collection<SmallGroupObject> row
            = new System.Collections.ObjectModel.Collection<SmallGroupObject>();

            // pendingStackLock is used to make enumeration over pendingStack
            // mutually exclusive from Clear 
            lock (pendingStackLock)
            {
                foreach (SmallGroupObject stack in pendingStack.Values)
                {
                    if (stack.IsMultiple && stack.Count > 0)
                    {
                        // Cloning before Clear keeps the returned copy's items after the pending
                        // group is emptied.
                        row.Add(stack.Clone());                                                                                              
                        stack.Clear();
                    }
                }                
            }
            // The result is built eagerly, so the caller enumerates it outside the lock.
            return row;
        }
    }
    #endregion Duplicated Objects

    #region ScanTarget 2.0

    /// <summary>
    /// A single disk or folder target with a tri-state selection, a scan state and byte totals per
    /// category that AddScannedSize fills.
    /// </summary>
    public class ScanTarget : IScanTarget, System.ComponentModel.INotifyPropertyChanged
    {                
        #region Bind Notification

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on the calling thread; the null check lets it run with no subscribers.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Bind Notification

        #region IScanTarget Member : Basic 
        public string Name { get; set; }

        public string FullPath { get; set; }

        public string Description { get; set; }

        public int TargetType { get; set; }
        #endregion IScanTarget Member : Basic

        #region IScanTarget member : Visible
        /// <summary>
        /// A single target is always enabled; only groups can be disabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region IScanTarget IsSelected
        public bool IsGroup
        {
            get
            {
                return false;
            }
        }
       
        /// <summary>
        /// Starts null; both constructors assign a bool, so a constructed target holds a definite
        /// value.
        /// </summary>
        private bool? _isSelected = null;
        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Acts only on a change. The parent recomputes its own state from all children
                // before this target raises its event.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    if (Parent != null)
                    {
                        Parent.UpdateSelectedStatus(_isSelected);
                    }
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Changes the value without notifying Parent; ScanTargetGroup uses it when pushing its
        /// value down, so the group does not recompute once per child.
        /// </summary>
        public void SetSelected(bool? value)
        {
            if (value != _isSelected)
            {
                _isSelected = value;                
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion

        #region Icon
        public System.Windows.Media.ImageSource Icon
        {
            get 
            {
                // Only FixedDisk gets the disk icon; removable drives also get it because
                // InitDefaultDiskList creates them with FixedDisk.
                if ((int)SOLLATRA.Data.ScanTargetType.FixedDisk == this.TargetType)
                {
                    return SOLLATRA.Utilities.ImageUtility.Utility.GetDefaultDiskIcon();
                }
                else
                {
                    return SOLLATRA.Utilities.ImageUtility.Utility.GetDefaultFolderIcon();
                }
            }
        }
        #endregion Icon

        #region ScanTarget status.
        /// <summary>
        /// State:
        /// 1. Waiting.
        /// 2. Under Scanning.
        /// 3. Under Clean.
        /// 4. Pause.
        /// </summary>
        private SOLLATRA.ViewModel.UserTaskState _state = SOLLATRA.ViewModel.UserTaskState.Waiting;

        public SOLLATRA.ViewModel.UserTaskState State
        {
            get { return _state; }
            set { _state = value; }
        }

        #endregion ScanTarget status.

        #region ScanTarget Size Detail

        /// <summary>
        /// These totals are added to under _synObj only in AddScannedSize; the plain getters and
        /// setters take no lock.
        /// </summary>
        private long _scanSize = 0;

        public long ScanSize
        {
            get { return _scanSize; }
            set { _scanSize = value; }
        }

        private long _musicSize = 0;

        public long MusicSize
        {
            get { return _musicSize; }
            set { _musicSize = value; }
        }

        private long _videoSize = 0;

        public long VideoSize
        {
            get { return _videoSize; }
            set { _videoSize = value; }
        }

        private long _imageSize = 0;

        public long ImageSize
        {
            get { return _imageSize; }
            set { _imageSize = value; }
        }

        private long _appSize = 0;

        public long AppSize
        {
            get { return _appSize; }
            set { _appSize = value; }
        }

        private long _docSize = 0;

        public long DocSize
        {
            get { return _docSize; }
            set { _docSize = value; }
        }
        
        private long _otherSize = 0;

        public long OtherSize
        {
            get { return _otherSize; }
            set { _otherSize = value; }
        }

        #endregion ScanTarget Size Detail

        #region ScanTarget ScanCount

        private int _scanCount = 0;

        public int ScanCount
        {
            get { return _scanCount; }
            set { _scanCount = value; }
        }

        #endregion ScanTarget ScanCount
                
		/// <summary>
		/// Created in both constructors; AddScannedSize locks on it, and lock on a null reference
		/// throws ArgumentNullException.
		/// </summary>
		private object _synObj = null;

        /// <summary>
        /// Adds size to the running total and to one category by code: 1 music, 2 video, 3 image, 4
        /// app, 5 doc, 6 other. Any other code counts only toward _scanSize. Example: (100, 2) then
        /// (50, 9) gives _scanSize 150 and _videoSize 100.
        /// </summary>
        public void AddScannedSize(long size, int fileType)
        {
			lock(_synObj)
			{
				_scanSize += size;
				switch (fileType)
				{
					case 1:
						_musicSize += size;
						break;
	
					case 2:
						_videoSize += size;
						break;
	
					case 3:
						_imageSize += size;
						break;
	
					case 4:
						_appSize += size;
						break;
	
					case 5:
						_docSize += size;
						break;
	
					case 6:
						_otherSize += size;
						break;

					default:
						break;
				}
			}
        }

        /// <summary>
        /// Assigned by ScanTargetGroup.Add; until then it is null and selection changes reach no
        /// group.
        /// </summary>
        public ScanTargetGroup Parent { get; set; }

        public bool IsCalculateScanSize = true;
		
        /// <summary>
        /// IsSelected is assigned while Parent is still null, so no group is updated; the event
        /// fires because a bool always differs from the initial null.
        /// </summary>
        public ScanTarget(string name, string fullPath, ScanTargetType type, bool isSelected)
        {
            Name = name;
            FullPath = fullPath;
            IsSelected = isSelected;
            TargetType = (int)type;
			_synObj = new object(); 
        }

        public ScanTarget()
        {
            this.IsSelected = false;
			_synObj = new object(); 
        }
    }

    /// <summary>
    /// A named collection of ScanTarget children that acts as one tree node. Its IsSelected is true
    /// or false when the children agree and null when they differ.
    /// </summary>
    public class ScanTargetGroup 
        : Collection<ScanTarget>
        , IScanTarget
        , System.ComponentModel.INotifyPropertyChanged
    {
                
        #region Bind Notification

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Bind Notification

        public ScanTargetGroup(string name) : base()
        {
            this.Name = name;
            this.IsSelected = false;
        }

        #region IScanTarget Member : Basic 
        public string Name { get; set; }

        /// <summary>
        /// A group has no path of its own and always reports the Group type.
        /// </summary>
        public string FullPath 
        {
            get { return string.Empty; }
        }

        public string Description { get; set; }

        public int TargetType
        {
            get { return (int)SOLLATRA.Data.ScanTargetType.Group; }
        }
        #endregion IScanTarget Member : Basic

        #region IScanTarget member : Visible
        /// <summary>
        /// Enabled only while it holds at least one child; Add and Remove raise IsEnabled when the
        /// count moves between zero and one.
        /// </summary>
        public bool IsEnabled
        {
            get { return this.Count > 0; }
        }
        #endregion

        #region IScanTarget IsSelected
        public bool IsGroup
        {
            get { return true; }
        }

        private bool? _isSelected = null;
        /// <summary>
        /// A changed non-null value is pushed to every child through SetSelected, while null is
        /// stored without touching the children. PropertyChanged is raised even when the value did
        /// not change.
        /// </summary>
        public bool? IsSelected
        {
            get{   return  _isSelected ; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    this.UpdateChildrenSelectedStatus(_isSelected);
                }
                OnPropertyChanged("IsSelected");
            }
        }

        #endregion IScanTarget IsSelected

        #region ScanTarget Scanning Status
        /// <summary>
        /// State:
        /// 1. Waiting.
        /// 2. Under Scanning.
        /// 3. Under Clean.
        /// 4. Pause.
        /// </summary>
        private SOLLATRA.ViewModel.UserTaskState _state = SOLLATRA.ViewModel.UserTaskState.Waiting;

        public SOLLATRA.ViewModel.UserTaskState State
        {
            get { return _state; }
            set { _state = value; }
        }
        #endregion ScanTarget Scanning Status

        #region ScanTarget Scanning Size
        private long _scanSize = 0;

        public long ScanSize
        {
            get { return _scanSize; }
            set { _scanSize = value; }
        }

        private int _scanCount = 0;

        public int ScanCount
        {
            get { return _scanCount; }
            set { _scanCount = value; }
        }
 
        #endregion ScanTarget Scanning Size 

        /// <summary>
        /// Sets the group's value without touching children, for when the value is derived from
        /// them.
        /// </summary>
        public void SetSelected(bool? value)
        {
            if (value != _isSelected)
            {
                _isSelected = value;                
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Null is ignored, since a partial state has no single value to push to the children.
        /// </summary>
        public void UpdateChildrenSelectedStatus(bool? value)
        {
            if (value.HasValue)
            {                
                foreach (ScanTarget target in this)
                {
                    target.SetSelected(value);
                }
            }
        }

        /// <summary>
        /// Recomputes the group from a child's new value: the group takes that value if every child
        /// holds it, otherwise null. Example: children true, true with true give true; children
        /// true, false with false give null at the first child. An empty group is left unchanged.
        /// </summary>
        public void UpdateSelectedStatus(bool? selected)
        {
            foreach (ScanTarget target in this)
            {
                if (target.IsSelected != selected)
                {
                    this.SetSelected(null);
                    break;
                }
                else
                {
                    this.SetSelected(selected);
                }
            }
        }

        #region Icon
        public System.Windows.Media.ImageSource Icon
        {
            get { return null; }
        }
        #endregion

        #region Add/Remove Item

        /// <summary>
        /// Parent is set before the item joins the list, so its later changes reach this group. A
        /// group that was true becomes null whatever the new child's value; false and null stay as
        /// they are.
        /// </summary>
        public new void Add(ScanTarget item)
        {
            int previousCount = Count;
            item.Parent = this;
            base.Add(item);
            if (previousCount == 0)
            {
                OnPropertyChanged("IsEnabled");
            }

            if (_isSelected == true)
            {
                this.SetSelected(null);
            }
        }

        /// <summary>
        /// Recomputes the state from the children that remain. Empty gives false; otherwise
        /// selectedCount counts children whose value is false: all of them give false, some give
        /// null, none give true. Children holding null count as selected here. Example: remaining
        /// true, false gives null; false, false gives false.
        /// </summary>
        public new void Remove(ScanTarget item)
        {
            base.Remove(item);
            if (Count == 0)
            {
                OnPropertyChanged("IsEnabled");
                this.SetSelected(false);
            }
            else
            {
                bool? selected = true;
                int selectedCount = 0;
                foreach (ScanTarget target in this)
                {
                    if (target.IsSelected == false)
                    {
                        selected = null;
                        ++selectedCount;
                    }
                }
                if (selectedCount == Count)
                {
                    selected = false;
                }

                this.SetSelected(selected);
            }
        }

        #endregion
    }

    /// <summary>
    /// Flat observable list for binding, in which each group is followed by its children in the
    /// order disks, common folders, custom folders. It keeps the three groups to route adds,
    /// removes and status writes, and passes table through to each DSSDBHelper call.
    /// </summary>
    class ScanTargetTable
        : System.Collections.ObjectModel.ObservableCollection<IScanTarget>
    {
        /// <summary>
        /// Read once per instance from resources; UpdateDiskInfo fills it with label, used size and
        /// total size, in that order.
        /// </summary>
        private string DiskInfoFormatString = SOLLATRA.Properties.Resources.IDS_DISK_INFO_FORMAT;

        ScanTargetGroup _diskGroup = null;
        ScanTargetGroup _commonFolderGroup = null;
        ScanTargetGroup _customFolderGroup = null;
        /// <summary>
        /// this field keeps whether this target viewmode changed or not.
        /// </summary>
        bool _isChanged = false;

        public ScanTargetTable(int table)
            : base()
        {
            this.Init(table);
        }

        /// <summary>
        /// Empties the old groups and the list before rebuilding, so calling it again with another
        /// table replaces the content. The three Init calls run in this order because each one
        /// appends its group and its children to the list.
        /// </summary>
        public void Init(int table)
        {
            if (_diskGroup != null)
            {
                _diskGroup.Clear();
            }

            if (_commonFolderGroup != null)
            {
                _commonFolderGroup.Clear();
            }

            if (_customFolderGroup != null)
            {
                _customFolderGroup.Clear();
            }

            this.Clear();
            this.InitDefaultDiskList(table);
            this.InitCommonFolders(table);
            this.InitCustomFolders(table);
        }

        /// <summary>
        /// Builds the disk group by merging the disk targets stored in the database with the drives
        /// present now.
        /// </summary>
        private void InitDefaultDiskList(int table)
        {
            _diskGroup = new ScanTargetGroup(SOLLATRA.Properties.Resources.IDS_SCANTARGET_SELECTDISK);
            bool? diskGroupSelected = true;
            // Get Default Scan Targets from Database.
            List<ScanTarget> disks = new List<ScanTarget>();
            Utilities.DSSDBHelper.Helper.GetSelectedTarget(table, (int)ScanTargetType.FixedDisk, disks);
            Dictionary<string, ScanTarget> disksDictionary = new Dictionary<string, ScanTarget>();
            foreach (ScanTarget disk in disks)
            {
                // Keyed by Name; Dictionary.Add throws ArgumentException if two stored disks share
                // a name.
                disksDictionary.Add(disk.Name, disk);
            }

            HashSet<string> curDisks = new HashSet<string>();
            // Add current connected Disks.
            foreach (System.IO.DriveInfo driveInfo in System.IO.DriveInfo.GetDrives())
            {
                // Only fixed and removable drives that are ready are listed; a stored disk that is
                // not ready now is not shown.
                if (driveInfo.DriveType == System.IO.DriveType.Fixed || driveInfo.DriveType == System.IO.DriveType.Removable)
                {
                    if (driveInfo.IsReady)
                    {
                        curDisks.Add(driveInfo.Name);
                        if (!disksDictionary.ContainsKey(driveInfo.Name))
                        {
                            bool select = false;
                            // SYSTEMDRIVE expands to a form such as "C:", and the added backslash
                            // matches DriveInfo.Name's "C:\" form. The comparison ignores case
                            // through ToUpper, so only the system drive is preselected when a
                            // drive is seen for the first time.
                            string systemDiskName = Environment.ExpandEnvironmentVariables("%SYSTEMDRIVE%") + @"\";
                            if (driveInfo.Name.ToUpper().Equals(systemDiskName.ToUpper()))
                            {
                                select = true;
                            }
                            // Removable drives are also created with the FixedDisk type.
                            ScanTarget diskTarget = new ScanTarget(driveInfo.Name, driveInfo.Name, ScanTargetType.FixedDisk, select);
                            this.UpdateDiskInfo(diskTarget, driveInfo);
                            _diskGroup.Add(diskTarget);
                            if (!select)
                            {
                                diskGroupSelected = false;
                            }
                            // A newly seen drive is saved at once, so the next Init finds it among
                            // the stored disks.
                            this.AddToDatabase(table, diskTarget);
                        }
                    }
                }
            }

            // Add History Disks.
            foreach (KeyValuePair<string, ScanTarget> historyDisk in disksDictionary)
            {
                // A stored disk is shown only if it is connected and ready now; disconnected ones
                // are left out of the group but are not removed from the database.
                if (curDisks.Contains(historyDisk.Key))
                {
                    // A fresh DriveInfo for the stored name refreshes the label and the sizes in
                    // the description.
                    System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(historyDisk.Key);
                    this.UpdateDiskInfo(historyDisk.Value, driveInfo);
                    _diskGroup.Add(historyDisk.Value);
                    if (historyDisk.Value.IsSelected == false && historyDisk.Value.IsGroup == false)
                    {
                        diskGroupSelected = false;
                    }
                }
            }

            // The group comes before its children in the flat list; the children follow the
            // group's order, new drives first and then stored ones.
            this.Add(_diskGroup);
            foreach (var target in _diskGroup)
            {
                this.Add(target);
            }

            // Works out the group's tri-state. It starts true, and any unselected disk sets it
            // false. If it is false, any selected disk in the group makes it null. Example: stored
            // disks true and false give null; false and false give false.
            if (diskGroupSelected == false)
            {
                foreach (ScanTarget target in _diskGroup)
                {
                    if (target.IsGroup == false)
                    {
                        if (target.IsSelected == true)
                        {
                            diskGroupSelected = null;
                        }
                    }
                }
            }
            // A true or false value is pushed onto the children, and it agrees with them; null
            // leaves them as they are. With no disks at all the group stays true.
            _diskGroup.IsSelected = diskGroupSelected;
        }

        /// <summary>
        /// Builds the description shown for a disk. Example: 500 GB total with 200 GB free gives a
        /// used size of 300 GB.
        /// </summary>
        private void UpdateDiskInfo(ScanTarget diskTarget, System.IO.DriveInfo driveInfo)
        {
            string label = driveInfo.VolumeLabel;
            // An empty volume label falls back to a resource text chosen by drive type.
            if (string.IsNullOrEmpty(label))
            {
                if (driveInfo.DriveType == System.IO.DriveType.Fixed)
                {
                    label = SOLLATRA.Properties.Resources.IDS_SCANTARGET_DISKLABEL;
                }
                else
                {
                    label = SOLLATRA.Properties.Resources.IDS_SCANTARGET_REMOVABLEDISKLABLE;
                }
            }

            string totalSize = Diagnose.DiagnoseUtility.GetSizeDescription(driveInfo.TotalSize, 2);
            string usedSize = Diagnose.DiagnoseUtility.GetSizeDescription(driveInfo.TotalSize - driveInfo.TotalFreeSpace, 2);
            diskTarget.Description = string.Format(DiskInfoFormatString, label, usedSize, totalSize);
        }

        /// <summary>
        /// Common folders are the stored ones whose directory still exists, plus any view-model
        /// folder not yet stored, which is added unselected and saved.
        /// </summary>
        private void InitCommonFolders(int table)
        {
            _commonFolderGroup = new ScanTargetGroup(SOLLATRA.Properties.Resources.IDS_SCANTARGET_COMMONFOLDER);
            bool? commonGroupSelected = true;
            List<ScanTarget> folders = new List<ScanTarget>();
            Utilities.DSSDBHelper.Helper.GetSelectedTarget(table, (int)ScanTargetType.CommonFolder, folders);
            Dictionary<string, ScanTarget> foldersDictionary = new Dictionary<string, ScanTarget>();
            foreach (ScanTarget folder in folders)
            {
                // The key is FullPath and includes folders that no longer exist, so a missing
                // stored folder is not re-added from the view-model list. Add throws on a
                // duplicate path.
                foldersDictionary.Add(folder.FullPath, folder);

                if (System.IO.Directory.Exists(folder.FullPath))
                {
                    _commonFolderGroup.Add(folder);
                    if (folder.IsSelected == false && folder.IsGroup == false)
                    {
                        commonGroupSelected = false;
                    }
                }
            }

            // Add common folders not yet stored in the database.
            foreach (string curFolder in SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.CommonFolders)
            {
                if (!foldersDictionary.ContainsKey(curFolder))
                {
                    // The display name is the last path segment from Path.GetFileName, which is
                    // empty for a path ending in a separator.
                    ScanTarget folderTarget = new ScanTarget(System.IO.Path.GetFileName(curFolder),
                                                                curFolder, ScanTargetType.CommonFolder, false);
                    _commonFolderGroup.Add(folderTarget);
                    // A newly added folder is unselected, so the group cannot be true.
                    commonGroupSelected = false;
                    this.AddToDatabase(table, folderTarget);
                }
            }

            this.Add(_commonFolderGroup);
            foreach (var target in _commonFolderGroup)
            {
                this.Add(target);
            }

            if (commonGroupSelected == false)
            {
                foreach (ScanTarget target in _commonFolderGroup)
                {
                    if (target.IsGroup == false)
                    {
                        if (target.IsSelected == true)
                        {
                            commonGroupSelected = null;
                        }
                    }
                }
            }
            _commonFolderGroup.IsSelected = commonGroupSelected;
        }

        /// <summary>
        /// Custom folders come only from the database; with none stored the group is false. If
        /// every stored folder is gone, the group ends up empty and stays true.
        /// </summary>
        private void InitCustomFolders(int table)
        {
            _customFolderGroup = new ScanTargetGroup(SOLLATRA.Properties.Resources.IDS_SCANTARGET_CUSTOMFOLDER);
            bool? customGroupSelected = true;
            List<ScanTarget> folders = new List<ScanTarget>();
            Utilities.DSSDBHelper.Helper.GetSelectedTarget(table, (int)ScanTargetType.Customized, folders);
            if (folders.Count == 0)
            {
                customGroupSelected = false;
            }
            else
            {
                foreach (ScanTarget folder in folders)
                {
                    if (System.IO.Directory.Exists(folder.FullPath))
                    {
                        _customFolderGroup.Add(folder);
                        if (folder.IsSelected == false && folder.IsGroup == false)
                        {
                            customGroupSelected = false;
                        }
                    }
                }
            }

            this.Add(_customFolderGroup);
            foreach (var target in _customFolderGroup)
            {
                this.Add(target);
            }

            if (customGroupSelected == false)
            {
                foreach (ScanTarget target in _customFolderGroup)
                {
                    if (target.IsGroup == false)
                    {
                        if (target.IsSelected == true)
                        {
                            customGroupSelected = null;
                        }
                    }
                }
            }
            _customFolderGroup.IsSelected = customGroupSelected;
        }

        /// <summary>
        /// Only Customized targets are accepted. Such a target is added to the custom group,
        /// appended to the end of the flat list (the custom section, since it is last) and saved.
        /// Targets of other types are ignored and nothing changes.
        /// </summary>
        public new void Add(int table, IScanTarget target)
        {
            switch (target.TargetType)
            {
                case (int)ScanTargetType.FixedDisk:
                    break;

                case (int)ScanTargetType.CommonFolder:
                    break;

                case (int)ScanTargetType.Customized:
                    _customFolderGroup.Add(target as ScanTarget);
                    base.Add(target);
                    this.AddCommitToDatabase(table, target as ScanTarget);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Removes a target from the custom group only if it is Customized, then from the flat
        /// list, then from the database whatever its type; the group's Remove recomputes its
        /// selection.
        /// </summary>
        public new void Remove(int table, IScanTarget target)
        {
            if ((int)ScanTargetType.Customized == target.TargetType)
            {
                _customFolderGroup.Remove(target as ScanTarget);
            }
            base.Remove(target);
            this.RemoveCommitToDatabase(table, target as ScanTarget);
        }

        /// <summary>
        /// Deferred LINQ query that runs when enumerated, so it reflects the selections at that
        /// moment rather than at the call; groups are excluded.
        /// </summary>
        public IEnumerable<IScanTarget> GetSelectedScanTarget()
        {
            var selectedTargets = from target in this
                                  where target.IsSelected == true && target.IsGroup == false
                                  select target;
            return selectedTargets;
        }

        #region Operation
        /// <summary>
        /// Saves the target and marks _isChanged; AddToDatabase does the same and is the one the
        /// Init methods use.
        /// </summary>
        public void AddCommitToDatabase(int table, ScanTarget target)
        {
            Utilities.DSSDBHelper.Helper.AddTarget(table, target);
            _isChanged = true;
        }

        public void AddToDatabase(int table, ScanTarget target)
        {
            Utilities.DSSDBHelper.Helper.AddTarget(table, target);
            _isChanged = true;
        }

        public void RemoveCommitToDatabase(int table, ScanTarget target)
        {
            Utilities.DSSDBHelper.Helper.RemoveTarget(table, target);
            _isChanged = true;
        }

        /// <summary>
        /// Writes each child's selection to the table, keyed by FullPath. Every child in the three
        /// groups must hold a non-null IsSelected, because .Value throws InvalidOperationException
        /// on null.
        /// </summary>
        public void UpdateTargetStatusToDataBase(int table)
        {
            foreach (ScanTarget target in _diskGroup)
            {
                Utilities.DSSDBHelper.Helper.SetScanTargetStatus(table, target.FullPath, target.IsSelected.Value);
                _isChanged = true;
            }

            foreach (ScanTarget target in _commonFolderGroup)
            {
                Utilities.DSSDBHelper.Helper.SetScanTargetStatus(table, target.FullPath, target.IsSelected.Value);
                _isChanged = true;
            }

            foreach (ScanTarget target in _customFolderGroup)
            {
                Utilities.DSSDBHelper.Helper.SetScanTargetStatus(table, target.FullPath, target.IsSelected.Value);
                _isChanged = true;
            }
        }
        #endregion
    }

    #endregion ScanTarget 2.0
}
