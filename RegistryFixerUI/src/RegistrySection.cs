/*
 * Defines the registry section ids, the safe/expert problem level, a resource string lookup and
 * the bindable RegistrySection row. Each RegistrySection property stores its value and raises
 * PropertyChanged with its own name; RegistryItem.SetUIParent listens for IsChecked. IsChecked
 * also raises a separate CheckChanged event afterwards. Clone gives a detached copy that carries
 * over neither subscribers nor items.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using RegistryFixerUI.Classes;

namespace RegistryFixerUI
{
    /// <summary>
    /// Registry sections the engine scans. The value is the section's bit position in the engine
    /// preference and its index in the section lists, so the order is fixed.
    /// </summary>
    public enum SectionIndex
    {
        /// <summary>
        /// Values run from 0 to 10 in declaration order. Example: iRUN is 4, so its bit value is 1
        /// &lt;&lt; 4 = 16. Inserting or reordering a member shifts every later value, and with it
        /// that member's bit and list index.
        /// </summary>
        iUSER_SOFTWARE,
        iMACHINE_SOFTWARE,
        iCOM,
        iFONTS,
        iRUN,
        iSOUND,
        iUNINSTALL,
        iDRIVERS,
        iAPPS,
        iSHARED,
        iHELP
    }

    /// <summary>
    /// Assigned in RegistryItem's constructor: Expert for red or yellow icons, Safe for every other
    /// icon.
    /// </summary>
    public enum ProblemLevel
    {
        Safe,
        Expert
    }

    public static class Globals
    {
        /// <summary>
        /// No culture is passed, so the lookup uses the current UI culture and ignores
        /// Properties.Resources.Culture. ResourceManager returns null for an unknown id.
        /// </summary>
        public static string GetString(string id)
        {
            return Properties.Resources.ResourceManager.GetString(id);
        }
    }

    /// <summary>
    /// One registry section row. Every setter raises PropertyChanged; IsChecked also raises
    /// CheckChanged.
    /// </summary>
    public class RegistrySection : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised after PropertyChanged on every IsChecked set, even when the value does not
        /// change. A new HandledEventArgs is made each time, and its Handled flag is not read here.
        /// </summary>
        public event EventHandler<HandledEventArgs> CheckChanged;

        private bool _isChecked;
        private bool _isCheckBoxVisible;
        private Visibility _checkBoxVisibility;
        private string _sectionName;
        private string _sectionDescription;
        private string _image;
        private SectionIndex _sectionIndex;
        /// <summary>
        /// Sections start visible. The other fields start at their defaults: false, 0, null, or
        /// Visibility.Visible for the Visibility fields, since Visible is the enum's zero value.
        /// </summary>
        private bool _isSectionVisible = true;
        private int _countOfProblemFound;
        private int _countOfProblemFixed;
        private ObservableCollection<RegistryItem> _subItems;
        private Visibility _sectionScanStatusPanelVisibility;
        private Visibility _sectionProblemFoundIconVisibility;
        private string _sectionScanStatus;
        private string _sectionProblemFoundIcon;
        private string _sectionProblemFound;
        private string _sectionProblemFoundForeground;
        private bool _isExpanderVisible;
        private Visibility _hasExpanderChildren;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // There is no equality check, so setting the same value still raises both events;
                // handlers must tolerate repeats.
                _isChecked = value;
                NotifyPropertyChanged("IsChecked");
                if (CheckChanged != null)
                    CheckChanged(this, new HandledEventArgs());
            }
        }
        public bool IsCheckBoxVisible { get { return _isCheckBoxVisible; } set { _isCheckBoxVisible = value; NotifyPropertyChanged("IsCheckBoxVisible"); } }
        public Visibility CheckBoxVisibility { get { return _checkBoxVisibility; } set { _checkBoxVisibility = value; NotifyPropertyChanged("CheckBoxVisibility"); } }
        public string SectionName { get { return _sectionName; } set { _sectionName = value; NotifyPropertyChanged("SectionName"); } }
        public string SectionDescription { get { return _sectionDescription; } set { _sectionDescription = value; NotifyPropertyChanged("SectionDescription"); } }
        public string Image { get { return _image; } set { _image = value; NotifyPropertyChanged("Image"); } }
        public SectionIndex SectionIndex { get { return _sectionIndex; } set { _sectionIndex = value; NotifyPropertyChanged("SectionIndex"); } }
        public bool IsSectionVisible { get { return _isSectionVisible; } set { _isSectionVisible = value; NotifyPropertyChanged("IsSectionVisible"); } }
        public int CountOfProblemFound { get { return _countOfProblemFound; } set { _countOfProblemFound = value; NotifyPropertyChanged("CountOfProblemFound"); } }
        public int CountOfProblemFixed { get { return _countOfProblemFixed; } set { _countOfProblemFixed = value; NotifyPropertyChanged("CountOfProblemFixed"); } }
        public ObservableCollection<RegistryItem> SubItems { get { return _subItems; } set { _subItems = value; NotifyPropertyChanged("SubItems"); } }
        public Visibility SectionScanStatusPanelVisibility { get { return _sectionScanStatusPanelVisibility; } set { _sectionScanStatusPanelVisibility = value; NotifyPropertyChanged("SectionScanStatusPanelVisibility"); } }
        public Visibility SectionProblemFoundIconVisibility { get { return _sectionProblemFoundIconVisibility; } set { _sectionProblemFoundIconVisibility = value; NotifyPropertyChanged("SectionProblemFoundIconVisibility"); } }
        public string SectionScanStatus { get { return _sectionScanStatus; } set { _sectionScanStatus = value; NotifyPropertyChanged("SectionScanStatus"); } }
        public string SectionProblemFoundIcon { get { return _sectionProblemFoundIcon; } set { _sectionProblemFoundIcon = value; NotifyPropertyChanged("SectionProblemFoundIcon"); } }
        public string SectionProblemFound { get { return _sectionProblemFound; } set { _sectionProblemFound = value; NotifyPropertyChanged("SectionProblemFound"); } }
        public string SectionProblemFoundForeground { get { return _sectionProblemFoundForeground; } set { _sectionProblemFoundForeground = value; NotifyPropertyChanged("SectionProblemFoundForeground"); } }
        public bool IsExpanderVisible { get { return _isExpanderVisible; } set { _isExpanderVisible = value; NotifyPropertyChanged("IsExpanderVisible"); } }
        public Visibility HasExpanderChildren { get { return _hasExpanderChildren; } set { _hasExpanderChildren = value; NotifyPropertyChanged("HasExpanderChildren"); } }

        /// <summary>
        /// Same values, no subscribers and no sub-items.
        /// </summary>
        public RegistrySection Clone()
        {
            // MemberwiseClone also copies the backing fields of both events. They are cleared
            // below so that the copy does not notify the original's listeners.
            RegistrySection rs = (RegistrySection)MemberwiseClone();
            rs.PropertyChanged = null;
            rs.CheckChanged = null;
            // The copy does not share the original's collection object; its SubItems stays null
            // until something assigns it.
            rs._subItems = null;
            return rs;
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
