/*
 * Keeps a flat, observable list of rows for a duplicate-file view: each DupGroupObject header row
 * is followed by its FileObject rows while the group is expanded, and files of a collapsed group
 * have no row but stay in their group. Groups are also chained in the order they were first added,
 * through _firstGroup, _lastGroup and NextGroup, which FindGroup walks to compute a header's row
 * without scanning. File-system handlers find rows by case-insensitive full-path comparison or by
 * group hash, then move, insert or drop rows and keep each file's Parent group in step. Public
 * handlers hold an upgradeable read lock, while the Insert, Remove and MoveItem helpers take the
 * write lock for the change alone and raise notifications after releasing it.
 */
using System;
using System.ComponentModel;
using System.Numerics;
using System.IO;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Threading;

using SOLLATRA.Utilities.ImageUtility;
using SOLLATRA.EventArgsEx;

namespace SOLLATRA.Data
{
    class DupObjectCollection : Collection<IFileObject>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region 成员变量及构造函数
        /// <summary>
        /// Head and tail of the group chain: Add(SmallGroupObject) appends at the tail and
        /// FindGroup walks from the head. Clear resets both.
        /// </summary>
        private DupGroupObject? _firstGroup;
        private DupGroupObject? _lastGroup;
        /// <summary>
        /// Guards the row list. Handlers that search and then change rows hold an upgradeable read
        /// lock. Only the mutation helpers take the write lock. In-place path updates and
        /// notifications use a plain read lock.
        /// </summary>
        private ReaderWriterLockSlim _rwLock = new ReaderWriterLockSlim();

        public DupObjectCollection(): base()
        {
            _isSelected = false;
        }
        #endregion

