/*
 * Represents one group of duplicate files as a header row: it is a collection of FileObject items
 * that also answers the IFileObject members, taking name and size from the first file and leaving
 * folder, path and date blank. Selection flows both ways: setting IsSelected pushes the value down
 * to every file and up to the parent collection, while UpdateSelectedStatus recomputes the header
 * from its files, using null for a mixed state, and then informs the parent. Expanding or
 * collapsing calls back into the parent, and Add and Remove lock a private object around each list
 * change.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Numerics;
using System;
using System.Windows.Media.Imaging;

namespace SOLLATRA.Data
{
    class DupGroupObject : Collection<FileObject>, IFileObject, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public DupGroupObject NextGroup { get; set; }
        private DupObjectCollection _parent;
        private bool _isExpanded;
        private bool? _isSelected;
        /// <summary>
        /// Taken only by Add and Remove; reads such as Name, Size and enumeration do not lock it.
        /// </summary>
        private System.Object _syncObj = new System.Object();
        /// <summary>
        /// A group starts unselected and expanded; the hash is stored here and can't be changed
        /// from outside afterwards.
        /// </summary>
        public DupGroupObject(BigInteger hash, DupObjectCollection parent)
        {
            _parent = parent;

            _isSelected = false;
            _isExpanded = true;

            Hash = hash;
        }

        public BigInteger Hash
        {
            get;
            private set;
        }

        public string Name
        {
            get
            {
                if (Count > 0)
                {
                    return this[0].Name;
                }
                return String.Empty;
            }
        }

        public string Folder
        {
            get { return String.Empty; }
        }

        public string FullPath
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Returns the first non-empty extension among the files, or an empty string when none has
        /// one.
        /// </summary>
        public string Extension
        {
            get 
            {
                if (Count > 0)
                {
                    foreach (FileObject iter in this)
                    {
                        if (!String.IsNullOrEmpty(iter.Extension))
                        {
                            return iter.Extension;
                        }
                    }
                }
                return String.Empty; 
            }
        }
        
        public Int64 Size
        {
            get 
            {
                if (Count > 0)
                {
                    return this[0].Size;
                }
                return 0;
            }
        }

        public DateTime LastModifiedDate
        {
            get { return DateTime.MinValue; }
        }

        public bool IsGroupHeader
        {
            get { return true; }
        }

        public BitmapSource PreviewIcon
        {
            get { return null; }
        }

        /// <summary>
        /// Only a real change notifies and calls the parent's ExpandGroup, so setting the same
        /// value again does nothing.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                    _parent.ExpandGroup(this, _isExpanded);
                }
            }
        }

        /// <summary>
        /// On a change, stores the value, sets it on each file through SetSelected, then asks the
        /// parent to update; this setter raises no PropertyChanged of its own.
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
                    _parent.UpdateSelectedStatus(_isSelected);
                }
            }
        }

        /// <summary>
        /// Changes the state and notifies without touching files or parent, so updates coming from
        /// children or the parent can set the header without looping back.
        /// </summary>
        public void SetSelected(bool? value)
        {
            if (value != _isSelected)
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public void UpdateChildrenSelectedStatus(bool? value)
        {
            foreach (FileObject file in this)
            {
                file.SetSelected(value);
            }
        }

        /// <summary>
        /// Sets the header to null as soon as one file differs from selected, otherwise to
        /// selected; files true, true, false with selected true leave the header null. An empty
        /// group keeps its state, yet the parent is still told.
        /// </summary>
        public void UpdateSelectedStatus(bool? selected)
        {
            foreach (FileObject file in this)
            {
                if (file.IsSelected != selected)
                {
                    SetSelected(null);
                    break;
                }
                else
                {
                    SetSelected(selected);
                }
            }
            _parent.UpdateSelectedStatus(selected);
        }

        /// <summary>
        /// Sets the file's Parent before adding it, outside the lock.
        /// </summary>
        public new void Add(FileObject fObj)
        {
            fObj.Parent = this;

            lock (_syncObj)
            {
                base.Add(fObj);
            }
            return; 
        }

        public new void Remove(FileObject fObj)
        {
            lock (_syncObj)
            {
                base.Remove(fObj);
            }
        }
    }
}
