/*
 * Tracks the space freed in one history record, split into four running totals that the
 * AddSpaceSavedBy methods grow. Each add also sets SpaceSavedChanged to a code for its category: 1
 * for large, 2 for duplicate, 3 for junk and 4 for web files. Because that setter notifies
 * unconditionally, listeners hear every add, even repeated ones in the same category.
 */
using System.ComponentModel;

namespace SOLLATRA.Data
{
    public class DBHistoryItem : INotifyPropertyChanged
    {
        public System.DateTime historyTimestamp;
        public long LFSize;
        public long DFSize;
        public long JFSize;
        public long WFSize;
        private int _spaceSavedChanged;
        public int SpaceSavedChanged
        {
            get { return _spaceSavedChanged; }
            set
            {
                _spaceSavedChanged = value;
                OnPropertyChanged("SpaceSavedChanged");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public DBHistoryItem(System.DateTime historyTime, long lfSize, long dfSize, long jfSize, long wfSize)
        {
            historyTimestamp = new System.DateTime();
            historyTimestamp = historyTime;
            LFSize = lfSize;
            DFSize = dfSize;
            JFSize = jfSize;
            WFSize = wfSize;
        }

        public void AddSpaceSavedByLargeFiles(long size)
        {
            LFSize += size;
            SpaceSavedChanged = 1;
        }

        public void AddSpaceSavedByDuplicateFiles(long size)
        {
            DFSize += size;
            SpaceSavedChanged = 2;
        }

        public void AddSpaceSavedByJunkFiles(long size)
        {
            JFSize += size;
            SpaceSavedChanged = 3;
        }

        public void AddSpaceSavedByWebFiles(long size)
        {
            WFSize += size;
            SpaceSavedChanged = 4;
        }

        /// <summary>
        /// Returns false only when all four totals are zero; it checks each field rather than their
        /// sum.
        /// </summary>
        public bool IsSpaceSaved()
        {
            if (LFSize == 0 && DFSize == 0 && JFSize == 0 && WFSize == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the four totals as long; in C#'s default unchecked context an overflowing sum wraps
        /// instead of throwing.
        /// </summary>
        public long GetSpaceSaved()
        {
            return LFSize + DFSize + JFSize + WFSize;
        }
    }
}