        #region 事件

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion //INotifyPropertyChanged
        #region INotifyCollectionChanged
        public event NotifyCollectionChangedEventHandler? CollectionChanged;
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object? item, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object? item, int index, int oldIndex)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
        }
        /// <summary>
        /// The arguments are passed to the Replace constructor as new item first, then old item,
        /// which matches its parameter order.
        /// </summary>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object? oldItem, object? newItem, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
        }
        private void OnCollectionReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        #endregion //INotifyCollectionChanged
        /// <summary>
        /// Raises Count, Item[] and a Reset, which makes a bound view reread every row. This is
        /// what shows changes made with notify false, such as those from Add(SmallGroupObject) and
        /// Clear. Holding the read lock keeps the helpers from changing rows while the handlers
        /// run.
        /// </summary>
        public void NotifyChanges()
        {
            _rwLock.EnterReadLock();
            try
            {
                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionReset();
            }
            finally { _rwLock.ExitReadLock(); }
        }
        /// <summary>
        /// Removes the row whose path matches the deleted file, ignoring case. The scan keeps the
        /// last matching row, and nothing changes if no row matches. A file in a collapsed group
        /// has no row, so it is not found here.
        /// </summary>
        public void OnDeleteFileObject(FileSystemEventArgs eventArgs)
        {
            _rwLock.EnterUpgradeableReadLock();
            try
            {
                int index = -1;
                for(int i = 0; i < Count; i++)
                {
                    if(!this[i].IsGroupHeader)
                    {
                        if (string.Compare(this[i].FullPath, eventArgs.FullPath, true) == 0)
                            index = i;
                    }
                }
                if(index >= 0)
                {
                    FileObject? fileObj = this[index] as FileObject;
                    // The file is detached from its group as well as removed from the rows.
                    // Otherwise the group's Count would still include it and FindGroup's row
                    // arithmetic would drift.
                    fileObj!.Parent!.Remove(fileObj);
                    Remove(index, true);
                }
            }
            finally { _rwLock.ExitUpgradeableReadLock(); }
        }
        /// <summary>
        /// A rename only changes a FileObject's Name and Folder, not the row order, so a read lock
        /// is enough. Every row whose path matches the old path, ignoring case, takes the new path.
        /// </summary>
        public void OnRenameFileObject(RenamedEventArgs eventArgs)
        {
            _rwLock.EnterReadLock();
            try
            {
                foreach(IFileObject item in this)
                {
                    if(!item.IsGroupHeader)
                    {
                        if (string.Compare(item.FullPath, eventArgs.OldFullPath, true) == 0)
                            ((FileObject)item).UpdateFullPath(eventArgs.FullPath);
                    }
                }
            }
            finally { _rwLock.ExitReadLock(); }
        }
        /// <summary>
        /// Same as a rename: the moved file keeps its row and its group, and only its path changes.
        /// </summary>
        public void OnMoveFileObject(FileMoveEventArgs eventArgs)
        {
            _rwLock.EnterReadLock();
            try
            {
                foreach(IFileObject item in this)
                {
                    if(!item.IsGroupHeader)
                    {
                        if (string.Compare(item.FullPath, eventArgs.OldFullPath, true) == 0)
                            ((FileObject)item).UpdateFullPath(eventArgs.FullPath);
                    }
                }
            }
            finally { _rwLock.ExitReadLock(); }
        }
        /// <summary>
        /// oldPos is the row of the moved file, and dupPos is the row of a listed file at the
        /// destination that the move overwrote. The scan stops once both are found.
        /// </summary>
        public void OnMoveReplaceFileObject(FileMoveReplaceEventArgs eventArgs)
        {
            _rwLock.EnterUpgradeableReadLock();
            try
            {
                int oldPos = -1;
                int dupPos = -1;
                for(int i = 0; i < Count; i++)
                {
                    if(!this[i].IsGroupHeader)
                    {
                        if (string.Compare(this[i].FullPath, eventArgs.OldFullPath, true) == 0)
                            oldPos = i;
                        if(string.Compare(this[i].FullPath, eventArgs.FullPath, true) == 0)
                            dupPos = i;
                    }
                    if (dupPos >= 0 && oldPos >= 0)
                        break;
                }

                // Both are listed: the destination row stays and stands for the moved content, so
                // the source row and its group membership are dropped.
                if(dupPos >= 0 && oldPos >= 0)
                {
                    FileObject oldObj = (FileObject)this[oldPos];
                    oldObj.Parent!.Remove(oldObj);
                    Remove(oldPos, true);
                }
                else if(oldPos >= 0)
                {
                    // Only the source is listed: it keeps its row and takes the destination path.
                    FileObject fileObj = (FileObject)this[oldPos];
                    fileObj.UpdateFullPath(eventArgs.FullPath);
                }
                else if(dupPos >= 0)
                {
                    // Only the destination is listed: its content was replaced by an unlisted
                    // file, so its row and its group membership are removed.
                    FileObject dupObj = (FileObject)this[dupPos];
                    dupObj.Parent!.Remove(dupObj);
                    Remove(dupPos, true);
                }
            }
            finally { _rwLock.ExitUpgradeableReadLock(); }
        }
        /// <summary>
        /// Handles a copy that overwrote a file. dupIndex is the row at the destination path, and
        /// groupIndex is the header whose Hash equals the hash of the new content. Three cases
        /// follow, depending on which of the two were found.
        /// </summary>
        public void OnCopyReplaceFileObject(FileCopyReplaceEventArgs eventArgs)
        {
            _rwLock.EnterUpgradeableReadLock();
            try
            {
                int groupIndex = -1;
                int dupIndex = -1;
                int i;
                for (i = 0; i < Count; i++)
                {
                    if (!this[i].IsGroupHeader)
                    {
                        if (string.Compare(this[i].FullPath, eventArgs.FullPath, true) == 0)
                            dupIndex = i;
                    }
                    else if (this[i].Hash == eventArgs.Hash)
                        groupIndex = i;
                    if (dupIndex >= 0 && groupIndex >= 0)
                        break;
                }
                FileObject? fileObj = null;
                DupGroupObject? groupObj = null;
                if (dupIndex >= 0 && groupIndex >= 0)
                {
                    fileObj = this[dupIndex] as FileObject;
                    groupObj = this[groupIndex] as DupGroupObject;
                    // If the overwritten file already belongs to the matching group, nothing
                    // changes. Otherwise it moves into that group and its row is placed directly
                    // after the header.
                    if (fileObj!.Parent != groupObj)
                    {
                        fileObj.Parent!.Remove(fileObj);
                        groupObj!.Add(fileObj);
                        MoveItem(dupIndex, groupIndex + 1, true);
                    }
                    return;
                }
                if (groupIndex >= 0)
                {
                    try
                    {
                        // Only the group is listed: a new FileObject is built from the file on
                        // disk and joined to the group, and it gets a row only if the group is
                        // expanded. An exception such as FileInfo.Length failing on a missing file
                        // is caught, and the handler returns.
                        groupObj = this[groupIndex] as DupGroupObject;
                        FileInfo file = new FileInfo(eventArgs.FullPath);
                        fileObj = new FileObject(file.Name, file.DirectoryName!, file.Length, file.LastWriteTime);
                        groupObj!.Add(fileObj);
                        if (groupObj.IsExpanded)
                            Insert(groupIndex + 1, fileObj, true);
                    }
                    catch (Exception) { }
                    return;
                }
                if (dupIndex >= 0)
                {
                    // Only the row is listed: its new content matches no listed group, so the file
                    // leaves its old group and the list.
                    fileObj = this[dupIndex] as FileObject;
                    fileObj!.Parent!.Remove(fileObj);
                    Remove(dupIndex, true);
                }
            }
            finally
            {
                _rwLock.ExitUpgradeableReadLock();
            }
        }
        /// <summary>
        /// Adds the copy to the first header whose Hash equals the event's hash. If no header
        /// matches, the copy is not listed. The new row goes directly after the header, so the
        /// newest copy appears first.
        /// </summary>
        public void OnCopyFileObject(FileCopyEventArgs eventArgs)
        {
            _rwLock.EnterUpgradeableReadLock();
            try
            {
                int groupIndex = -1;
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].IsGroupHeader && this[i].Hash == eventArgs.Hash)
                    {
                        groupIndex = i;
                        break;
                    }
                }
                if (groupIndex >= 0)
                {
                    try
                    {
                        // An exception while reading the new file is caught, and the copy is then
                        // not added.
                        DupGroupObject group = (DupGroupObject)this[groupIndex];
                        FileInfo file = new FileInfo(eventArgs.FullPath);
                        FileObject newDupFile = new FileObject(file.Name, file.DirectoryName!, file.Length, file.LastWriteTime);
                        group.Add(newDupFile);
                        if (group.IsExpanded)
                            Insert(groupIndex + 1, newDupFile, true);
                    }
                    catch (Exception) { }
                }
            }
            finally
            {
                _rwLock.ExitUpgradeableReadLock();
            }
        }
        /// <summary>
        /// Handles a changed file with the same three cases as OnCopyReplaceFileObject. A listed
        /// file is regrouped under the header for its new hash, an unlisted file is added to that
        /// group, and a listed file whose new hash has no group is dropped.
        /// </summary>
        public void OnChangedFileObject(FileChangedEventArgs eventArgs)
        {
            _rwLock.EnterUpgradeableReadLock();
            try
            {
                int groupIndex = -1;
                int dupIndex = -1;
                for (int i = 0; i < Count; i++)
                {
                    if (!this[i].IsGroupHeader)
                    {
                        if (string.Compare(this[i].FullPath, eventArgs.FullPath, true) == 0)
                            dupIndex = i;
                    }
                    else if (this[i].Hash == eventArgs.Hash)
                        groupIndex = i;
                    if (dupIndex >= 0 && groupIndex >= 0)
                        break;
                }
                FileObject? fileObj = null;
                DupGroupObject? groupObj = null;
                if (dupIndex >= 0 && groupIndex >= 0)
                {
                    fileObj = this[dupIndex] as FileObject;
                    groupObj = this[groupIndex] as DupGroupObject;
                    if (fileObj!.Parent != groupObj)
                    {
                        fileObj.Parent!.Remove(fileObj);
                        groupObj!.Add(fileObj);
                        MoveItem(dupIndex, groupIndex + 1, true);
                    }
                    return;
                }
                if (groupIndex >= 0)
                {
                    try
                    {
                        groupObj = this[groupIndex] as DupGroupObject;
                        FileInfo file = new FileInfo(eventArgs.FullPath);
                        fileObj = new FileObject(file.Name, file.DirectoryName!, file.Length, file.LastWriteTime);
                        groupObj!.Add(fileObj);
                        if (groupObj.IsExpanded)
                            Insert(groupIndex + 1, fileObj, true);
                    }
                    catch (Exception) { }
                    return;
                }
                if (dupIndex >= 0)
                {
                    fileObj = this[dupIndex] as FileObject;
                    fileObj!.Parent!.Remove(fileObj);
                    Remove(dupIndex, true);
                }
            }
            finally
            {
                _rwLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Removes and then inserts, so newIndex is a position in the list after the removal.
        /// Example: rows G0, a, G1, b with oldIndex 3 and newIndex 1 give G0, b, a, G1.
        /// Notifications are raised after the write lock is released.
        /// </summary>
        protected virtual void MoveItem(int oldIndex, int newIndex, bool notify)
        {
            IFileObject item = this[oldIndex];
            _rwLock.EnterWriteLock();
            try
            {
                base.RemoveItem(oldIndex);
                base.InsertItem(newIndex, item);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
            if (notify)
            {
                OnPropertyChanged("Item[]");
                OnCollectionChanged(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex);
            }
        }
        /// <summary>
        /// Raises the Add notifications only when notify is true. DupFileFound is raised for every
        /// inserted FileObject, including batch inserts and rows re-inserted by ExpandGroup.
        /// </summary>
        protected void Insert(int index, IFileObject item, bool notify)
        {
            _rwLock.EnterWriteLock();
            try
            {
                base.InsertItem(index, item);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
            if (notify)
            {
                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
            }
            if (item is FileObject)
                OnDupFileFound(item.FullPath, item.Size);
        }

        /// <summary>
        /// Finds the row with IndexOf. An item that has no row, such as a file of a collapsed
        /// group, is ignored.
        /// </summary>
        protected void Remove(IFileObject item, bool notify)
        {
            int index = this.IndexOf(item);
            if (index >= 0)
            {
                _rwLock.EnterWriteLock();
                try
                {
                    base.RemoveItem(index);
                }
                finally
                {
                    _rwLock.ExitWriteLock();
                }
                if (notify)
                {
                    OnPropertyChanged("Count");
                    OnPropertyChanged("Item[]");
                    OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
                }
            }
        }

        protected void Remove(int index, bool notify)
        {
            // The item is read before removal so the Remove notification can carry it. index must
            // be a valid row.
            IFileObject item = this[index];
            _rwLock.EnterWriteLock();
            try
            {
                base.RemoveItem(index);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
            if (notify)
            {
                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
            }
        }
        /// <summary>
        /// Clears the rows and the group chain without the lock or any notification. NotifyChanges
        /// sends the Reset a view needs.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            _firstGroup = null;
            _lastGroup = null;
        }

        /// <summary>
        /// Appends without the lock or change notifications. Only DupFileFound is raised, and only
        /// for file rows.
        /// </summary>
        public new void Add(IFileObject fileObj)
        {
            base.Add(fileObj);
            if (fileObj is FileObject)
                OnDupFileFound(fileObj.FullPath, fileObj.Size);
        }

        /// <summary>
        /// Drains sfGroup with TryPop into a new DupGroupObject before locking, which leaves
        /// sfGroup empty. A null sfGroup is ignored. Rows are inserted with notify false, so a view
        /// sees them only after NotifyChanges.
        /// </summary>
        public void Add(SmallGroupObject sfGroup)
        {
            if (sfGroup == null)
                return;
            DupGroupObject group = new DupGroupObject(sfGroup.Hash, this);
            while (sfGroup.TryPop(out SmallFileObject? item))
            {
                FileObject fileObj = new FileObject(item);
                group.Add(fileObj);
            }

            _rwLock.EnterUpgradeableReadLock();
            try
            {
                // A group with this hash already exists: the files join that group, and the
                // temporary group is neither chained nor listed.
                if (FindGroup(sfGroup.Hash, out int index, out DupGroupObject? existGroup))
                {
                    foreach (FileObject item in group)
                        existGroup?.Add(item);
                    // Each file is inserted at index + 1, directly after the header, so the batch
                    // appears in the reverse of its order in the group.
                    if (existGroup!.IsExpanded)
                    {
                        foreach (FileObject item in group)
                            this.Insert(index + 1, item, false);
                    }
                }
                else
                {
                    // The hash is new: the header is appended, followed by its files if it is
                    // expanded, and the group becomes the tail of the chain.
                    this.Insert(Count, group, false);
                    if (group.IsExpanded)
                    {
                        foreach (FileObject item in group)
                            this.Insert(Count, item, false);
                    }
                    if (_firstGroup == null)
                        _firstGroup = group;
                    if (_lastGroup != null)
                        _lastGroup.NextGroup = group;
                    _lastGroup = group;
                }
            }
            finally
            {
                _rwLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Finds the header's row by counting one header row for each group passed, plus Count file
        /// rows if that group is expanded. Example: expanded groups of 2 and 3 files before the
        /// match give index 0 + 3 + 4 = 7.
        /// </summary>
        private bool FindGroup(BigInteger key, out int index, out DupGroupObject? group)
        {
            index = 0;
            group = _firstGroup;
            while (group != null)
            {
                if (group.Hash == key)
                    break;
                index += (group.IsExpanded ? group.Count : 0) + 1;
                group = group.NextGroup;
            }
            // When no hash matches, group is null and index holds the total row count of all
            // chained groups.
            if (group != null)
                return true;
            return false;
        }

        /// <summary>
        /// Expanding inserts the group's files one by one after the header, in group order; a group
        /// that has no row is left alone. Collapsing removes each file's row and skips files that
        /// have none. Each step raises its own notification.
        /// </summary>
        public void ExpandGroup(DupGroupObject groupObj, bool isExpand)
        {
            if (isExpand)
            {
                int groupPos = this.IndexOf(groupObj);
                if (groupPos >= 0)
                {
                    foreach (FileObject item in groupObj)
                    {
                        groupPos++;
                        this.Insert(groupPos, item, true);
                    }
                }
            }
            else
            {
                foreach (FileObject item in groupObj)
                {
                    this.Remove(item, true);
                }
            }
        }
        #endregion

        #region 复选框状态
        private bool? _isSelected;
        /// <summary>
        /// Setting the value pushes it to every row through that row's SetSelected. The setter
        /// raises no PropertyChanged for this collection.
        /// </summary>
        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    UpdateChildrenSelectedStatus(_isSelected);
                }
            }
        }
        /// <summary>
        /// Changes the state and raises PropertyChanged without touching the rows.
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
        /// Walks the rows in order. The first row whose IsSelected differs from selected sets the
        /// state to null (mixed) and stops; until then, each matching row sets it to selected.
        /// Example: rows true, true, false with selected true end as null. With no rows nothing
        /// changes.
        /// </summary>
        public void UpdateSelectedStatus(bool? selected)
        {
            foreach(IFileObject item in this)
            {
                if(item.IsSelected != selected)
                {
                    SetSelected(null);
                    return;
                }
                else
                {
                    SetSelected(selected);
                }
            }
        }
        public void UpdateChildrenSelectedStatus(bool? value)
        {
            foreach(IFileObject item in this)
            {
                item.SetSelected(value);
            }
        }
        #endregion //复选框状态

        #region 重复文件计算

        /// <summary>
        /// Raised with a file's full path and size for each file row added through Add or Insert.
        /// </summary>
        public delegate void DupFileFoundHandler(string path, long size);
        public event DupFileFoundHandler? DupFileFound;
        protected void OnDupFileFound(string path, long size)
        {
            DupFileFound?.Invoke(path, size);
        }
        #endregion
    }
}
