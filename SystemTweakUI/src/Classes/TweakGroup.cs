/*
 * Bindable model of a tweak group: its tweaks in an observable collection, a header expand flag,
 * visibility and a count of changed tweaks. Status is not kept as stored state, because the getter
 * recomputes it from TweakChangedCount on every read.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;

namespace SystemTweakUI.Classes
{
    public class TweakGroup : INotifyPropertyChanged
    {
        private TweakStatus status;
        public TweakStatus Status
        {
            get
            {
                // Any value given to the setter is overwritten here: a count of 2 reads as Pending
                // and a count of 0 reads as NoChange, whatever was set.
                if (TweakChangedCount > 0) // If one of the tweak has been changed, mark the status to pending
                    status = TweakStatus.Pending;
                else
                    status = TweakStatus.NoChange;
                
                return status;
            }
            set
            {
                status = value;
                // Setting Status still raises PropertyChanged, so bindings re-read the recomputed
                // value.
                NotifyPropertyChanged("Status");
            }
        }

        public int Index { get; set; }

        private string groupName;
        public string GroupName
        {
            get
            { 
                return groupName; 
            }
            set 
            { 
                groupName = value;
                NotifyPropertyChanged("GroupName");
            }
        }

        private bool _groupHeaderExpanded = false;
        public bool GroupHeaderExpanded 
        {
            get { return _groupHeaderExpanded; }
            set
            {
                _groupHeaderExpanded = value;
                NotifyPropertyChanged("GroupHeaderExpanded");
            }
        }

        /// <summary>
        /// Created once with no setter; callers add and remove tweaks in place, and bound views see
        /// those changes.
        /// </summary>
        private ObservableCollection<TweakEntity> tweaks = new ObservableCollection<TweakEntity>();
        public ObservableCollection<TweakEntity> Tweaks { get { return tweaks; } }

        ///
        /// Indicate if the entity should be visible in UI
        /// The UI elemnt visibility is bound to this property
        /// 
        public Visibility Visible { get; set; }

        ///
        /// A counter to indicate how many tweaks have been changed
        /// 
        private int tweakChangedCount = 0;           
        public int TweakChangedCount
        {
            get
            {
                return tweakChangedCount;
            }
            set
            {
                // Raises only TweakChangedCount, not Status, so views bound to Status refresh only
                // when Status is set.
                tweakChangedCount = value;
                NotifyPropertyChanged("TweakChangedCount");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
