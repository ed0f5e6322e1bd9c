/*
 * Represents one file row in the duplicate view, holding name, folder, size and modification time.
 * It takes its hash and its expanded state from its Parent group and reports selection changes up
 * to that group. FullPath and Extension are derived from Name and Folder, which UpdateFullPath
 * replaces after a rename or a move.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Numerics;
using System.Windows.Media;

using SOLLATRA.Utilities.ImageUtility;

namespace SOLLATRA.Data
{
    class FileObject: IFileObject, INotifyPropertyChanged
    {
        #region 构造函数
        public FileObject(string name, string folder, long size, DateTime lastModifiedDate)
        {
            Name = name;
            Size = size;
            Folder = folder;
            LastModifiedDate = lastModifiedDate;
            _isSelected = false;
        }
        public FileObject(SmallFileObject sfObj)
        {
            Name = sfObj.Name;
            Size = sfObj.Size;
            Folder = sfObj.Folder;
            // Unlike the other constructor, this one reads the modification time from disk at the
            // combined folder and name.
            LastModifiedDate = new FileInfo(Path.Combine(sfObj.Folder, sfObj.Name)).LastWriteTime;
            _isSelected = false;
        }
        #endregion

        #region IFileObject

        /// <summary>
        /// A file has no hash of its own: it reports its group's Hash, or zero while it has no
        /// group.
        /// </summary>
        public BigInteger Hash
        {
            get
            {
                if (Parent != null)
                    return Parent.Hash;
                return BigInteger.Zero;
            }
        }

        private PropertyChangedEventHandler? _propertyChanged;
        /// <summary>
        /// Subscribes and unsubscribes without a lock. Each loop retries the combine or remove
        /// until no other thread has changed _propertyChanged between the read and the
        /// CompareExchange.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler? current = _propertyChanged;
                PropertyChangedEventHandler? sum;
                do
                {
                    sum = (PropertyChangedEventHandler?)Delegate.Combine(current, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, sum, current);
                } while (current != sum);
            }
            remove
            {
                PropertyChangedEventHandler? current = _propertyChanged;
                PropertyChangedEventHandler? sum;
                do
                {
                    sum = (PropertyChangedEventHandler?)Delegate.Remove(current, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, sum, current);
                } while (current != sum);
            }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            if(_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public DupGroupObject? Parent { get; set; }
        public string Name { get; private set; }
        public string Folder { get; private set; }
        public long Size { get; private set; }
        public DateTime LastModifiedDate { get; private set; }
        /// <summary>
        /// Splits the new path back into Name and Folder, and FullPath follows from them. Only Name
        /// and Folder are announced.
        /// </summary>
        public void UpdateFullPath(string fullPath)
        {
            Name = Path.GetFileName(fullPath);
            Folder = Path.GetDirectoryName(fullPath)!;
            OnPropertyChanged("Name");
            OnPropertyChanged("Folder");
        }
        public string FullPath
        {
            get { return Path.Combine(Folder, Name); }
        }
        public string Extension
        {
            get { return Path.GetExtension(Name); }
        }
        public ImageSource PreviewIcon
        {
            get { return SOLLATRA.Utilities.ImageUtility.Utility.GetPreviewIcon(); }
        }
        public ImageSource Thumbnail
        {
            get { return SOLLATRA.Utilities.ImageUtility.Utility.GetThumbnail(FullPath); }
        }
        public bool IsGroupHeader
        {
            get { return false; }
        }
        /// <summary>
        /// Follows the parent group, and a file without a group counts as expanded. The setter
        /// ignores any value assigned.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                if (Parent == null)
                    return true;
                return Parent.IsExpanded;
            }
            set { }
        }

        private bool? _isSelected;
        public bool? IsSelected
        {
            get { return _isSelected; }
            // Setting through the property reports the new state to the parent group but raises no
            // PropertyChanged. SetSelected does the reverse: it notifies without reporting upward,
            // so state pushed down by the collection or group is not sent back up.
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    if (Parent != null)
                        Parent.UpdateSelectedStatus(_isSelected);
                }
            }
        }
        public void SetSelected(bool? value)
        {
            if (value != _isSelected)
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion IFileObject
    }
}
