/*
 * Holds one row of program data for a data-bound view and raises PropertyChanged for the
 * properties a view may track. SeperatorVisible, ItemName, OptimizeNeeded and Selected raise it
 * only when the new value differs. State raises it on every set, for both State and StateName,
 * because StateName is computed from State. The other properties are plain auto-properties that
 * raise nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ProgramAcceleratorUI.Properties;

namespace ProgramAcceleratorUI.Classes
{
    public class PAItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String PropertyName_string)
        {
            // The null check skips raising when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName_string));
            }
        }

        public bool IsCategory { get; set; }
        public bool IsSubItem { get; set; }
        public uint ItemHandle { get; set; }
        public Icon ExeIcon { get; set; }
        public bool HasIcon
        {
            get
            {
                // True only when ExeIcon is not null; neither property raises PropertyChanged.
                return (ExeIcon == null ? false : true);
            }
        }

        public Categories Category { get; set; }
        public double OptimizationPercent { get; set; }

        #region SeperatorVisible
        private bool _seperatorVisible;
        public bool SeperatorVisible
        {
            get
            {
                return _seperatorVisible;
            }
            set
            {
                if (value != _seperatorVisible)
                {
                    _seperatorVisible = value;
                    NotifyPropertyChanged("SeperatorVisible");
                }
            }
        }
        #endregion

        #region Item Name
        private String itemName;
        public String ItemName
        {
            get
            {
                return itemName;
            }
            set
            { 
                // String comparison is by value, so assigning equal text raises nothing.
                if (value != itemName)
                {
                    itemName = value;
                    NotifyPropertyChanged("ItemName");
                }
            }
        }
        #endregion

        #region State
        private PAState state;
        public PAState State
        {
            get
            {
                return state;
            }
            set
            {
                // There is no equality check here, so assigning the same state still notifies
                // listeners of both State and StateName.
                state = value;
                NotifyPropertyChanged("State");
                NotifyPropertyChanged("StateName");
            }
        }

        private String stateName;
        public String StateName
        {
            get
            {
                // Setting StateName to "None" blanks the display text whatever State holds. Any
                // other stored value is ignored and the text comes from State: PAState.Scanning
                // yields Resources.IDS_STATESCANNING, and an unlisted value yields "<unknown>".
                if (stateName == "None")
                    return "";
                else
                {
                    switch (State)
                    {
                        case PAState.Waiting:
                            return Resources.IDS_STATEWAITING;
                        case PAState.Scanning:
                            return Resources.IDS_STATESCANNING;
                        case PAState.Done:
                            return Resources.IDS_STATEDONE;
                        case PAState.Stop:
                            return Resources.IDS_STOPPED;
                        default:
                            return "<unknown>";
                    };
                }

            }
            set
            {
                // Only stores the override and raises no change event, so a bound view picks up
                // the new text on the next State assignment.
                stateName = value;
            }
        }
        #endregion

        #region OptimizeNeeded (AQCLEANER-2043)
        private bool optimizeNeeded;
        public bool OptimizeNeeded
        {
            get
            {
                return optimizeNeeded;
            }
            set
            {
                if (value != optimizeNeeded)
                {
                    optimizeNeeded = value;
                    NotifyPropertyChanged("OptimizeNeeded");
                }
            }
        }
        #endregion

        #region Selected
        private bool selected;
        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                if (value != selected)
                {
                    selected = value;
                    NotifyPropertyChanged("Selected");
                }
            }
        }
	    #endregion
    }
}
