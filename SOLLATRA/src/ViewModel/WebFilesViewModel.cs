/*
 * Runs a scan-and-clean task over browser history, cache, cookies, saved passwords and form data
 * through a COM engine, and exposes the results as bindable WPF properties. One lazily created
 * instance builds two separate views of the same three browser sections, activates the engine and
 * registers itself as the engine's event sink through a connection point. Scan and Clean send
 * their work to the engine on the UI dispatcher, and the engine reports back through the IMXPSink
 * methods, which decode each report into counts and sizes for each browser and option.
 * ProgressStatus is the shared phase flag: Scan_Scanning or Fix_Fixing decides whether a report
 * updates found or cleaned totals, and which completion handler runs. OnScanStart must run before
 * Start, and OnCleanStart must run before Apply, because they set that flag and push the user's
 * choices to the engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Controls;
using SOLLATRA.Data;
using SOLLATRA.Utilities;

namespace SOLLATRA.ViewModel
{
    /// <summary>
    /// Implements IUserTask so a host can start, stop and observe it like other tasks, and IMXPSink
    /// so the engine can call back into it once Advise has registered it.
    /// </summary>
    public class WebFilesViewModel : INotifyPropertyChanged, IUserTask, ICENGINELib.IMXPSink
    {
        private const string MethodClean = "Clean web files";

        /// <summary>
        /// Stays null when activation in Load fails; RefreshBrowserStatus and the end of Load test
        /// for null before they query it.
        /// </summary>
        private ICENGINELib.CookieCleaner _oEngine;
        /// <summary>
        /// Token returned by the connection point in Advise; Unadvise passes it back to remove this
        /// same subscription.
        /// </summary>
        private int _dwCookie;
        /// <summary>
        /// Set only after both activation and Advise succeed, so Load runs its setup once and
        /// Unload unadvises only a subscription that exists.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Sum of the item counts reported so far; UpdateProgress divides it by _progressMax.
        /// </summary>
        private ulong _progressPos = 0;
        /// <summary>
        /// Denominator for the progress bar: the fixed 10000 during scans, and the number of
        /// selected found items during cleaning (see OnCleanStart).
        /// </summary>
        private ulong _progressMax = 10000;

        /// <summary>
        /// Last option marked as scanning, so that when the engine moves to another option the
        /// previous one can be switched to done.
        /// </summary>
        private BrowserOption _currentScanningOption = null;

        /// <summary>
        /// The first read constructs the instance and resets it with the selectable web-file view
        /// rather than the overview.
        /// </summary>
        public static WebFilesViewModel WebFilesVM
        {
            get
            {
                if (_thisVM == null)
                {
                    _thisVM = new WebFilesViewModel();
                    _thisVM.ResetWebWM(false);
                }
                return _thisVM;
            }
        }
        private static WebFilesViewModel _thisVM;

        private WebFilesProgressStatus _progressStatus;
        /// <summary>
        /// Phase flag as well as display state: the engine callbacks compare it with Scan_Scanning
        /// and Fix_Fixing to route every report.
        /// </summary>
        public WebFilesProgressStatus ProgressStatus
        {
            get { return _progressStatus; }
            set { _progressStatus = value; OnPropertyChanged("ProgressStatus"); }
        }



        /// <summary>
        /// Three browser display at same time.
        /// </summary>
        private ICollectionView _browserSectionsOverView;
        /// <summary>
        /// Browser can be selected to scan.
        /// </summary>
        private ICollectionView _browserSectionsWebFile;  
        /// <summary>
        /// Which browser ICollectionView display. _browserSectionsOverView or _browserSectionsWebFile.
        /// </summary>
        private ICollectionView _browserSections;
        /// <summary>
        /// Which browser ICollectionView display. _browserSectionsOverView or _browserSectionsWebFile.
        /// </summary>
        public ICollectionView BrowserSections
        {
            get { return _browserSections; }
            set { _browserSections = value; OnPropertyChanged("BrowserSections"); }
        }

        private bool _isCleanAllChecked = true;
        public bool IsCleanAllChecked
        {
            get { return _isCleanAllChecked; }
            set { _isCleanAllChecked = value; OnPropertyChanged("IsCleanAllChecked"); }
        }

        private string _resultHeaderText;
        public string ResultHeaderText
        {
            get { return _resultHeaderText; }
            set { _resultHeaderText = value; OnPropertyChanged("ResultHeaderText"); }
        }

        private bool _enableScanning = true;
        public bool EnableScanning
        {
            get { return _enableScanning; }
            set { _enableScanning = value; OnPropertyChanged("EnableScanning"); }
        }

        private bool _enableStopScanning;
        public bool EnableStopScanning
        {
            get { return _enableStopScanning; }
            set { _enableStopScanning = value; OnPropertyChanged("EnableStopScanning"); }
        }

        private bool _enableCleaning;
        public bool EnableCleaning
        {
            get { return _enableCleaning; }
            set { _enableCleaning = value; OnPropertyChanged("EnableCleaning"); }
        }

        private string _scanningSection;
        public string ScanningSection
        {
            get { return _scanningSection; }
            set { _scanningSection = value; OnPropertyChanged("ScanningSection"); }
        }

        private string _scanningDetail;
        public string ScanningDetail
        {
            get { return _scanningDetail; }
            set { _scanningDetail = value; OnPropertyChanged("ScanningDetail"); }
        }

        private double _progressPercent;
        public double ProgressPercent
        {
            get { return _progressPercent; }
            set { _progressPercent = value; OnPropertyChanged("ProgressPercent"); }
        }

        private ulong _foundCount;
        public ulong FoundCount
        {
            get { return _foundCount; }
            set { _foundCount = value; OnPropertyChanged("FoundCount"); }
        }

        private ulong _cleanedCount;
        public ulong CleanedCount
        {
            get { return _cleanedCount; }
            set { _cleanedCount = value; OnPropertyChanged("CleanedCount"); }
        }

        private ulong _foundSize;
        public ulong FoundSize
        {
            get { return _foundSize; }
            set { _foundSize = value; OnPropertyChanged("FoundSize"); }
        }

        private ulong _cleanedSize;
        public ulong CleanedSize
        {
            get { return _cleanedSize; }
            set { _cleanedSize = value; OnPropertyChanged("CleanedSize"); }
        }


        private System.Windows.Visibility _checkboxCleanAllVisiblity;
        public System.Windows.Visibility CheckboxCleanAllVisiblity
        {
            get { return _checkboxCleanAllVisiblity; }
            set { _checkboxCleanAllVisiblity = value; OnPropertyChanged("CheckboxCleanAllVisiblity"); }
        }

        private bool _checkboxCleanAllEnable;
        public bool CheckboxCleanAllEnable
        {
            get { return _checkboxCleanAllEnable; }
            set { _checkboxCleanAllEnable = value; OnPropertyChanged("CheckboxCleanAllEnable"); }
        }

        private System.Windows.Visibility _buttonCleanVisiblity;
        public System.Windows.Visibility ButtonCleanVisiblity
        {
            get
            {
                // Clean button is hidden if canceled.
                if (State == UserTaskState.Canceled)
                    return System.Windows.Visibility.Hidden;
                return _buttonCleanVisiblity;
            }
            set { _buttonCleanVisiblity = value; OnPropertyChanged("ButtonCleanVisiblity"); }
        }

        private string _buttonCleanText;
        public string ButtonCleanText
        {
            get { return _buttonCleanText; }
            set { _buttonCleanText = value; OnPropertyChanged("ButtonCleanText"); }
        }

        private string _totalResultSeverity;
        public string TotalResultSeverity
        {
            get { return _totalResultSeverity; }
            set { _totalResultSeverity = value; OnPropertyChanged("TotalResultSeverity"); }
        }

        private string _guideTitleText;
        public string GuideTitleText
        {
            get { return _guideTitleText; }
            set { _guideTitleText = value; OnPropertyChanged("GuideTitleText"); }
        }

        private ulong _guideResultCount;
        public ulong GuideResultCount
        {
            get { return _guideResultCount; }
            set { _guideResultCount = value; OnPropertyChanged("GuideResultCount"); }
        }

        private string _guideDescriptionText;
        public string GuideDescriptionText
        {
            get { return _guideDescriptionText; }
            set { _guideDescriptionText = value; OnPropertyChanged("GuideDescriptionText"); }
        }

        private string _sectionResultWebFilesForeground;
        public string SectionResultWebFilesForeground
        {
            get { return _sectionResultWebFilesForeground; }
            set { _sectionResultWebFilesForeground = value; OnPropertyChanged("SectionResultWebFilesForeground"); }
        }

        /// <summary>
        /// Returns the task to its pre-scan defaults and re-queries install and running state on
        /// both views. The flag chooses which view becomes BrowserSections.
        /// </summary>
        public void ResetWebWM(bool IsOverView)
        {
            EnableScanning = true;
            EnableStopScanning = true;
            IsCleanAllChecked = true;

            _progressPercent = 0;
            _progressPos = 0;
            _progressMax = 10000;
            _currentScanningOption = null;
            // If in complete "X" close this window, default browser display is well.
            RefreshBrowserStatus(_browserSectionsOverView, false);

            // And, so is when twice-opening this window after closed
            // by completely "X" closed this window.
            RefreshBrowserStatus(_browserSectionsWebFile, true);

            if (IsOverView)
            {
                BrowserSections = _browserSectionsOverView;
            }
            else
            {
                BrowserSections = _browserSectionsWebFile;
            }

            SectionResultWebFilesForeground = "Red";
        }

        /// <summary>
        /// Acts on the web-file view whichever view is current, collapsing every browser the user
        /// left unchecked.
        /// </summary>
        public void SetUnselectedBrowserInvisible()
        {
            foreach (BrowserSection one in _browserSectionsWebFile)
            {
                if (!one.IsChecked)
                {
                    one.SectionVisibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// For each section, queries the engine and hides a browser that cannot be used. Example:
        /// Chrome installed and running is unchecked and collapsed. Internet Explorer installed and
        /// running stays visible, and is re-checked unless bKeepSelBrowser is true.
        /// </summary>
        private void RefreshBrowserStatus(ICollectionView browserSec, bool bKeepSelBrowser)
        {
            foreach (BrowserSection one in browserSec)
            {
                // Without the engine (Load failed) no browser counts as installed.
                one.IsInstalled = _oEngine != null && (_oEngine.IsBrowserInstalled((uint)one.Index) != 0);
                one.IsRunning = _oEngine != null && (_oEngine.IsBrowserRunning((uint)one.Index) != 0);

                // Only Firefox and Chrome are excluded for running; a running IE stays selectable.
                if (!one.IsInstalled ||
                    (one.Index == BrowserIndex.FIREFOX && one.IsRunning) ||
                    (one.Index == BrowserIndex.CHROME && one.IsRunning))
                {
                    one.IsChecked = false;
                    one.SectionVisibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    if (!bKeepSelBrowser)
                        one.IsChecked = true;
                    one.SectionVisibility = System.Windows.Visibility.Visible;
                }
            }

            // Reset runs in a second pass, after every section's install, running and visibility
            // values have been set.
            foreach (var one in browserSec)
            {
                ((BrowserSection)one).Reset();
            }
        }

        /// <summary>
        /// OnCleanStart runs first so the engine receives the clean options and ProgressStatus
        /// becomes Fix_Fixing before Apply. Otherwise the cleaning reports would fall outside both
        /// branches of ProgressUpdate.
        /// </summary>
        public void Clean()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                OnCleanStart();
                ((ICENGINELib.IMXRepair)_oEngine).Apply(0);
            });
        }

        /// <summary>
        /// Asks the engine to cancel. The cast and the call run on the UI thread like the other
        /// engine calls.
        /// </summary>
        public void Stop()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ((ICENGINELib.IMXRepair)_oEngine).Cancel();
            });
        }

        /// <summary>
        /// True as soon as one section in the current view is both checked and installed. An empty
        /// view gives false.
        /// </summary>
        public bool CanScan()
        {
            foreach (BrowserSection one in BrowserSections)
            {
                if (one.IsChecked && one.IsInstalled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks only at visible sections. A checked option counts when it found items, or when it
        /// is a password or form-data option, which never report a found count. Example: only
        /// "passwords" checked with zero found still allows cleaning.
        /// </summary>
        public bool CanClean()
        {
            foreach (BrowserSection one in BrowserSections)
            {
                if (one.SectionVisibility == System.Windows.Visibility.Visible)
                {
                    foreach (BrowserOption option in one.BrowserOptions)
                    {
                        if (option.IsChecked)
                        {
                            if (option.FoundItemCount > 0 ||
                                option.Index == OptionIndex.PASSWORD ||
                                    option.Index == OptionIndex.FORMDATA)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <returns>If all the option of visible section is checked.</returns>
        public bool IsAllVisibleOptionChecked()
        {
            foreach (BrowserSection one in BrowserSections)
            {
                if (one.SectionVisibility == System.Windows.Visibility.Visible)
                {
                    foreach (BrowserOption option in one.BrowserOptions)
                    {
                        if (!option.IsChecked)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Restyles the current view for the overview layout: checkbox images hidden, fixed indents
        /// and normal weight for sections and options.
        /// </summary>
        public void SetForOverView()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (BrowserSection one in BrowserSections)
                {
                    one.CheckBoxAlignVisibility = System.Windows.Visibility.Collapsed;
                    // Display from X of image to X of header button.
                    one.CheckBoxMargin = new System.Windows.Thickness(33, 0, 5, 0);

                    one.NameFontWeight = System.Windows.FontWeights.Normal;

                    // For scanning, expander:
                    one.IsExpanded = true;

                    foreach (BrowserOption option in one.BrowserOptions)
                    {
                        option.CheckBoxAlignVisibility = System.Windows.Visibility.Collapsed;
                        option.CheckBoxMargin = new System.Windows.Thickness(60, 0, 5, 0);
                        option.NameFontWeight = System.Windows.FontWeights.Normal;
                    }
                }
            });
        }

        /// <summary>
        /// Private, so instances come only from WebFilesVM. Both views are built before Load,
        /// because Load iterates BrowserSections to set install and check state.
        /// </summary>
        private WebFilesViewModel()
        {
            State = UserTaskState.Waiting;
            IsCleanAllChecked = true;

            _progressPercent = 0;
            _progressPos = 0;
            _progressMax = 10000;
            SectionResultWebFilesForeground = "Red";
            // Separate collections give the overview and the web-file screen independent check
            // states.
            _browserSectionsOverView = CreateNewBrowserSections();
            _browserSectionsWebFile = CreateNewBrowserSections();
            BrowserSections = _browserSectionsWebFile;
            _thisVM = this;

            Load();
        }

        /// <summary>
        /// Removes the sink subscription when the instance is finalized.
        /// </summary>
        ~WebFilesViewModel()
        {
            Unload();
        }

        /// <summary>
        /// Activates the engine by its class ID and subscribes this object for callbacks. A failure
        /// is shown in a message box and leaves _oEngine null or the subscription absent.
        /// </summary>
        private void Load()
        {
            if (_initialized)
                return;

            State = UserTaskState.Waiting;

            try
            {
                Type oEngineType = Type.GetTypeFromCLSID(
                    new Guid("7B743654-EB0D-447F-9C11-4F2E38AF78EE"));
                _oEngine = (ICENGINELib.CookieCleaner)Activator.CreateInstance(oEngineType);

                // Registers this object as the IMXPSink; from here on the engine may call the sink
                // methods.
                Advise(_oEngine, this, typeof(ICENGINELib.IMXPSink).GUID, out _dwCookie);

                _initialized = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }

            // Only the view current at this point, the web-file view, gets its install and check
            // flags here.
            if (_oEngine != null)
            {
                foreach (BrowserSection one in BrowserSections)
                {
                    one.IsInstalled = (_oEngine.IsBrowserInstalled((uint)one.Index) != 0);
                    one.IsChecked = one.IsInstalled;
                }
            }
        }

        private void Unload()
        {
            if (_initialized)
            {
                Unadvise(_oEngine, typeof(ICENGINELib.IMXPSink).GUID, _dwCookie);
            }
        }

        /// <summary>
        /// Standard COM connection-point subscription: the engine's container finds the point for
        /// the sink interface GUID, and Advise returns the cookie needed for Unadvise.
        /// </summary>
        private static void Advise(object oEngine, object oSink, Guid guid, out int dwCookie)
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPointContainer cpc =
                oEngine as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
            System.Runtime.InteropServices.ComTypes.IConnectionPoint cp;
            cpc.FindConnectionPoint(ref guid, out cp);
            cp.Advise(oSink, out dwCookie);
        }

        private static void Unadvise(object oEngine, Guid guid, int dwCookie)
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPointContainer cpc =
                oEngine as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
            System.Runtime.InteropServices.ComTypes.IConnectionPoint cp;
            cpc.FindConnectionPoint(ref guid, out cp);
            cp.Unadvise(dwCookie);
        }

        /// <summary>
        /// Adds progressAdd on the calling thread, then sets the percentage on the UI thread.
        /// Example: scanning at 2500 of 10000 gives 25. Reaching or passing the maximum holds at 99
        /// until a call with done=true sets 100.
        /// </summary>
        private void UpdateProgress(ulong progressAdd, bool done = false)
        {
            _progressPos += progressAdd;

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (done)
                {
                    ProgressPercent = 100;
                }
                else if (_progressPos >= _progressMax)
                {
                    ProgressPercent = 99;
                }
                else
                {
                    // Integer division on ulong truncates before the result becomes a double: 1 of
                    // 3 items shows 33, not 33.3.
                    ProgressPercent = _progressPos * 100 / _progressMax;
                }
            });
        }

        /// <summary>
        /// Shows which browser and option is being worked on and moves the "scanning" marker. The
        /// option seen before is marked done once a different option is reported.
        /// </summary>
        private void UpdateScanningWhat(BrowserSection section, BrowserOption option, string detail)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ScanningSection = section.SectionName + " " + option.OptionName;
                ScanningDetail = detail;

                if (option.Index == OptionIndex.PASSWORD || option.Index == OptionIndex.FORMDATA)
                    option.ProgressStatus = WebFilesProgressStatus.Scan_Done;   // Show OK for password and form data at beginning.
                else
                    option.ProgressStatus = WebFilesProgressStatus.Scan_Scanning;

                // Same option reported again keeps its status; only a change of option closes the
                // previous one.
                if (_currentScanningOption == null)
                {
                    _currentScanningOption = option;
                }
                else if (_currentScanningOption != option)
                {
                    _currentScanningOption.ProgressStatus = WebFilesProgressStatus.Scan_Done;
                    _currentScanningOption = option;
                }
            });
        }

        /// <summary>
        /// Sums found items of every option in the section, checked or not.
        /// </summary>
        private ulong GetSectionItemCount(BrowserSection section)
        {
            ulong count = 0;
            foreach (BrowserOption option in section.BrowserOptions)
            {
                count += option.FoundItemCount;
            }
            return count;
        }

        /// <summary>
        /// Counts found items of checked options across all sections in the current view, including
        /// collapsed ones. OnCleanStart uses it as the cleaning progress maximum.
        /// </summary>
        private ulong GetTotalSelectedItem()
        {
            ulong count = 0;
            foreach (BrowserSection section in BrowserSections)
            {
                foreach (BrowserOption option in section.BrowserOptions)
                {
                    if (option.IsChecked)
                    {
                        count += option.FoundItemCount;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Builds the per-option result line from found values when scanning and fixed values when
        /// cleaning. Example: history with 12 found gives "12 Files Found". Cache with 5 cleaned
        /// files gives the formatted size, then "in 5 Files Cleaned".
        /// </summary>
        private string FormatResultText(bool isScan, BrowserOption option)
        {
            string strResult;

            string strFoundClean;
            if (isScan)
                strFoundClean = "Found";
            else
                strFoundClean = "Cleaned";

            ulong itemCount = 0;
            ulong itemSize = 0;
            if (isScan)
            {
                itemCount = option.FoundItemCount;
                itemSize = option.FoundItemSize;
            }
            else
            {
                itemCount = option.FixedItemCount;
                itemSize = option.FixedItemSize;
            }

            switch (option.Index)
            {
                case OptionIndex.HISTORY:
                    strResult = string.Format("{0} Files {1}", itemCount, strFoundClean);
                    break;
                case OptionIndex.CACHE:
                    strResult = string.Format("{0} in {1} Files {2}",
                        SOLLATRAUtilities.FormatBytes(itemSize), itemCount, strFoundClean);
                    break;
                case OptionIndex.COOKIE:
                    strResult = string.Format("{0} Items {1}",
                        itemCount, strFoundClean);
                    break;
                // Passwords and form data carry no count: an empty text after scanning and
                // "Deleted" after cleaning.
                default:
                    if (isScan)
                        strResult = "";
                    else
                        strResult = "Deleted";
                    break;
            }
            return strResult;
        }

        /// <summary>
        /// Clears found totals, initialises the engine with the Thread flag and sets Scan_Scanning.
        /// Scan calls Start after this, so the phase is set before any report arrives. Checked
        /// browsers are then sent to the engine.
        /// </summary>
        private void OnScanStart()
        {
            FoundCount = 0;
            FoundSize = 0;
            ((ICENGINELib.IMXRepair)_oEngine).Init(((uint)EngineFlag.Thread));

            ProgressStatus = WebFilesProgressStatus.Scan_Scanning;
            State = UserTaskState.Running;
            if (_taskEvent != null)
                _taskEvent(this, new TaskEventArgs(UserTaskState.Running));        //GUI

            SetScanOption();
            _currentScanningOption = null;
        }

        /// <summary>
        /// Runs from ProgressComplete during Scan_Scanning. It shows the clean checkboxes, forces
        /// 100%, and sets each option to Fix_Waiting.
        /// </summary>
        private void OnScanCompleted()
        {
            ProgressStatus = WebFilesProgressStatus.Scan_Done;

            CheckboxCleanAllVisiblity = System.Windows.Visibility.Visible;
            CheckboxCleanAllEnable = true;

            UpdateProgress(0, true);    // Make sure 100% progress is displayed.

            // Display closed sign and clean checkbox.
            foreach (BrowserSection section in BrowserSections)
            {
                section.ExpanderColumnWidth = ColumnWidth.ExpanderWidth;
                section.CheckBoxColumnWidth = ColumnWidth.ExpanderWidth;
                section.CheckBoxVisibility = System.Windows.Visibility.Visible;
                // The image of checkbox may be behind.
                section.CheckBoxAlignVisibility = System.Windows.Visibility.Visible;

                foreach (BrowserOption option in section.BrowserOptions)
                {
                    // Show difference from fixing in progress.
                    option.ProgressStatus = WebFilesProgressStatus.Fix_Waiting;

                    option.ExpanderColumnWidth = ColumnWidth.ExpanderWidth;
                    option.CheckBoxColumnWidth = ColumnWidth.ExpanderWidth;
                    option.CheckBoxVisibility = System.Windows.Visibility.Visible;
                    // Set default property whatever scanning begin or complete.
                    option.CheckBoxAlignVisibility = System.Windows.Visibility.Visible;
                }
            }

            if (_taskEvent != null)
                _taskEvent(this, new TaskEventArgs(UserTaskState.Finish));         //GUI

            // Ending in Fix_Waiting means a later ProgressComplete matches neither phase until
            // OnCleanStart sets Fix_Fixing.
            ProgressStatus = WebFilesProgressStatus.Fix_Waiting;
        }

        /// <summary>
        /// Sends the clean options, then switches the display into cleaning mode by hiding
        /// checkboxes and expander columns. Sets Fix_Fixing last before the Running event, so
        /// engine reports count as cleaning.
        /// </summary>
        private void OnCleanStart()
        {
            SetCleanOption();

            _progressPos = 0;
            _progressMax = GetTotalSelectedItem();
            // Guards the division in UpdateProgress. With no selected found items, for example
            // only passwords checked, the maximum becomes 1.
            if (_progressMax == 0)
                _progressMax = 1;
            ProgressPercent = 0;

            // Closed sign and checkbox.
            CheckboxCleanAllVisiblity = System.Windows.Visibility.Collapsed;
            ResultHeaderText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Clean_In_Progress");

            CleanedCount = 0;
            CleanedSize = 0;
            foreach (BrowserSection section in BrowserSections)
            {
                section.ExpanderColumnWidth = ColumnWidth.HideWidth;
                section.CheckBoxColumnWidth = ColumnWidth.HideWidth;
                // Visibility is another one for image.
                section.CheckBoxVisibility = System.Windows.Visibility.Collapsed;
                section.CheckBoxAlignVisibility = System.Windows.Visibility.Collapsed;

                foreach (BrowserOption option in section.BrowserOptions)
                {
                    option.ExpanderColumnWidth = ColumnWidth.HideWidth;
                    option.CheckBoxColumnWidth = ColumnWidth.HideWidth;
                    option.CheckBoxVisibility = System.Windows.Visibility.Collapsed;
                    option.CheckBoxAlignVisibility = System.Windows.Visibility.Collapsed;
                }
            }
            CheckboxCleanAllEnable = false;

            ButtonCleanText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Cleaning");
            EnableCleaning = false;
            SectionResultWebFilesForeground = "Green";
            ProgressStatus = WebFilesProgressStatus.Fix_Fixing;

            if (_taskEvent != null)
                _taskEvent(this, new TaskEventArgs(UserTaskState.Running));         //GUI
        }

        /// <summary>
        /// Runs from ProgressComplete during Fix_Fixing. Puts the guide texts and the cleaned count
        /// in place, and leaves every checkbox shown but disabled so the result cannot be
        /// re-edited.
        /// </summary>
        private void OnCleanCompleted()
        {
            ProgressStatus = WebFilesProgressStatus.Fix_Done;

            UpdateProgress(0, true);    // Make sure 100% progress is displayed.

            ResultHeaderText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Items");
            GuideTitleText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Congratulations");
            GuideDescriptionText = Properties.Resources.ResourceManager.GetString("IDS_WEB_ItemsCleaned");
            GuideResultCount = CleanedCount;

            // Clean completed successfully.
            // Closed sign and checkbox, clean all checkbox.
            foreach (BrowserSection section in BrowserSections)
            {
                section.ExpanderColumnWidth = ColumnWidth.ExpanderWidth;
                section.CheckBoxColumnWidth = ColumnWidth.ExpanderWidth;
                section.CheckBoxVisibility = System.Windows.Visibility.Visible;
                section.CheckBoxAlignVisibility = System.Windows.Visibility.Visible;
                // Disable if complete clean.
                section.IsCheckBoxEnabled = false;

                foreach (BrowserOption option in section.BrowserOptions)
                {
                    option.ExpanderColumnWidth = ColumnWidth.ExpanderWidth;
                    option.CheckBoxColumnWidth = ColumnWidth.ExpanderWidth;
                    option.CheckBoxVisibility = System.Windows.Visibility.Visible;
                    option.CheckBoxAlignVisibility = System.Windows.Visibility.Visible;
                    // Disable if complete clean.
                    option.IsCheckBoxEnabled = false;
                }
            }

            ButtonCleanVisiblity = System.Windows.Visibility.Hidden;
            TotalResultSeverity = "Success";
            if (_taskEvent != null)
                _taskEvent(this, new TaskEventArgs(UserTaskState.Finish));         //GUI
        }

        /// <summary>
        /// Sends one flag per section in the current view, 1 for checked and 0 for unchecked, using
        /// the browser index as the engine's key.
        /// </summary>
        private void SetScanOption()
        {
            foreach (BrowserSection one in BrowserSections)
            {
                _oEngine.SetScanOption((uint)(one.Index), (uint)(one.IsChecked ? 1 : 0));
            }
        }

        /// <summary>
        /// Sends a flag for every option of each visible section. Collapsed browsers receive no
        /// SetCleanOption call at all.
        /// </summary>
        private void SetCleanOption()
        {
            foreach (BrowserSection browser in BrowserSections)
            {
                if (browser.SectionVisibility == System.Windows.Visibility.Visible)
                {
                    foreach (BrowserOption option in browser.BrowserOptions)
                    {
                        _oEngine.SetCleanOption((uint)browser.Index, (uint)option.Index, (uint)(option.IsChecked ? 1 : 0));
                    }
                }
            }
        }

        /// <summary>
        /// _sections is IE, FireFox, Chrome.
        /// </summary>
        /// <param name="browserIndex"></param>
        /// <returns></returns>
        private BrowserSection GetSectionByIndex(BrowserIndex browserIndex)
        {
            foreach (BrowserSection one in BrowserSections)
            {
                if (one.Index == browserIndex)
                    return one;
            }

            return null;
        }

        /// <summary>
        /// The numeric values are exchanged with the engine as uints and decoded from callback
        /// data, so their order fixes the meaning. BROWSER_COUNT is the range limit used by the
        /// callbacks.
        /// </summary>
        public enum BrowserIndex
        {
            IE,
            FIREFOX,
            CHROME,
            OPERA,
            BROWSER_COUNT
        }

        /// <summary>
        /// Also used as the position in each section's BrowserOptions list. OPTION_COUNT is the
        /// range limit for decoded option numbers.
        /// </summary>
        public enum OptionIndex
        {
            HISTORY,
            CACHE,
            COOKIE,
            PASSWORD,
            FORMDATA,
            OPTION_COUNT
        }

        /// <summary>
        /// Pixel widths for the grid columns: 0 hides a column, 30 shows it.
        /// </summary>
        public enum ColumnWidth
        {
            HideWidth = 0,
            ExpanderWidth = 30,
            CheckBoxWidth = 30
        }

        /// <summary>
        /// Bit flags passed to the engine's Init. OnScanStart passes Thread.
        /// </summary>
        public enum EngineFlag
        {
            Default = 0x01,
            Thread = 0x02
        }

        /// <summary>
        /// Meaning of the high 16 bits of a progress report: whether lProgress is an item count or
        /// a byte size.
        /// </summary>
        private enum ProgressFlag
        {
            ItemCount,
            ItemSize
        }

        /// <summary>
        /// Creates a fresh list of the three supported browsers and takes its default collection
        /// view. Every option gets its section as UIParent so it can reach its parent.
        /// </summary>
        private ICollectionView CreateNewBrowserSections()
        {
            var sections = new List<BrowserSection>
            {
                new BrowserSection 
                {
                    SectionName = Properties.Resources.ResourceManager.GetString("IDS_WEB_Section_IE"),
                    SectionDescription = Properties.Resources.ResourceManager.GetString("IDS_WEB_Section_IE_Description"),
                    Index = BrowserIndex.IE
                },
                new BrowserSection
                {
                    SectionName = Properties.Resources.ResourceManager.GetString("IDS_WEB_Section_Firefox"),
                    SectionDescription = Properties.Resources.ResourceManager.GetString("IDS_WEB_Section_Firefox_Description"),
                    Index = BrowserIndex.FIREFOX
                },
                new BrowserSection
                {
                    SectionName = Properties.Resources.ResourceManager.GetString("IDS_WEB_Section_Chrome"),
                    SectionDescription = Properties.Resources.ResourceManager.GetString("IDS_WEB_Section_Chrome_Description"),
                    Index = BrowserIndex.CHROME
                }
            };
            ICollectionView view = CollectionViewSource.GetDefaultView(sections);
            foreach (BrowserSection oSection in view)
            {
                foreach (BrowserOption option in oSection.BrowserOptions)
                {
                    option.UIParent = oSection;
                }
            }

            return view;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the bound property name; it does nothing when no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region IUserTask
        public string TaskName { get { return "Internet Files Cleaner"; } }
        public string TaskDescription { get { return "Clean history, cache, and cookies of browsers."; } }

        private string _scanResultSummary;
        public string ScanResultSummary
        {
            get { return _scanResultSummary; }
            set { _scanResultSummary = value; OnPropertyChanged("ScanResultSummary"); }
        }

        private UserTaskState _state;
        /// <summary>
        /// The setter skips the notice when the value is unchanged.
        /// </summary>
        public UserTaskState State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                    return;
                _state = value;
                OnPropertyChanged("State");
            }
        }

        private ScanMode _taskScanMode;
        public ScanMode TaskScanMode { get { return _taskScanMode; } set { _taskScanMode = value; } }

        /// <summary>
        /// Resets to defaults and shows the overview view, on the UI thread.
        /// </summary>
        public void SetDefaultScanSetting()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ResetWebWM(true);
            });
        }

        /// <summary>
        /// Prepares the scan, then starts the engine, each on the UI thread. The engine's reports
        /// then arrive through the sink methods. If Start throws, the error is shown, the phase is
        /// ended and Canceled is raised instead of waiting for completion.
        /// </summary>
        public void Scan()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                OnScanStart();
            });

            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ((ICENGINELib.IMXRepair)_oEngine).Start();
                });
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.MessageBox.Show(ex.ToString());
                    ProgressStatus = WebFilesProgressStatus.Scan_Done;
                    State = UserTaskState.Canceled;
                    if (_taskEvent != null)
                        _taskEvent(this, new TaskEventArgs(UserTaskState.Canceled));
                });
            }
        }

        /// <summary>
        /// Cancels the engine, then tells listeners the task was canceled.
        /// </summary>
        public void StopScan()
        {
            Stop();

            if (_taskEvent != null)
                _taskEvent(this, new TaskEventArgs(UserTaskState.Canceled));
        }

        /// <summary>
        /// Backing delegate for TaskEvent; the handlers raise it directly and check it for null
        /// first.
        /// </summary>
        private TaskEventHandler _taskEvent;
        public event TaskEventHandler TaskEvent
        {
            add { _taskEvent += value; }
            remove { _taskEvent -= value; }
        }

        #region MixedAdvanced
        /// <summary>
        /// Item-level callbacks are only traced; the progress callbacks below carry all the data
        /// this view uses.
        /// </summary>
        void ICENGINELib.IMXPSink.ChangeItemData(uint hItem, uint dwMask, uint
            dwCheckboxState, uint dwBitFlags, uint dwIconIndex, uint
            dwPriority, string bsStr1, string bsStr2, string bsStr3)
        {
            System.Diagnostics.Trace.WriteLine("IMXPSink.ChangeItemData");
        }

        void ICENGINELib.IMXPSink.MessageNotify(uint uMessage, System.Array
            lpData)
        {
            System.Diagnostics.Trace.WriteLine("IMXPSink.MessageNotify");
        }

        void ICENGINELib.IMXPSink.NewItem(uint hNewItem, uint hItemParent, uint
            dwCheckboxState, uint dwBitFlags, uint dwIconIndex, uint
            dwPriority, string bsStr1, string bsStr2, string bsStr3)
        {
            System.Diagnostics.Trace.WriteLine("IMXPSink.NewItem");
        }

        /// <summary>
        /// The engine reports the end of a pass. The current phase picks scan or clean completion,
        /// and any other phase makes this a no-op.
        /// </summary>
        void ICENGINELib.IMXPSink.ProgressComplete(uint dwData)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ProgressStatus == WebFilesProgressStatus.Scan_Scanning)
                {
                    this.OnScanCompleted();
                }
                else if (ProgressStatus == WebFilesProgressStatus.Fix_Fixing)
                {
                    this.OnCleanCompleted();
                }
            });
        }

        /// <summary>
        /// dwFlags is read as a browser index. Example: 2 is CHROME, which marks that browser's
        /// history option as the one being scanned. Values outside the known browsers are ignored.
        /// </summary>
        void ICENGINELib.IMXPSink.ProgressReset(int iMaxProgress, uint dwFlags,
            string bsPrimaryTitle)
        {
            if (dwFlags < (uint)BrowserIndex.BROWSER_COUNT)
            {
                BrowserIndex browserIndex = (BrowserIndex)dwFlags;
                BrowserSection browserSection = GetSectionByIndex(browserIndex);
                if (browserSection == null)
                    return;
                OptionIndex optionIndex = OptionIndex.HISTORY;
                // Relies on BrowserOptions being ordered like OptionIndex, so position 0 is
                // history.
                BrowserOption browserOption = browserSection.BrowserOptions[(int)optionIndex];
                this.UpdateScanningWhat(browserSection, browserOption, null);
            }
        }

        /// <summary>
        /// Decodes dwData: the high 16 bits give count or size, the next 8 bits give the browser,
        /// and the low 8 bits give the option. Example: 0x00010203 is a size report for CHROME,
        /// PASSWORD. Only count reports advance the progress bar; size reports pass 0.
        /// </summary>
        void ICENGINELib.IMXPSink.ProgressUpdate(int lProgress, string
                    bsSubTitle, uint dwData)
        {
            ProgressFlag itemProgressFlag = (ProgressFlag)((dwData & 0xffff0000) >> 16);
            BrowserIndex browserIndex = (BrowserIndex)((dwData & 0x0000ff00) >> 8);
            OptionIndex optionIndex = (OptionIndex)(dwData & 0x000000ff);

            // Rejects values beyond the known enums before they are used as list positions.
            if (browserIndex >= BrowserIndex.BROWSER_COUNT ||
                optionIndex >= OptionIndex.OPTION_COUNT)
            {
                return;
            }

            BrowserSection section = GetSectionByIndex(browserIndex);
            if (section == null)
            {
                return;
            }

            ulong itemProgressCount = 0;
            ulong itemProgressSize = 0;

            if (itemProgressFlag == ProgressFlag.ItemCount)
            {
                itemProgressCount = (ulong)lProgress;
            }
            else if (itemProgressFlag == ProgressFlag.ItemSize)
            {
                itemProgressSize = (ulong)lProgress;
            }

            this.UpdateProgress(itemProgressCount);

            BrowserOption option = section.BrowserOptions[(int)optionIndex];

            // A report that arrives outside scanning or cleaning still moves _progressPos but
            // changes no totals.
            if (ProgressStatus == WebFilesProgressStatus.Scan_Scanning)
            {
                OnScanningProgressUpdate(bsSubTitle, section, option, itemProgressCount, itemProgressSize);
            }
            else if (ProgressStatus == WebFilesProgressStatus.Fix_Fixing)
            {
                OnCleaningProgressUpdate(bsSubTitle, section, option, itemProgressCount, itemProgressSize);
            }
        }

        /// <summary>
        /// Updates the "scanning" marker, then adds the report to the option's found values and the
        /// running totals. Refreshes the option and section text, using a resource text when the
        /// section has found nothing.
        /// </summary>
        private void OnScanningProgressUpdate(string bsSubTitle, BrowserSection section, BrowserOption option, ulong count, ulong size)
        {
            this.UpdateScanningWhat(section, option, bsSubTitle);

            Application.Current.Dispatcher.Invoke(() =>
            {
                option.FoundItemCount += count;
                option.FoundItemSize += size;
                FoundCount += count;
                FoundSize += size;
                option.OptionProblemFound = FormatResultText(true, option);
                ulong sectionItemCount = GetSectionItemCount(section);
                section.SectionProblemFound = string.Format("{0} Items", sectionItemCount);
                if(sectionItemCount==0)
                {
                    section.SectionProblemFound = Properties.Resources.IDS_WEB_NOSECTIONPROBLEM;
                }
                section.SectionProblemFoundNumber = GetSectionItemCount(section);
                ScanResultSummary = string.Format(Properties.Resources.IDS_TEXT_SCANRESULTSUMMARY_WEBFORMAT, SOLLATRAUtilities.FormatBytes(FoundSize), FoundCount);
            });
        }

        /// <summary>
        /// Any report for an option marks it done. The section turns done once all its options are
        /// done. Adds cleaned values to the totals and shows the option's icon. Reclaimed bytes are
        /// added to the current history record.
        /// </summary>
        private void OnCleaningProgressUpdate(string bsSubTitle, BrowserSection section, BrowserOption option, ulong count, ulong size)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                option.ProgressStatus = WebFilesProgressStatus.Fix_Done;
                if (IsAllOptionFixed(section))
                {
                    section.ProgressStatus = WebFilesProgressStatus.Fix_Done;
                }
                option.FixedItemCount += count;
                option.FixedItemSize += size;
                CleanedCount += count;
                CleanedSize += size;
                option.OptionProblemFound = FormatResultText(false, option);
                // Password and form-data options show the icon even with zero count and size,
                // since they never report either.
                if (count > 0 || size > 0 ||
                    option.Index == OptionIndex.PASSWORD ||
                    option.Index == OptionIndex.FORMDATA)
                {
                    option.ProblemIconVisibility = Visibility.Visible;
                }
                section.SectionProblemFoundForeground = "Green";
                option.ProblemFoundForeground = "Green";

                if (size > 0)
                {
                    MainViewModel.MainVM.CurrentHistory.AddSpaceSavedByWebFiles((long)size);
                }
            });
        }

        /// <summary>
        /// True when every option of the section reached Fix_Done; a section with no options gives
        /// true.
        /// </summary>
        private bool IsAllOptionFixed(BrowserSection section)
        {
            foreach (BrowserOption option in section.BrowserOptions)
            {
                if (option.ProgressStatus != WebFilesProgressStatus.Fix_Done)
                    return false;
            }
            return true;
        }

        void ICENGINELib.IMXPSink.QueryUser(uint dwType, uint dwFlags,
            string bsTitle, string bsText, out uint pdwResult)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
