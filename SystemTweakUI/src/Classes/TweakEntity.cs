/*
 * Bindable model of one tweak row: status, display texts, current and original value, restart flag
 * and visibility. Changing Status raises PropertyChanged and also reports the change through the
 * TweakManager singleton along with the owning group, so Group should be set before Status
 * changes.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace SystemTweakUI.Classes
{
    public class TweakEntity : INotifyPropertyChanged
    {
        public TweakGroup Group { get; set; }

        private TweakStatus status;
        public TweakStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                // Setting the same status again does nothing, so the manager gets no repeated
                // notice.
                if (value != status)
                {
                    status = value;
                    NotifyPropertyChanged("Status");

                    // Notify the manager that the status has changed
                    TweakManager.Instance.OnTweakChanged(this, new TweakChangedArgs(Group, this, ChangeReason.StatusChanged));
                }
            }
        }

        public int Index { get; set; }

        public string Name { get; set; }

        public TweakType Type { get; set; }

        public string ShortDescription { get; set; }

        public string LongDescription { get; set; }

        public bool IsValueChanged { get; set; }

        private string originalValue;
        public string OriginalValue
        {
            get { return originalValue; }
            set { originalValue = value; }
        }

        private string value;
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                this.value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public bool IsNeedRestart { get; set; }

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

        public TweakEntity Clone()
        {
            // Shallow copy: the clone shares Group and gets the same PropertyChanged handler list,
            // so the original's subscribers also hear the clone's changes.
            return this.MemberwiseClone() as TweakEntity;
        }

        ///
        /// Indicate if the entity should be visible in UI
        /// The UI elemnt visibility is bound to this property
        /// 
        public Visibility Visible { get; set;}
    }
}
