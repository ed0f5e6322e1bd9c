/*
 * Holds the bindable state for a per-browser cleaning list: each BrowserSection stands for one
 * browser and owns a list of BrowserOption rows, one per kind of browsing data. Every settable
 * property stores its value and then raises PropertyChanged with its own name, so a bound view
 * refreshes on each assignment, even when the value did not change. A section's constructor builds
 * its five options and then calls Reset. A section's Reset cascades to each option's Reset, so one
 * call on the section returns the whole tree to its waiting, collapsed-checkbox state, with every
 * option checked. Counts and sizes start at zero and are set from outside.
 */
using SOLLATRA.ViewModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System;

namespace SOLLATRA.Data
{
    /// <summary>
    /// One row under a browser section, for a single kind of data; it carries selection, scan
    /// progress, problem text and found and fixed totals, most of which Reset puts back together.
    /// </summary>
    public class BrowserOption : INotifyPropertyChanged
    {
        private string _optionName;
        /// <summary>
        /// Filled from a resource string by BrowserSection's constructor; Reset leaves it as it is.
        /// </summary>
        public string OptionName
        {
            get { return _optionName; }
            set
            {
                _optionName = value;
                OnPropertyChanged("OptionName");
            }
        }
		/// <summary>
		/// Which data kind this row stands for; set once when the section creates its options and
		/// never touched by Reset.
		/// </summary>
		public WebFilesViewModel.OptionIndex Index { get; set; }
        /// <summary>
        /// Plain public field: assigning it raises no PropertyChanged, and Reset does not clear it.
        /// </summary>
        public BrowserSection UIParent;
        private bool _ischecked;
        /// <summary>
        /// Reset sets this back to true, so a fresh or reset option starts selected;
        /// BrowserSection.IsAllOptionsSelected reads it.
        /// </summary>
        public bool IsChecked
        {
            get { return _ischecked; }
            set
            {
                _ischecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private bool _isCheckBoxEnabled;
        /// <summary>
        /// Whether the user may toggle the checkbox; Reset enables it again.
        /// </summary>
        public bool IsCheckBoxEnabled
        {
            get { return _isCheckBoxEnabled; }
            set
            {
                _isCheckBoxEnabled = value;
                OnPropertyChanged("IsCheckBoxEnabled");
            }
        }

        private WebFilesProgressStatus _progressStatus;
        /// <summary>
        /// Reset puts this at Scan_Waiting, matching the "Waiting" text it assigns to
        /// ProgressStatusText.
        /// </summary>
        public WebFilesProgressStatus ProgressStatus
        {
            get { return _progressStatus; }
            set
            {
                _progressStatus = value;
                OnPropertyChanged("ProgressStatus");
            }
        }

        private string _progressStatusText;
        /// <summary>
        /// Stored apart from ProgressStatus, so code that moves the stage must also set this text
        /// for the two to agree.
        /// </summary>
        public string ProgressStatusText
        {
            get { return _progressStatusText; }
            set
            {
                _progressStatusText = value;
                OnPropertyChanged("ProgressStatusText");
            }
        }

        private Visibility _progressStatusPanelVisibility;
        /// <summary>
        /// Reset makes the progress panel visible again.
        /// </summary>
        public Visibility ProgressStatusPanelVisibility
        {
            get { return _progressStatusPanelVisibility; }
            set
            {
                _progressStatusPanelVisibility = value;
                OnPropertyChanged("ProgressStatusPanelVisibility");
            }
        }

        private string _problemIconPath;
        /// <summary>
        /// Neither Reset nor the section constructor sets this, so it stays null until other code
        /// assigns a path.
        /// </summary>
        public string ProblemIconPath
        {
            get { return _problemIconPath; }
            set
            {
                _problemIconPath = value;
                OnPropertyChanged("ProblemIconPath");
            }
        }

        private Visibility _problemIconVisibility;
        /// <summary>
        /// The section constructor sets this to Hidden for each option and Reset does not change
        /// it; in WPF, Hidden keeps the icon's layout space while not drawing it.
        /// </summary>
        public Visibility ProblemIconVisibility
        {
            get { return _problemIconVisibility; }
            set
            {
                _problemIconVisibility = value;
                OnPropertyChanged("ProblemIconVisibility");
            }
        }

        private string _optionProblemFound;
        /// <summary>
        /// Reset clears this to an empty string rather than null.
        /// </summary>
        public string OptionProblemFound
        {
            get { return _optionProblemFound; }
            set
            {
                _optionProblemFound = value;
                OnPropertyChanged("OptionProblemFound");
            }
        }

        private string _problemFoundForeground;
        /// <summary>
        /// A color name kept as a string; Reset sets it to "Red".
        /// </summary>
        public string ProblemFoundForeground
        {
            get { return _problemFoundForeground; }
            set
            {
                _problemFoundForeground = value;
                OnPropertyChanged("ProblemFoundForeground");
            }
        }

        private ulong _foundItemCount;
        /// <summary>
        /// The found and fixed counts and byte sizes are unsigned 64-bit values; Reset zeroes all
        /// four, and this class never compares fixed totals with found ones.
        /// </summary>
        public ulong FoundItemCount
        {
            get { return _foundItemCount; }
            set
            {
                _foundItemCount = value;
                OnPropertyChanged("FoundItemCount");
            }
        }

        private ulong _foundItemSize;
        public ulong FoundItemSize
        {
            get { return _foundItemSize; }
            set
            {
                _foundItemSize = value;
                OnPropertyChanged("FoundItemSize");
            }
        }

        private ulong _fixedItemCount;
        public ulong FixedItemCount
        {
            get { return _fixedItemCount; }
            set
            {
                _fixedItemCount = value;
                OnPropertyChanged("FixedItemCount");
            }
        }

        private ulong _fixedItemSize;
        public ulong FixedItemSize
        {
            get { return _fixedItemSize; }
            set
            {
                _fixedItemSize = value;
                OnPropertyChanged("FixedItemSize");
            }
        }

        private WebFilesViewModel.ColumnWidth _expanderColumnWidth;
        /// <summary>
        /// Reset sets both the expander and checkbox columns to HideWidth.
        /// </summary>
        public WebFilesViewModel.ColumnWidth ExpanderColumnWidth
        {
            get { return _expanderColumnWidth; }
            set
            {
                _expanderColumnWidth = value;
                OnPropertyChanged("ExpanderColumnWidth");
            }
        }

        private WebFilesViewModel.ColumnWidth _checkBoxColumnWidth;
        public WebFilesViewModel.ColumnWidth CheckBoxColumnWidth
        {
            get { return _checkBoxColumnWidth; }
            set
            {
                _checkBoxColumnWidth = value;
                OnPropertyChanged("CheckBoxColumnWidth");
            }
        }

        private Thickness _checkBoxMargin;
        /// <summary>
        /// Reset gives 5 units of margin on the left and right and none above or below.
        /// </summary>
        public Thickness CheckBoxMargin
        {
            get { return _checkBoxMargin; }
            set
            {
                _checkBoxMargin = value;
                OnPropertyChanged("CheckBoxMargin");
            }
        }

        private FontWeight _nameFontWeight;
        /// <summary>
        /// Reset makes the option name bold.
        /// </summary>
        public FontWeight NameFontWeight
        {
            get { return _nameFontWeight; }
            set
            {
                _nameFontWeight = value;
                OnPropertyChanged("NameFontWeight");
            }
        }

        private Visibility _checkBoxVisibility;
        /// <summary>
        /// Collapsed after Reset, which in WPF removes the element from layout; the align
        /// placeholder below is collapsed as well.
        /// </summary>
        public Visibility CheckBoxVisibility
        {
            get { return _checkBoxVisibility; }
            set
            {
                _checkBoxVisibility = value;
                OnPropertyChanged("CheckBoxVisibility");
            }
        }

        private Visibility _checkBoxAlignVisibility;
        public Visibility CheckBoxAlignVisibility
        {
            get { return _checkBoxAlignVisibility; }
            set
            {
                _checkBoxAlignVisibility = value;
                OnPropertyChanged("CheckBoxAlignVisibility");
            }
        }

        /// <summary>
        /// Calls Reset so a new option starts in the same state as a reset one; no handler is
        /// attached yet, so these notifications reach nobody.
        /// </summary>
        public BrowserOption()
        {
            Reset();
        }

        /// <summary>
        /// Returns the row to its waiting state and clears its totals, going through each property
        /// so every change raises PropertyChanged. OptionName, Index, UIParent, ProblemIconPath and
        /// ProblemIconVisibility are left as they are.
        /// </summary>
        public void Reset()
        {
            IsChecked = true;
            IsCheckBoxEnabled = true;
            ExpanderColumnWidth=WebFilesViewModel.ColumnWidth.HideWidth;
            CheckBoxColumnWidth = WebFilesViewModel.ColumnWidth.HideWidth;
            CheckBoxVisibility = Visibility.Collapsed;
            CheckBoxAlignVisibility = Visibility.Collapsed;
            CheckBoxMargin = new Thickness(5, 0, 5, 0);
            NameFontWeight = FontWeights.Bold;
            ProgressStatus = WebFilesProgressStatus.Scan_Waiting;
            ProgressStatusText = "Waiting";
            ProgressStatusPanelVisibility = Visibility.Visible;
            OptionProblemFound = string.Empty;
            ProblemFoundForeground = "Red";
            FoundItemCount = 0;
            FoundItemSize = 0;
            FixedItemCount = 0;
            FixedItemSize = 0;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached; every setter above calls this after
        /// storing its field, without checking whether the value changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// One browser in the list; it owns the option rows and repeats their layout properties at
    /// section level.
    /// </summary>
    public class BrowserSection : INotifyPropertyChanged
    {
        /// <summary>
        /// Neither the constructor nor Reset sets these, so IsInstalled and IsRunning start false
        /// and keep their values across Reset.
        /// </summary>
        private bool _isInstalled;
        private bool _isRunning;

        private bool _ischecked;
        /// <summary>
        /// The section's own checkbox state; Reset does not touch it, unlike the options'
        /// IsChecked, which Reset sets to true.
        /// </summary>
        public bool IsChecked
        {
            get { return _ischecked; }
            set
            {
                _ischecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private bool _isCheckBoxEnabled;
        public bool IsCheckBoxEnabled
        {
            get { return _isCheckBoxEnabled; }
            set
            {
                _isCheckBoxEnabled = value;
                OnPropertyChanged("IsCheckBoxEnabled");
            }
        }

        private string _sectionName;
        public string SectionName
        {
            get { return _sectionName; }
            set
            {
                _sectionName = value;
                OnPropertyChanged("SectionName");
            }
        }

        private Visibility _sectionVisibility;
        /// <summary>
        /// Not set in this class, so it starts at Visibility's default value, Visible.
        /// </summary>
        public Visibility SectionVisibility
        {
            get { return _sectionVisibility; }
            set
            {
                _sectionVisibility = value;
                OnPropertyChanged("SectionVisibility");
            }
        }
        /// <summary>
        /// Which browser this section stands for; set by whoever creates the section and kept by
        /// Reset.
        /// </summary>
        public WebFilesViewModel.BrowserIndex Index { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so these names are already loaded
        /// when the options are built; ResourceManager.GetString returns null for a missing key,
        /// which would leave that option's name null.
        /// </summary>
        private readonly string optionNameHistory = SOLLATRA.Properties.Resources.ResourceManager.GetString("IDS_WEB_OptionName_History");
        private readonly string optionNameCache = SOLLATRA.Properties.Resources.ResourceManager.GetString("IDS_WEB_OptionName_Cache");
        private readonly string optionNameCookie = SOLLATRA.Properties.Resources.ResourceManager.GetString("IDS_WEB_OptionName_Cookie");
        private readonly string optionNamePassword = SOLLATRA.Properties.Resources.ResourceManager.GetString("IDS_WEB_OptionName_Password");
        private readonly string optionNameFormData = SOLLATRA.Properties.Resources.ResourceManager.GetString("IDS_WEB_OptionName_FormData");

        private string _sectionDescription;
        public string SectionDescription
        {
            get { return _sectionDescription; }
            set
            {
                _sectionDescription = value;
                OnPropertyChanged("SectionDescription");
            }
        }

        private string _sectionProblemFound;
        /// <summary>
        /// Reset sets this to the resource text for a section without problems.
        /// </summary>
        public string SectionProblemFound
        {
            get { return _sectionProblemFound; }
            set
            {
                _sectionProblemFound = value;
                OnPropertyChanged("SectionProblemFound");
            }
        }

        private string _sectionProblemFoundForeground;
        public string SectionProblemFoundForeground
        {
            get { return _sectionProblemFoundForeground; }
            set
            {
                _sectionProblemFoundForeground = value;
                OnPropertyChanged("SectionProblemFoundForeground");
            }
        }

        private ulong _sectionProblemFoundNumber;
        /// <summary>
        /// Neither the constructor nor Reset sets this, and nothing here derives it from the
        /// options' counts.
        /// </summary>
        public ulong SectionProblemFoundNumber
        {
            get { return _sectionProblemFoundNumber; }
            set
            {
                _sectionProblemFoundNumber = value;
                OnPropertyChanged("SectionProblemFoundNumber");
            }
        }

        List<BrowserOption> _broserOptions = new List<BrowserOption>();
        /// <summary>
        /// Created with the section and filled with five options by the constructor. Unlike the
        /// other properties, assigning a new list raises no PropertyChanged, and later Reset calls
        /// act on whatever list is assigned.
        /// </summary>
        public List<BrowserOption> BrowserOptions
        {
            get { return _broserOptions; }
            set
            {
                _broserOptions = value;
            }
        }

        private WebFilesProgressStatus _progressStatus;
        /// <summary>
        /// Section-level stage; Reset sets it to Scan_Waiting separately from each option's own
        /// stage.
        /// </summary>
        public WebFilesProgressStatus ProgressStatus
        {
            get { return _progressStatus; }
            set
            {
                _progressStatus = value;
                OnPropertyChanged("ProgressStatus");
            }
        }

        private WebFilesViewModel.ColumnWidth _expanderColumnWidth;
        public WebFilesViewModel.ColumnWidth ExpanderColumnWidth
        {
            get { return _expanderColumnWidth; }
            set
            {
                _expanderColumnWidth = value;
                OnPropertyChanged("ExpanderColumnWidth");
            }
        }

        private WebFilesViewModel.ColumnWidth _checkBoxColumnWidth;
        public WebFilesViewModel.ColumnWidth CheckBoxColumnWidth
        {
            get { return _checkBoxColumnWidth; }
            set
            {
                _checkBoxColumnWidth = value;
                OnPropertyChanged("CheckBoxColumnWidth");
            }
        }

        private Thickness _checkBoxMargin;
        public Thickness CheckBoxMargin
        {
            get { return _checkBoxMargin; }
            set
            {
                _checkBoxMargin = value;
                OnPropertyChanged("CheckBoxMargin");
            }
        }

        private FontWeight _nameFontWeight;
        public FontWeight NameFontWeight
        {
            get { return _nameFontWeight; }
            set
            {
                _nameFontWeight = value;
                OnPropertyChanged("NameFontWeight");
            }
        }

        private Visibility _checkBoxVisibility;
        public Visibility CheckBoxVisibility
        {
            get { return _checkBoxVisibility; }
            set
            {
                _checkBoxVisibility = value;
                OnPropertyChanged("CheckBoxVisibility");
            }
        }

        private Visibility _checkBoxAlignVisibility;
        public Visibility CheckBoxAlignVisibility
        {
            get { return _checkBoxAlignVisibility; }
            set
            {
                _checkBoxAlignVisibility = value;
                OnPropertyChanged("CheckBoxAlignVisibility");
            }
        }

        /// <summary>
        /// Builds the options in a fixed order (history, cache, cookie, password, form data), each
        /// with its problem icon Hidden, then calls Reset, which resets every option too; since
        /// Reset keeps ProblemIconVisibility, the icons stay Hidden.
        /// </summary>
        public BrowserSection()
        {
            _broserOptions.Add(new BrowserOption { OptionName = optionNameHistory, Index = WebFilesViewModel.OptionIndex.HISTORY, ProblemIconVisibility = Visibility.Hidden});
            _broserOptions.Add(new BrowserOption { OptionName = optionNameCache, Index = WebFilesViewModel.OptionIndex.CACHE, ProblemIconVisibility = Visibility.Hidden });
            _broserOptions.Add(new BrowserOption { OptionName = optionNameCookie, Index = WebFilesViewModel.OptionIndex.COOKIE, ProblemIconVisibility = Visibility.Hidden});
            _broserOptions.Add(new BrowserOption { OptionName = optionNamePassword, Index = WebFilesViewModel.OptionIndex.PASSWORD, ProblemIconVisibility = Visibility.Hidden });
            _broserOptions.Add(new BrowserOption { OptionName = optionNameFormData, Index = WebFilesViewModel.OptionIndex.FORMDATA, ProblemIconVisibility = Visibility.Hidden });
            Reset();
        }

        /// <summary>
        /// Set from outside and kept across Reset.
        /// </summary>
        public bool IsInstalled
        {
            get { return _isInstalled; }
            set
            {
                _isInstalled = value;
                OnPropertyChanged("IsInstalled");
            }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                _isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        /// <summary>
        /// True only when every option is checked; one unchecked option ends the loop early with
        /// false, and an empty list yields true.
        /// </summary>
        public bool IsAllOptionsSelected()
        {
            foreach (BrowserOption option in BrowserOptions)
            {
                if (!option.IsChecked)
                    return false;
            }
            return true;
        }

        private bool _isExpanded;
        /// <summary>
        /// Reset expands the section again.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Returns the section and, through the loop at the end, all of its options to the waiting
        /// state; IsChecked, IsInstalled, IsRunning, SectionName, SectionDescription and
        /// SectionProblemFoundNumber are kept.
        /// </summary>
        public void Reset()
        {
            IsCheckBoxEnabled = true;
            ExpanderColumnWidth = WebFilesViewModel.ColumnWidth.HideWidth;
            CheckBoxColumnWidth = WebFilesViewModel.ColumnWidth.HideWidth;
            CheckBoxVisibility = Visibility.Collapsed;
            CheckBoxAlignVisibility = Visibility.Collapsed;
            CheckBoxMargin = new Thickness(5, 0, 5, 0);
            NameFontWeight = FontWeights.Bold;
            IsExpanded = true;
            SectionProblemFound = SOLLATRA.Properties.Resources.IDS_WEB_NOSECTIONPROBLEM;
            SectionProblemFoundForeground = "Red";
            ProgressStatus = WebFilesProgressStatus.Scan_Waiting;

            foreach (BrowserOption option in BrowserOptions)
            {
                option.Reset();
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same pattern as in BrowserOption: it raises the event only with a subscriber attached,
        /// after every setter, whether or not the value changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
