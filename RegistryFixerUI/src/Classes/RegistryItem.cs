/*
 * Holds one problem item with its handles, check state, icon and section, and exposes bindable
 * properties that raise PropertyChanged for the result list. The problem level is fixed at
 * construction from the icon. SetUIParent subscribes the item to a section's or another item's
 * PropertyChanged, so its IsSelected follows the parent's check state; parent and child are
 * otherwise related only by handles. The combo box properties map a list index to and from a
 * stored handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using REPAIRLib;

namespace RegistryFixerUI.Classes
{
    /// <summary>
    /// One problem item reported by the engine's NewItem callback.
    /// </summary>
    public class RegistryItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handle of this item; a child's hParentItem holds this value (see IsChildOf).
        /// </summary>
        public uint hItem;
        public uint hParentItem;
        public uint uCheckboxState;
        public uint uIconIndex;
        public string str1;
        public int sectionIndex;
        /// <summary>
        /// Red and yellow (danger) items are expert items; all others are safe.
        /// </summary>
        public ProblemLevel problemLevel;

        private bool _isSelected;
        private double _borderThick;
        private ObservableCollection<RegistryItem> _subItems;
        private Visibility _comboBoxVisibility = Visibility.Collapsed;
        /// <summary>
        /// The object this item currently listens to, kept so that SetUIParent can unsubscribe from
        /// it before switching parents.
        /// </summary>
        private INotifyPropertyChanged _uiParent;

        public RegistryItem(int sectionIndex, uint hItem, uint hParentItem, uint checkboxState, uint bitFlags, uint iconIndex, uint priority, string str1, string str2, string str3)
        {
            this.sectionIndex = sectionIndex;
            this.hItem = hItem;
            this.hParentItem = hParentItem;
            uCheckboxState = checkboxState;
            uIconIndex = iconIndex;
            this.str1 = str1;
            // Example: an iconIndex equal to ICON_RED or ICON_YELLOW gives Expert; any other icon
            // value gives Safe.
            problemLevel = (iconIndex == (uint)ICON.ICON_RED || iconIndex == (uint)ICON.ICON_YELLOW) ? ProblemLevel.Expert : ProblemLevel.Safe;
        }

        public string KeyPath { get; set; }
        public string ItemName { get; set; }
        public string FilePath { get; set; }
        public List<string> ComboItemTextCollection { get; set; }
        public List<uint> ComboItemHandleCollection { get; set; }
        public uint ComboItemHandleSelected { get; set; }

        /// <summary>
        /// The combo box's choice: stores the chosen entry's handle into ComboItemHandleSelected.
        /// </summary>
        public int ComboItemSelectedIndex
        {
            // Returns -1 when there is no handle list or the stored handle is not in it; otherwise
            // returns the first index that holds that handle.
            get { return ComboItemHandleCollection == null ? -1 : ComboItemHandleCollection.IndexOf(ComboItemHandleSelected); }
            set
            {
                // Out-of-range values, such as the -1 a WPF combo box gives when nothing is
                // selected, are ignored and keep the previous handle. Example: with handles [7,
                // 9], a value of 1 stores 9.
                if (ComboItemHandleCollection != null && value >= 0 && value < ComboItemHandleCollection.Count)
                    ComboItemHandleSelected = ComboItemHandleCollection[value];
            }
        }

        public Visibility ComboBoxVisibility { get { return _comboBoxVisibility; } set { _comboBoxVisibility = value; NotifyPropertyChanged("ComboBoxVisibility"); } }
        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; NotifyPropertyChanged("IsSelected"); } }
        public ObservableCollection<RegistryItem> SubItems { get { return _subItems; } set { _subItems = value; NotifyPropertyChanged("SubItems"); } }
        /// <summary>
        /// Above 0 for the highlighted item (the one last clicked).
        /// </summary>
        public double BorderThick { get { return _borderThick; } set { _borderThick = value; NotifyPropertyChanged("BorderThick"); } }

        /// <summary>
        /// Takes the check state now and then follows the parent's check (a section's IsChecked or
        /// an item's IsSelected).
        /// </summary>
        public void SetUIParent(object parent, bool check)
        {
            // IsSelected is set before subscribing, so the item takes the given state even if the
            // parent never raises a change.
            IsSelected = check;
            // Unsubscribing first means a moved item stops following its old parent. Calling again
            // with the same parent also leaves only one subscription.
            if (_uiParent != null)
                _uiParent.PropertyChanged -= OnUIParentChanged;
            // A parent that does not implement INotifyPropertyChanged leaves the item with nothing
            // to follow.
            _uiParent = parent as INotifyPropertyChanged;
            if (_uiParent != null)
                _uiParent.PropertyChanged += OnUIParentChanged;
        }

        /// <summary>
        /// Only IsChecked from a RegistrySection and IsSelected from a RegistryItem are copied;
        /// other property changes are ignored. Setting IsSelected raises IsSelected in turn, so a
        /// change cascades to items that follow this one.
        /// </summary>
        private void OnUIParentChanged(object sender, PropertyChangedEventArgs e)
        {
            RegistrySection section = sender as RegistrySection;
            if (section != null && e.PropertyName == "IsChecked")
                IsSelected = section.IsChecked;
            RegistryItem item = sender as RegistryItem;
            if (item != null && e.PropertyName == "IsSelected")
                IsSelected = item.IsSelected;
        }

        public bool IsChildOf(RegistryItem p)
        {
            // Compares handles only, so the result does not depend on whether this item is in p's
            // SubItems.
            return hParentItem == p.hItem;
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
