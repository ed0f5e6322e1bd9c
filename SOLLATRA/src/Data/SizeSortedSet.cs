/*
 * Keeps the largest files offered so far, up to a capacity, in a SortedSet ordered by size and
 * then by full path. AddFileObject holds an upgradeable read lock while its inner Add and Remove
 * take the write lock, so adds run one at a time while CanAdd readers can still check the current
 * smallest size. Adding and removing raise no events by themselves; NotifyChanges must be called
 * to make listeners reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Threading;


namespace SOLLATRA.Data
{
    class SizeSortedSet : SortedSet<IFileObject>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region 	     
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if( PropertyChanged != null )
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 	     
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index, int oldIndex)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
        }
        /// <summary>
        /// The Replace constructor takes the new item before the old one, hence the swapped order
        /// in the call.
        /// </summary>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
        }
        private void OnCollectionReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }


        /// <summary>
        /// Orders by size, then by FullPath using culture-sensitive string comparison, so different
        /// files of equal size both fit. Two objects with the same size and path compare equal, and
        /// the set keeps only one of them.
        /// </summary>
        public class FileObjectSizeComparer : IComparer<IFileObject>
        {
            public int Compare(IFileObject fObj1, IFileObject fObj2)
            {
                int result = fObj1.Size.CompareTo(fObj2.Size);

                if(result != 0)
                {
                    return result;
                }
                else
                {
                    return fObj1.FullPath.CompareTo(fObj2.FullPath);
                }
            }
        }



        #region 	   

        public long sizeScaned;

        /// <summary>
        /// _amount is the capacity, and _minSize and _maxSize hold the smallest and largest kept
        /// sizes. _minSize stays -1 until the set first overflows, so every file passes while the
        /// set fills.
        /// </summary>
        private int _amount = 100;
        private long _minSize = -1;
        private long _maxSize = -1;
        private ReaderWriterLockSlim _rwLock = new ReaderWriterLockSlim();


        #endregion

        public SizeSortedSet(int amount = 100) : base(new FileObjectSizeComparer())
        {
            _amount = amount;
        }

        /// <summary>
        /// Raises Count, Item[] and a Reset under the read lock, so listeners reload the whole
        /// list.
        /// </summary>
        public void NotifyChanges()
        {
            try
            {
                _rwLock.EnterReadLock();

                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionReset();
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// True only for sizes strictly above the current smallest, so once the set is full a file
        /// equal to the smallest is refused.
        /// </summary>
        public bool CanAdd(long size)
        {
            try
            {
                _rwLock.EnterReadLock();

                if(size > _minSize)
                {
                    return true;
                }
            }
            finally
            {
                _rwLock.ExitReadLock();
            }

            return false;
        }

        /// <summary>
        /// Example with capacity 3: sizes 10, 5 and 7 all go in while _minSize is -1, and 10 also
        /// sets _maxSize. Adding 8 makes four entries, so the smallest, 5, is removed and _minSize
        /// becomes 7; a later 6 then fails every branch and is not added. A file at or below
        /// _minSize is still taken while the set is under capacity, and it becomes the new
        /// smallest.
        /// </summary>
        public bool AddFileObject(IFileObject item)
        {
            bool added = false;

            try
            {
                _rwLock.EnterUpgradeableReadLock();

                if(item.Size > _maxSize)
                {
                    added = this.Add(item);

                    _maxSize = this.Max.Size;
                }
                else if(item.Size > _minSize)
                {
                    added = this.Add(item);
                }
                else if(this.Count < _amount)
                {
                    added = this.Add(item);

                    _minSize = item.Size;
                }

                if (this.Count > _amount)
                {
                    this.Remove(this.Min);

                    _minSize = this.Min.Size;
                }
            }
            finally
            {
                _rwLock.ExitUpgradeableReadLock();
            }

            return added;
        }

        /// <summary>
        /// Hides the base method to wrap it in the write lock. AddFileObject calls it while holding
        /// the upgradeable read lock, which ReaderWriterLockSlim allows.
        /// </summary>
        protected bool Remove(IFileObject item)
        {
            try
            {
                _rwLock.EnterWriteLock();

                return base.Remove(item);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Like Remove, wraps the base call in the write lock and is entered from inside
        /// AddFileObject's upgradeable lock. Returns false when an equal object is already present.
        /// </summary>
        protected bool Add(IFileObject item)
        {
            try
            {
                _rwLock.EnterWriteLock();

                return base.Add(item);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Resets _minSize, so every size passes CanAdd again.
        /// </summary>
        public void Clear()
        {
            try
            {
                _rwLock.EnterWriteLock();
                _minSize = -1;

                base.Clear();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }
    }
}
