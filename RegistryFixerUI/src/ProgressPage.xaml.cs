/*
 * Drives a registry scan-and-repair engine reached through COM, and shows its progress and results
 * in a WPF page. On load the page builds one or two section groups from the view model, registers
 * itself as the engine's event sink, then initializes, configures and starts the engine. Engine
 * callbacks arrive through the sink methods and are marshalled to the UI thread with the
 * Dispatcher. While scanning, new items collect in a flat list, and each section's counts are
 * refreshed as it finishes; the first completion callback turns the list into a section tree and
 * shows the results. Pressing Fix applies the selected items one at a time from a worker thread,
 * and each later completion callback advances the fix counters and the circular progress bar until
 * the done state and report writing take over.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Threading;
using REPAIRLib;
using System.Windows.Media.Animation;
using System.Windows.Data;
using RegistryFixerUI.Classes;
using RegistryFixer.Settings.UI;
using RegistryFixerUI.Properties;
using System.IO;
using System.Reflection;
using BELVIVEL.Common;
using BELVIVEL.Controls;
using ProgramAcceleratorUI.Classes;

namespace RegistryFixerUI
{
    /// <summary>
    /// Interaction logic for ProgressPage.xaml
    /// </summary>
    public partial class ProgressPage : PageFunction<Object>, IMXPSink
    {
        /// <summary>
        /// When true, IsFixedSuccessfully counts every applied item as fixed, whatever result code
        /// the engine reports, so failed items also raise the fixed counts.
        /// </summary>
        public static readonly bool AUTO_WHITELIST_ITEMS_THAT_FAIL = true;

        /// <summary>
        /// Must be assigned by the creator before the page loads, as ShowProtectKey does for a
        /// rescan page; OnLoaded, InitUI and most handlers read it.
        /// </summary>
        public ViewModel _vm;

        /// <summary>
        /// Section keys recorded during engine Init, one slot per section bit position; a section
        /// root item's first string is matched against these by prefix to find its section index.
        /// </summary>
        private readonly string[] _sectionKeys = new string[11];
        /// <summary>
        /// Every item reported after Init, in arrival order; the tree, the fix loop and the
        /// eligible-item counts are all derived from this flat list.
        /// </summary>
        private readonly List<RegistryItem> _registryItems = new List<RegistryItem>();
        /// <summary>
        /// Section root item for each section index, filled by ParseSectionRootItem; their children
        /// become the safe sections' SubItems.
        /// </summary>
        private readonly RegistryItem[] _sectionRootItems = new RegistryItem[11];
        /// <summary>
        /// State shown for a section: Waiting before it starts, Scaning while the engine reports it
        /// as current, Done once its counts are in.
        /// </summary>
        public enum ScanState
        {
            Waiting,
            Scaning,
            Done
        }
        /// <summary>
        /// Engine instance created in OnLoaded; _dwCookie keeps the connection-point cookie that
        /// OnUnloaded needs to detach the sink.
        /// </summary>
        private MXRegRepair _oEngine;
        private int _dwCookie;

        /// <summary>
        /// False while engine Init runs, so NewItem stores section keys instead of items; true
        /// afterwards.
        /// </summary>
        private bool _bAddItems;
        /// <summary>
        /// True until the first ProgressComplete; that callback ends the scan, and every later one
        /// is treated as the result of one applied fix.
        /// </summary>
        private bool _bScaning = true;
        /// <summary>
        /// Set by Stop or Skip; sink callbacks and the fix loop check it and stop doing work.
        /// </summary>
        private bool _bStopScan;
        private RegistryItem _rootItem;
        /// <summary>
        /// Index of the section the engine is currently scanning, -1 before the first;
        /// _lastScaningSectionIndex keeps the previous one so its counts can be refreshed when the
        /// next begins.
        /// </summary>
        private int _currentSectionIndex = -1;
        private int _lastScaningSectionIndex = -1;
        /// <summary>
        /// _appliedItemCount counts ProgressComplete callbacks during fixing, _fixedItemCount only
        /// those judged successful.
        /// </summary>
        private int _appliedItemCount;
        private int _fixedItemCount;
        /// <summary>
        /// Set just before each Apply so the completion callback can find which section to credit.
        /// </summary>
        private RegistryItem _currentFixingItem;
        private Border _internalBorder;
        /// <summary>
        /// Index 0 is always the safe group; index 1, present only in advanced mode, is the expert
        /// group. Several methods index these positions directly.
        /// </summary>
        private List<ViewModel.RegistryGroup> _groups = new List<ViewModel.RegistryGroup>();

        public ProgressPage()
        {
            InitializeComponent();
            DataContext = _vm;

            _bScaning = true;
            _bStopScan = false;
        }

        /// <summary>
        /// Order matters here: groups must exist before the scroll setup and any engine callback;
        /// the sink must be advised before Init so Init's section callbacks reach NewItem;
        /// preferences are set after Init and before Start.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitUI();

            // Normal mode wraps the list in its own inner scroll viewer; advanced mode uses the
            // page-level scroll bar instead.
            if (_vm.bCurrentToolModeIsNormal)
            {
                AddInternalScrollViewer();
            }
            else
            {
                ScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }

            _oEngine = new MXRegRepair();
            Advise(_oEngine, this, typeof(IMXPSink).GUID, out _dwCookie);

            // Callbacks made during Init are section descriptors, which NewItem routes into
            // _sectionKeys.
            _bAddItems = false;

            // add item callback won't been invoked until all items has been added
            _oEngine.Init((uint)RepairHandle.EF_PROCESS_ALL);

            // From here on NewItem treats callbacks as scan results.
            _bAddItems = true;

            SetPreference();

            _oEngine.Start();
            // All sections start as Waiting; the engine's first ProgressReset switches one of them
            // to Scaning.
            UpdateScaningStatus(ScanState.Waiting);
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches this page as sink using the cookie saved by Advise, so the engine stops
            // calling into the unloaded page.
            Unadvise(_oEngine, typeof(IMXPSink).GUID, _dwCookie);
        }

        #region IMXPSink members
        /// <summary>
        /// Finds the engine's connection point for the sink interface GUID and subscribes oSink;
        /// the returned cookie identifies this subscription for Unadvise.
        /// </summary>
        private static void Advise(object oEngine, object oSink, Guid guid, out int dwCookie)
        {
            var cpc = oEngine as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
            System.Runtime.InteropServices.ComTypes.IConnectionPoint cp;
            cpc.FindConnectionPoint(ref guid, out cp);
            cp.Advise(oSink, out dwCookie);
        }
        private static void Unadvise(object oEngine, Guid guid, int dwCookie)
        {
            var cpc = oEngine as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
            System.Runtime.InteropServices.ComTypes.IConnectionPoint cp;
            cpc.FindConnectionPoint(ref guid, out cp);
            cp.Unadvise(dwCookie);
        }

        public void ChangeItemData(UInt32 hItem, UInt32 dwMask, UInt32 dwCheckboxState, UInt32 dwBitFlags, UInt32 dwIconIndex, UInt32 dwPriority, string bsStr1, string bsStr2, string bsStr3)
        {
        }

        public void MessageNotify(UInt32 uMessage, Array lpData)
        {
        }

        /// <summary>
        /// Handles both phases of item reporting. During Init a section descriptor's handle is a
        /// single bit, so its base-2 log gives the section index: handle 8 gives index 3, and only
        /// indexes 0 to 10 are kept. After Init each item is built, filled in and appended on the
        /// UI thread, and the live problem total is shown again.
        /// </summary>
        public void NewItem(UInt32 hNewItem, UInt32 hItemParent, UInt32 dwCheckboxState, UInt32 dwBitFlags, UInt32 dwIconIndex, UInt32 dwPriority, string bsStr1, string bsStr2, string bsStr3)
        {
            if (_bStopScan)
            {
                return;
            }
            if (!_bAddItems)
            {
                int index = (int)Math.Log(hNewItem, 2);
                if (index >= 0 && index < 11)
                {
                    _sectionKeys[index] = bsStr1;
                }
            }
            else
            {
                // Invoke blocks the engine's calling thread until the item has been added on the
                // UI thread.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    RegistryItem item = new RegistryItem(-1, hNewItem, hItemParent, dwCheckboxState, dwBitFlags, dwIconIndex, dwPriority, bsStr1, bsStr2, bsStr3);

                    // Fills key path, name, file path and combo options from the engine before the
                    // item joins the list.
                    ParseItemData(ref item);

                    _registryItems.Add(item);

                    textProblemFound.Text = String.Format("{0}", GetTotalCountOfProblemFound());
                }));
            }
        }

        /// <summary>
        /// Fires once to end the scan and then once per applied item during fixing; _bScaning tells
        /// the two cases apart.
        /// </summary>
        public void ProgressComplete(UInt32 dwData)
        {
            if (_bStopScan)
            {
                return;
            }

            if (_bScaning)
            {
                _bScaning = false;

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    // The last scanned section gets no further ProgressReset, so its counts are
                    // refreshed here.
                    UpdateSectionProblemsCount(_currentSectionIndex);
                    // Builds the section tree before ShowTreeList reads section sub-items.
                    ItemListToTree();
                    UpdateScaningStatus(ScanState.Done);
                    this.ScanProgressBar.Value = this.ScanProgressBar.Maximum;
                    myCircularProgressBar.Percent = Double.NaN;
                    int totalCountOfProblemFound = GetTotalCountOfProblemFound();
                    Banner1.Visibility = Visibility.Collapsed;
                    ProgressBarPanel.Visibility = Visibility.Collapsed;
                    ScaningResultDescription.Visibility = Visibility.Collapsed;
                    // Fixing is offered only when at least one problem was found.
                    buttonFix.IsEnabled = ((totalCountOfProblemFound > 0) ? true : false);
                    ScanResultsHeaderPanel.Visibility = Visibility.Visible;
                    textTotalCountOfProblemFound.Text = String.Format("{0}", totalCountOfProblemFound);

                    if (_vm.bCurrentToolModeIsNormal)
                    {
                        textScanResultTitleDescription.Text = Properties.Resources.ResourceManager.GetString("IDS_NORMAL_SCAN_RESULT_TITLE_DESCRIPTION");
                        textScanResultListDescription.Text = Properties.Resources.ResourceManager.GetString("IDS_NORMAL_SCAN_RESULT_DESCRIPTION");
                        textScrollDownDescription.Visibility = Visibility.Hidden;
                        // In normal mode InitUI titled the single group as scan in progress; it is
                        // retitled for the results.
                        _groups[0].GroupHeader = Properties.Resources.ResourceManager.GetString("IDS_SAFE_LIST");
                    }
                    else
                    {
                        textScanResultTitleDescription.Text = Properties.Resources.ResourceManager.GetString("IDS_ADVANCED_SCAN_RESULT_TITLE_DESCRIPTION");
                        textScanResultListDescription.Text = Properties.Resources.ResourceManager.GetString("IDS_ADVANCED_SCAN_RESULT_DESCRIPTION");
                        textScrollDownDescription.Visibility = Visibility.Visible;
                    }
                    textScanResultListPanel.Visibility = Visibility.Visible;

                    if (_vm.bCurrentToolModeIsNormal)
                    {
                        // Sizes the inner list to the container less the same 30-unit caption and
                        // padding allowance used in OnClipBorderSizeChanged.
                        _internalBorder.Height = RegisterListContainer.Height - 30;
                        showButtonPanel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        showButtonPanel.Visibility = Visibility.Visible;
                    }

                    // With nothing to fix the page goes straight to the done state.
                    if (totalCountOfProblemFound == 0)
                    {
                        OnFixDone();
                    }
                    ShowTreeList(true);
                }));
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    // Every callback counts as applied; only those IsFixedSuccessfully accepts
                    // count as fixed.
                    _appliedItemCount += 1;
                    if (IsFixedSuccessfully(dwData))
                    {
                        _fixedItemCount += 1;
                    }

                    if (_currentFixingItem != null)
                    {
                        List<RegistrySection> registrySections;
                        // Safe items are credited in group 0 and all others in group 1; the item's
                        // sectionIndex must be a valid index into that group's section list.
                        if (ProblemLevel.Safe == _currentFixingItem.problemLevel)
                        {
                            registrySections = (List<RegistrySection>)_groups[0].RegistrySections.SourceCollection;
                        }
                        else
                        {
                            registrySections = (List<RegistrySection>)_groups[1].RegistrySections.SourceCollection;
                        }
                        RegistrySection section = registrySections[_currentFixingItem.sectionIndex];
                        if (IsFixedSuccessfully(dwData))
                        {
                            section.CountOfProblemFixed += 1;
                        }
                        UpdateFixingStatus(section);
                    }
                    int totalItemCount = GetTotalToBeFixedItemCount();
                    int totalDelayMilliseconds = 0;
                    // Fewer than 20 items spread a 3-second total over the items, otherwise 5
                    // seconds; e.g. 10 items give 300 ms each, 50 items give 100 ms each.
                    if (totalItemCount < GetMinFakeFixingItemCount())
                    {
                        totalDelayMilliseconds = 3000;
                    }
                    else
                    {
                        totalDelayMilliseconds = 5000;
                    }
                    ShowStepFixingProgress(totalDelayMilliseconds, totalItemCount, _appliedItemCount);
                    // Shows progress as applied over total, e.g. "4/10".
                    textFixingProgress.Text = String.Format("{0}/{1}", _appliedItemCount, totalItemCount);
                    
                }));
            }
        }

        /// <summary>
        /// Called when the engine moves to a new progress phase. The upper 16 bits of dwFlags carry
        /// the section bit; e.g. dwFlags 0x00040000 gives bit value 4 and section index 2. When a
        /// section bit is present, the new section is marked Scaning and the counts of the
        /// previously current section are fetched and shown.
        /// </summary>
        public void ProgressReset(int iMaxProgress, UInt32 dwFlags, string bsPrimaryTitle)
        {
            if (_bStopScan)
            {
                return;
            }
            // Captured before the UI-thread block changes _currentSectionIndex.
            _lastScaningSectionIndex = _currentSectionIndex;
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                textProgressPrimaryTitle.Text = bsPrimaryTitle;
                ScanProgressBar.Maximum = iMaxProgress;

                UInt32 sectionBitFlag = (dwFlags & 0xFFFF0000) >> 16;
                if (sectionBitFlag > 0)
                {
                    int index = GetSectionIndex(sectionBitFlag);
                    if (index >= 0)
                    {
                        _currentSectionIndex = index;
                        UpdateScaningStatus(_currentSectionIndex, ScanState.Scaning);
                    }
                    // Negative indexes are ignored, so the first reset, which has no previous
                    // section, refreshes nothing.
                    UpdateSectionProblemsCount(_lastScaningSectionIndex);
                }
            }));
        }

        public void ProgressUpdate(int lProgress, string bsSubTitle, UInt32 dwData)
        {
            if (_bStopScan)
            {
                return;
            }

            // SetProgress does its own marshalling to the UI thread.
            SetProgress(lProgress, bsSubTitle);
        }

        public void QueryUser(UInt32 dwType, UInt32 dwFlags, string bsTitle, string bsText, out UInt32 pdwResult)
        {
            // Every engine question is answered with 0 and nothing is shown to the user.
            pdwResult = 0;
        }
        #endregion

        /// <summary>
        /// Asks the engine for one section's safe and expert problem counts and writes them into
        /// the matching section of group 0 and, in advanced mode, of group 1. If the engine call
        /// throws, both counts stay 0. The section is then marked Done and the page total is
        /// recomputed from all groups.
        /// </summary>
        private void UpdateSectionProblemsCount(int sectionIndex)
        {
            if (sectionIndex >= 0)
            {
                List<RegistrySection> registrySections = (List<RegistrySection>)_groups[0].RegistrySections.SourceCollection;
                if (sectionIndex < registrySections.Count)
                {
                    uint dwSafeProblemCount = 0;
                    uint dwExpertProblemCount = 0;
                    try
                    {
                        _oEngine.GetProblemCount((uint)sectionIndex, out dwSafeProblemCount, out dwExpertProblemCount);
                    }
                    catch (Exception)
                    {
                    }
                    RegistrySection currentSection = registrySections[sectionIndex];
                    currentSection.CountOfProblemFound = (int)dwSafeProblemCount;

                    if (_groups.Count > 1)
                    {
                        List<RegistrySection> registrySectionsExpert = (List<RegistrySection>)_groups[1].RegistrySections.SourceCollection;
                        RegistrySection currentSectionExpert = registrySectionsExpert[sectionIndex];
                        currentSectionExpert.CountOfProblemFound = (int)dwExpertProblemCount;
                    }
                }
                UpdateScaningStatus(sectionIndex, ScanState.Done);
                textProblemFound.Text = String.Format("{0}", GetTotalCountOfProblemFound());
            }
        }

        /// <summary>
        /// Copies the engine's handle info into the item and collects its combo options as parallel
        /// text and handle lists, each created on first use. An item with options preselects the
        /// first option's handle; one without gets 0, so GetToBeFixedItemHandle falls back to the
        /// item's own handle.
        /// </summary>
        private void ParseItemData(ref RegistryItem item)
        {
            string bsKeyPath;
            string bsItemName;
            string bsFilePath;
            string bsComment;
            _oEngine.GetHandleInfo(item.hItem, out bsKeyPath, out bsItemName, out bsFilePath, out bsComment);
            item.KeyPath = bsKeyPath;
            item.ItemName = bsItemName;
            item.FilePath = bsFilePath;

            uint nCount;
            _oEngine.GetComboInfo(item.hItem, out nCount);
            for (uint i = 0; i < nCount; i++)
            {
                string ms;
                uint hItem;
                _oEngine.GetComboItem(item.hItem, i, out ms, out hItem);

                if (item.ComboItemTextCollection == null)
                {
                    item.ComboItemTextCollection = new List<String>();
                }
                item.ComboItemTextCollection.Add(ms);

                if (item.ComboItemHandleCollection == null)
                {
                    item.ComboItemHandleCollection = new List<UInt32>();
                }
                item.ComboItemHandleCollection.Add(hItem);
            }
            if (nCount > 0)//this items has a combo box.
            {
                item.ComboBoxVisibility = Visibility.Visible;
                item.ComboItemHandleSelected = item.ComboItemHandleCollection[0];
            }
            else
            {
                item.ComboBoxVisibility = Visibility.Collapsed;
                item.ComboItemHandleSelected = 0;
            }
        }

        /// <summary>
        /// Sets the stop flag first so callbacks arriving during Cancel are ignored, then leaves
        /// for a fresh main page.
        /// </summary>
        private void ButtonStopChecked(object sender, RoutedEventArgs e)
        {
            _bStopScan = true;
            buttonStop.IsEnabled = false;
            _oEngine.Cancel();
            buttonStop.IsEnabled = true;
            MainPage mainPage = new MainPage();
            this.NavigationService.Navigate(mainPage);
        }

        /// <summary>
        /// When the expired-state command can execute, it runs in place of fixing. Otherwise the
        /// button and progress text switch to fixing mode, the result tree is collapsed, and the
        /// fix loop starts on a worker thread so the UI can redraw between items.
        /// </summary>
        private void ButtonFixChecked(object sender, RoutedEventArgs e)
        {
            if (Commands.ExpiredMessage.CanExecute(null, this))
            {
                Commands.ExpiredMessage.Execute(null, this);
                return;
            }

            _appliedItemCount = 0;
            myCircularProgressBar.Percent = 0;
            buttonFix.Content = Properties.Resources.ResourceManager.GetString("IDS_FIXING");
            buttonFix.IsEnabled = false;
            buttonFix.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            // The total shown here is counted from the selection before ShowTreeList clears
            // section SubItems.
            textFixingProgress.Text = String.Format("{0}/{1}", 0, GetTotalToBeFixedItemCount());
            textFixingProgress.Visibility = Visibility.Visible;
            showButtonPanel.Visibility = Visibility.Collapsed;
            
            ShowTreeList(false);
            ScrollView.ScrollToTop();
            
            Thread thread = new Thread(Fix);
            thread.Start();
        }

        /// <summary>
        /// Runs on the worker thread started by ButtonFixChecked. Each eligible item is applied on
        /// the UI thread through a blocking Dispatcher.Invoke, one at a time in list order, and
        /// _currentFixingItem is set first so ProgressComplete can credit the right section. Once
        /// _bStopScan is set no further item is applied and the done state is skipped.
        /// </summary>
        private void Fix()
        {
            MxLogger.LogStart();
            foreach (RegistryItem ri in _registryItems)
            {
                Action action = null;
                uint handle = GetToBeFixedItemHandle(ri);
                // Ineligible items, and every item reached after a stop, are passed over without a
                // UI call.
                if (handle != 0 && !_bStopScan)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, action = delegate
                    {
                        try
                        {
                            _currentFixingItem = ri;
                            _oEngine.Apply(handle);
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
            }
            MxLogger.LogFinish();
            if (!_bStopScan)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    // stop a while for touch user eyes
                    System.Threading.Thread.Sleep(500);
                    OnFixDone();
                }));
            }
        }

        /// <summary>
        /// Must call this function in ui thread.
        /// </summary>
        private void OnFixDone()
        {
            myCircularProgressBar.Percent = 100;
            textFixingProgress.Visibility = Visibility.Hidden;
            textFixingProgress.Text = "";
            buttonFix.Visibility = Visibility.Collapsed;

            Callout1.Severity = Severity.MoreInfo;
            // Picks the congratulation text when problems were found and the no-problems text
            // otherwise; both are formatted with the fixed count.
            int totalCountOfProblemFound = GetTotalCountOfProblemFound();
            textScanReslutHeaderCountPanel.Visibility = Visibility.Collapsed;
            textCongratulationPanel.Visibility = Visibility.Visible;
            String congratulationStringFormat = totalCountOfProblemFound > 0 ?
                Properties.Resources.ResourceManager.GetString("IDS_CONGRATULATION_STRING_FORMAT") :
                Properties.Resources.ResourceManager.GetString("IDS_NO_PROBLEMS_STRING_FORMAT");
            textCongratulationDescription.Text = String.Format(congratulationStringFormat, _fixedItemCount);
            // Only sections that had problems switch to the fixed display; clean sections keep
            // their scan result.
            foreach (ViewModel.RegistryGroup rg in _groups)
            {
                foreach (RegistrySection rs in rg.RegistrySections)
                {
                    if (rs.CountOfProblemFound > 0)
                    {
                        UpdateFixingStatus(rs);
                    }
                }
            }

            // Leaves only Done/Read-more and Help on the wizard bar.
            myWizardBar.Show = BUTTONS.DONE_READMORE | BUTTONS.HELP;
            myWizardBar.Enable = BUTTONS.DONE_READMORE | BUTTONS.HELP;
        }

        /// <summary>
        /// Normal mode has no tree to show. In advanced mode, show true reveals the select-all and
        /// review links, plus expanders and check boxes for sections with problems. show false,
        /// used when fixing starts, hides them; a section stays visible only if it still has items
        /// to fix, and its SubItems list is dropped, while every other section is hidden.
        /// </summary>
        private void ShowTreeList(bool show)
        {
            if (_vm.bCurrentToolModeIsNormal)
            {
                return;
            }

            foreach (ViewModel.RegistryGroup group in _groups)
            {
                ProblemLevel problemLevel = group.ProblemLevel;
                switch (problemLevel)
                {
                    case ProblemLevel.Safe:
                        group.IsSelectAllVisible = show;
                        break;
                    case ProblemLevel.Expert:
                        group.IsReviewProblemsVisible = show;
                        break;
                    default:
                        break;
                }
                List<RegistrySection> registrySections = (List<RegistrySection>)group.RegistrySections.SourceCollection;
                foreach (RegistrySection r in registrySections)
                {
                    r.IsExpanderVisible = show;
                    r.IsCheckBoxVisible = show;
                    // Expander and check box get the visible state only for sections with problems
                    // while showing.
                    if (r.CountOfProblemFound > 0 && show != false)
                    {
                        r.HasExpanderChildren = Visibility.Visible;
                        r.CheckBoxVisibility = Visibility.Visible;
                    }
                    else
                    {
                        r.HasExpanderChildren = Visibility.Hidden;
                        r.CheckBoxVisibility = Visibility.Hidden;
                    }
                    if (!show)
                    {
                        if (r.CountOfProblemFound > 0 && GetToBeFixedItemCount(r.SubItems) > 0)
                        {
                            r.SubItems = null;
                        }
                        else
                        {
                            r.IsSectionVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the engine handle to apply for an item, or 0 when it must be skipped. Only
        /// selected leaf items that are neither the root nor a section root qualify, and a chosen
        /// combo option's handle takes precedence over the item's own handle.
        /// </summary>
        private uint GetToBeFixedItemHandle(RegistryItem ri)
        {
            uint handle = 0;
            if (ri.IsSelected && ri.SubItems == null && !IsRootItem(ri) && !IsSectionRootItem(ri))
            {
                if (ri.ComboItemHandleSelected != 0)
                {
                    handle = ri.ComboItemHandleSelected;
                }
                else
                {
                    handle = ri.hItem;
                }
            }
            return handle;
        }

        /// <summary>
        /// In normal mode the total is the found-problem sum across sections; in advanced mode it
        /// counts the items in the flat list that GetToBeFixedItemHandle would apply.
        /// </summary>
        private int GetTotalToBeFixedItemCount()
        {
            int totalItemCount = 0;
            if (_vm.bCurrentToolModeIsNormal)
            {
                totalItemCount = GetTotalCountOfProblemFound();
            }
            else
            {
                foreach (RegistryItem ri in _registryItems)
                {
                    uint handle = GetToBeFixedItemHandle(ri);
                    if (handle != 0)
                    {
                        totalItemCount += 1;
                    }
                }
            }

            return totalItemCount;
        }

        /// <summary>
        /// Counts eligible items in a sub-tree, recursing into each item's own SubItems; a null or
        /// empty collection counts 0.
        /// </summary>
        private int GetToBeFixedItemCount(ObservableCollection<RegistryItem> subItems)
        {
            int totalItemCount = 0;
            if (subItems != null && subItems.Count > 0)
            {
                foreach (RegistryItem ri in subItems)
                {
                    uint handle = GetToBeFixedItemHandle(ri);
                    if (handle != 0)
                    {
                        totalItemCount += 1;
                    }
                    totalItemCount += GetToBeFixedItemCount(ri.SubItems);
                }
            }

            return totalItemCount;
        }

        /// <summary>
        /// Item-count threshold below which ProgressComplete uses the shorter total fixing delay.
        /// </summary>
        private int GetMinFakeFixingItemCount()
        {
            return 20;
        }

        /// <summary>
        /// Moves the circular bar and pauses once per item. Example: 3000 ms over 10 items waits
        /// 300 ms; the 4th item shows 4*100/10 = 40 percent and the 10th shows 100. A zero or
        /// negative total returns early, before any division.
        /// </summary>
        private void ShowStepFixingProgress(int totalDelayMilliseconds, int totalItemCount, int itemFixingIndex)
        {
            if (totalItemCount <= 0)
            {
                return;
            }
            int delayPerItem = totalDelayMilliseconds / totalItemCount;
            myCircularProgressBar.Percent = (itemFixingIndex >= totalItemCount) ? 100 : (itemFixingIndex * 100) / totalItemCount;
            Thread.Sleep(delayPerItem);
        }

        /// <summary>
        /// Help picks the scan-in-progress topic while scanning and the current mode's result-page
        /// topic afterwards. Skip sets the stop flag and cancels the engine before finishing;
        /// Done/Read-more writes the report and resets the engine first.
        /// </summary>
        private void OnWizardButton(object sender, RoutedEventArgs e)
        {
            WizardButtonEventArgs args = e as WizardButtonEventArgs;
            switch (args.Button)
            {
                case BUTTONS.HELP:
                    int defaultHelpID = (int)HELP.SCAN_IN_PROGRESS;
                    int expertHelpID = (int)HELP.NORMAL_SCAN_RESULT_PAGE;
                    if (!_vm.bCurrentToolModeIsNormal)
                    {
                        expertHelpID = (int)HELP.EXPERT_SCAN_RESULT_PAGE;
                    }
                    int helpId = _bScaning ? defaultHelpID : expertHelpID;
                    Commands.Help.Execute(helpId, this);
                    break;
                case BUTTONS.SKIP:
                    _bStopScan = true;
                    _oEngine.Cancel();
                    Commands.Done.Execute(null, this);
                    break;
                case BUTTONS.DONE_READMORE:
                    WriteReport();
                    _oEngine.Reset();
                    Commands.Done.Execute(null, this);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Strips inline formatting codes from the engine summary, turns the tab code into a period
        /// plus spaces and the indent sequence into spaces, then has the engine write the text as
        /// an HTML report with the listed options.
        /// </summary>
        private void WriteReport()
        {
            string bsThisSummary;
            _oEngine.GetSummary(out bsThisSummary);

            bsThisSummary = bsThisSummary.Replace(@"\F0", "");
            bsThisSummary = bsThisSummary.Replace(@"\P3", "");
            bsThisSummary = bsThisSummary.Replace(@"\C9", "");
            bsThisSummary = bsThisSummary.Replace(@"\B1", "");
            bsThisSummary = bsThisSummary.Replace(@"\T", @".    ");
            bsThisSummary = bsThisSummary.Replace(@"\B0", "");
            bsThisSummary = bsThisSummary.Replace(@"\CD", "");
            bsThisSummary = bsThisSummary.Replace(@"\R\li630\fi-270\R", "    ");
            _oEngine.WriteSummary((uint)FILELOC.FILE_HTML, (uint)(GENREPORT.GR_FILE | GENREPORT.GR_SHOWFILE | GENREPORT.GR_PAUSE | GENREPORT.GR_SSCART | GENREPORT.GR_WSCART | GENREPORT.GR_PARKWINDOW), Properties.Resources.ResourceManager.GetString("IDS_TOOLTITLE"), (int)ACTIVATE.ACTIVATE_ALL, 0, Properties.Resources.ResourceManager.GetString("IDS_COMPLETED"), bsThisSummary, 0);
        }

        /// <summary>
        /// Applies one state to every section index in the view model's list, across all groups.
        /// </summary>
        private void UpdateScaningStatus(ScanState ss)
        {
            List<RegistrySection> registrySections = (List<RegistrySection>)_vm.RegistrySections.SourceCollection;
            for (int i = 0, count = registrySections.Count; i < count; i++)
            {
                UpdateScaningStatus(i, ss);
            }
        }

        /// <summary>
        /// Sections at the same index in the safe and expert groups are updated together; indexes
        /// past a group's end are skipped.
        /// </summary>
        private void UpdateScaningStatus(int sectionIndex, ScanState ss)
        {
            foreach (ViewModel.RegistryGroup group in _groups)
            {
                List<RegistrySection> registrySections = (List<RegistrySection>)group.RegistrySections.SourceCollection;
                if (sectionIndex < registrySections.Count)
                {
                    RegistrySection currentSection = registrySections[sectionIndex];
                    UpdateScaningStatus(currentSection, currentSection.CountOfProblemFound, ss);
                }
            }
        }

        /// <summary>
        /// Re-applies the section's current count and shows the status panel only while scanning.
        /// With zero problems, Done shows the check mark with a "0" count and other states hide
        /// icon and text, all in green. A positive count shows the warning icon and a red count in
        /// any state.
        /// </summary>
        private void UpdateScaningStatus(RegistrySection rs, int countOfProblemFound, ScanState ss)
        {
            rs.CountOfProblemFound = countOfProblemFound;
            rs.IsCheckBoxVisible = false; // at the process scan result page, hide checkbox for every section.
            rs.SectionScanStatusPanelVisibility = _bScaning ? Visibility.Visible : Visibility.Hidden;
            switch (ss)
            {
                case ScanState.Waiting:
                    rs.SectionProblemFoundIconVisibility = Visibility.Hidden;
                    rs.SectionScanStatus = Properties.Resources.ResourceManager.GetString("IDS_STATUS_WAITING");
                    break;
                case ScanState.Scaning:
                    rs.SectionProblemFoundIconVisibility = Visibility.Hidden;
                    rs.SectionScanStatus = Properties.Resources.ResourceManager.GetString("IDS_STATUS_SCANING");
                    break;
                case ScanState.Done:
                    rs.SectionProblemFoundIconVisibility = Visibility.Visible;
                    rs.SectionScanStatus = Properties.Resources.ResourceManager.GetString("IDS_STATUS_DONE");
                    break;
            }
            if (0 == rs.CountOfProblemFound)
            {
                if (ss == ScanState.Done)
                {
                    rs.SectionProblemFoundIcon = "/RegistryFixerUI;component/Resources/CheckMark.png";
                    rs.SectionProblemFound = String.Format("{0} {1}", rs.CountOfProblemFound, Properties.Resources.ResourceManager.GetString("IDS_PROBLEMS_FOUND"));
                    rs.SectionProblemFoundIconVisibility = Visibility.Visible;
                }
                else
                {
                    rs.SectionProblemFoundIcon = "/RegistryFixerUI;component/Resources/CheckMark.png";
                    rs.SectionProblemFoundIconVisibility = Visibility.Hidden;
                    rs.SectionProblemFound = "";
                }
                rs.SectionProblemFoundForeground = "Green";
            }
            else if (rs.CountOfProblemFound > 0)
            {
                rs.SectionProblemFoundIcon = "/RegistryFixerUI;component/Resources/Warning.png";
                rs.SectionProblemFound = String.Format("{0} {1}", rs.CountOfProblemFound, Properties.Resources.ResourceManager.GetString("IDS_PROBLEMS_FOUND"));
                rs.SectionProblemFoundForeground = "Red";
                rs.SectionProblemFoundIconVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// After fixing, the section shows its fixed count in green with the check mark, replacing
        /// the found count.
        /// </summary>
        private void UpdateFixingStatus(RegistrySection rs)
        {
            rs.SectionProblemFoundIcon = "/RegistryFixerUI;component/Resources/CheckMark.png";
            rs.SectionProblemFound = String.Format("{0} {1}", rs.CountOfProblemFixed, Properties.Resources.ResourceManager.GetString("IDS_PROBLEMS_FIXED"));
            rs.SectionProblemFoundForeground = "Green";
            rs.SectionProblemFoundIconVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns the position of the highest set bit, or -1 for 0. Example: 8 shifts to 4, 2, 1
        /// and 0 while the index climbs from -1 to 3.
        /// </summary>
        private int GetSectionIndex(uint dwBitFlags)
        {
            int index = -1;
            UInt32 dw = dwBitFlags;
            while (dw > 0)
            {
                dw >>= 1;
                index += 1;
            }

            return index;
        }

        /// <summary>
        /// Sums found counts over both groups, so a section's safe and expert problems both count.
        /// </summary>
        private int GetTotalCountOfProblemFound()
        {
            int totalCountOfProblemFound = 0;
            foreach (ViewModel.RegistryGroup rg in _groups)
            {
                foreach (RegistrySection rs in rg.RegistrySections)
                {
                    totalCountOfProblemFound += rs.CountOfProblemFound;
                }
            }
            return totalCountOfProblemFound;
        }

        /// <summary>
        /// Resets every view-model section for a new scan: visible only if checked, counts zeroed,
        /// old items dropped. The safe group wraps the view model's own section view, so its
        /// sections are the shared objects. The expert group, added only in advanced mode, holds
        /// clones in the same order, which keeps section indexes aligned between the groups.
        /// </summary>
        private void InitUI()
        {
            foreach (RegistrySection rs in _vm.RegistrySections)
            {
                rs.IsSectionVisible = rs.IsChecked;
                rs.CountOfProblemFound = 0;
                rs.CountOfProblemFixed = 0;
                if (rs.SubItems != null)
                {
                    rs.SubItems.Clear();
                    rs.SubItems = null;
                }
            }
            ViewModel.RegistryGroup group = new ViewModel.RegistryGroup();
            if (_vm.bCurrentToolModeIsNormal)
            {
                group.GroupHeader = Properties.Resources.ResourceManager.GetString("IDS_SCANINPROGRESS");
            }
            else
            {
                group.GroupHeader = Properties.Resources.ResourceManager.GetString("IDS_SAFE_LIST");
            }
            group.ProblemLevel = ProblemLevel.Safe;
            group.RegistrySections = _vm.RegistrySections;
            group.IsSelectAllVisible = false;
            group.IsReviewProblemsVisible = false;
            _groups.Add(group);

            if (!_vm.bCurrentToolModeIsNormal)
            {
                group = new ViewModel.RegistryGroup();
                group.GroupHeader = Properties.Resources.ResourceManager.GetString("IDS_EXPERT_LIST");
                group.ProblemLevel = ProblemLevel.Expert;
                List<RegistrySection> rss = new List<RegistrySection>();
                foreach (RegistrySection r in _vm.RegistrySections)
                {
                    RegistrySection rs = r.Clone();
                    // Expert entries start unchecked whatever the user chose for the safe
                    // sections.
                    rs.IsChecked = false;
                    rss.Add(rs);
                }
                group.RegistrySections = CollectionViewSource.GetDefaultView(rss);
                group.IsSelectAllVisible = false;
                group.IsReviewProblemsVisible = false;
                _groups.Add(group);
            }

            // The list binds directly to the group list, so groups must exist before any template
            // lookup such as AddInternalScrollViewer.
            RegList.DataContext = _groups;

            textProblemFound.Text = String.Format("{0}", GetTotalCountOfProblemFound());
            myCircularProgressBar.Percent = 0;
        }

        /// <summary>
        /// Builds the engine preference mask: one bit per section at its SectionIndex, for all
        /// sections in normal mode but only checked ones in advanced mode, plus bit 31 in advanced
        /// mode. E.g. advanced mode with sections 0 and 2 checked gives 0x80000005. The settings
        /// are saved once set.
        /// </summary>
        private void SetPreference()
        {
            uint dwFlags = 0;
            foreach (RegistrySection rs in _vm.RegistrySections)
            {
                if (_vm.bCurrentToolModeIsNormal || (!_vm.bCurrentToolModeIsNormal && rs.IsChecked))
                {
                    dwFlags |= 1u << (int)rs.SectionIndex;
                }
            }
            if (!_vm.bCurrentToolModeIsNormal)
            {
                dwFlags |= 1u << 31;
            }
            _oEngine.SetPreference(dwFlags, (uint)HOISTCONTROLBITS1.HC1_WININPLACEUPGRADE);
            _oEngine.SaveSettings();
        }

        /// <summary>
        /// Checks every section in the clicked link's group and selects every item with that
        /// group's problem level.
        /// </summary>
        private void OnSelectAll(object sender, MouseButtonEventArgs e)
        {
            ViewModel.RegistryGroup group = ((TextBlock)sender).DataContext as ViewModel.RegistryGroup;
            if (group != null)
            {
                foreach (RegistrySection r in group.RegistrySections)
                {
                    r.IsChecked = true;
                }
            }
            foreach (RegistryItem r in _registryItems)
            {
                if (r.problemLevel == group.ProblemLevel)
                {
                    r.IsSelected = true;
                }
            }
        }

        #region Progress Methods
        /// <summary>
        /// Only moves the linear bar forward and maps it to the circular percent; e.g. Maximum 200
        /// and progress 50 give 25. Reaching or passing the maximum shows 99, and a computed
        /// percent of 0 leaves the circular bar unchanged.
        /// </summary>
        private void SetProgress(int lProgress, string bsSubTitle)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                if (bsSubTitle != null)
                {
                    textProgressSubTitle.Text = bsSubTitle;
                }
                int oldPercent = 0;
                if (lProgress >= ScanProgressBar.Maximum)
                {
                    ScanProgressBar.Value = ScanProgressBar.Maximum;
                    oldPercent = 99;
                }
                else if (lProgress > ScanProgressBar.Value)
                {
                    ScanProgressBar.Value = lProgress;
                    oldPercent = (int)(ScanProgressBar.Value * 100 / ScanProgressBar.Maximum);
                }
                if (oldPercent > 0)
                {
                    myCircularProgressBar.Percent = oldPercent;
                }
            }));
        }

        /// <summary>
        /// This order is required: the root must be known before section roots can be recognised,
        /// section roots carry the indexes that UpdateItemSectionIndex spreads to descendants, and
        /// the tree needs those indexes.
        /// </summary>
        private void ItemListToTree()
        {
            ParseRootItem();
            ParseSectionRootItem();
            UpdateItemSectionIndex();
            UpdateSectionTree();
        }
        #endregion

        #region Data Binding
        /// <summary>
        /// Expert items with a parent are attached flat under the expert section at their section
        /// index, when an expert group exists. Every other item with a parent collects each safe
        /// item that is its child, which nests the safe items. Finally each safe section takes the
        /// children of its section root item as SubItems, and their UI parent is set to the
        /// section.
        /// </summary>
        private void UpdateSectionTree()
        {
            foreach (RegistryItem ri in _registryItems)
            {
                if (ri.hParentItem != 0)
                {
                    if (ri.problemLevel == ProblemLevel.Expert)
                    {
                        if (_groups.Count > 1)
                        {
                            List<RegistrySection> registrySections = (List<RegistrySection>)_groups[1].RegistrySections.SourceCollection;
                            RegistrySection rs = registrySections[ri.sectionIndex];
                            if (rs.SubItems == null)
                            {
                                rs.SubItems = new ObservableCollection<RegistryItem>();
                            }
                            rs.SubItems.Add(ri);
                            ri.SetUIParent(rs, rs.IsChecked);
                        }
                    }
                    else
                    {
                        foreach (RegistryItem cri in _registryItems)
                        {
                            if (ProblemLevel.Safe == cri.problemLevel && cri.IsChildOf(ri))
                            {
                                if (ri.SubItems == null)
                                {
                                    ri.SubItems = new ObservableCollection<RegistryItem>();
                                }
                                ri.SubItems.Add(cri);
                                cri.SetUIParent(ri, ri.IsSelected);
                            }

                        }
                    }
                }
            }

            List<RegistrySection> registrySectionsRef = (List<RegistrySection>)_vm.RegistrySections.SourceCollection;
            for (int i = 0; i < registrySectionsRef.Count; i++)
            {
                RegistrySection bs = registrySectionsRef[i];
                if (_sectionRootItems[i] != null)
                {
                    bs.SubItems = _sectionRootItems[i].SubItems;
                    if (bs.SubItems != null)
                    {
                        foreach (RegistryItem ri in bs.SubItems)
                        {
                            ri.SetUIParent(bs, bs.IsChecked);
                        }
                    }
                }
            }
        }

        #endregion

        #region Tree Helper Methods
        /// <summary>
        /// The first item whose parent handle is 0 becomes the root; later ones are ignored.
        /// </summary>
        private bool ParseRootItem()
        {
            foreach (RegistryItem item in _registryItems)
            {
                if (IsRootItem(item))
                {
                    _rootItem = item;
                    return true;
                }
            }
            return false;
        }

        private void ParseSectionRootItem()
        {
            foreach (RegistryItem item in _registryItems)
            {
                if (IsSectionRootItem(item))
                {
                    ParseSectionRootItem(item);
                }
            }
        }

        /// <summary>
        /// Assigns the section index found by prefix match and records the item in
        /// _sectionRootItems under that index.
        /// </summary>
        private void ParseSectionRootItem(RegistryItem sectionRootItem)
        {
            string sectionKey = sectionRootItem.str1;
            int sectionIndex = ParseSectionIndex(sectionKey);
            sectionRootItem.sectionIndex = sectionIndex;
            _sectionRootItems[sectionIndex] = sectionRootItem;
        }

        /// <summary>
        /// Compares against the recorded keys in index order, ignoring case; the first key that is
        /// a prefix of the item's string wins, and no match gives -1.
        /// </summary>
        private int ParseSectionIndex(string sectionKey)
        {
            for (int i = 0; i < _sectionKeys.Length; i++)
            {
                if (sectionKey.StartsWith(_sectionKeys[i], StringComparison.CurrentCultureIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private bool IsRootItem(RegistryItem item)
        {
            if (item != null && item.hParentItem == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A section root is a direct child of the root item; with no root found, nothing
        /// qualifies.
        /// </summary>
        private bool IsSectionRootItem(RegistryItem item)
        {
            if (_rootItem != null && item.hParentItem == _rootItem.hItem)
            {
                return true;
            }
            return false;
        }

        // because callback function won't get section flags for child items, so parsing below.
        private void UpdateItemSectionIndex()
        {
            // Each item with a negative index climbs its ancestors and takes the first
            // non-negative index found; items whose ancestors have none keep their own value.
            foreach (RegistryItem item in _registryItems)
            {
                if (item.sectionIndex < 0)
                {
                    RegistryItem parentItem = GetParentRegistryItem(item);
                    while (parentItem != null)
                    {
                        if (parentItem.sectionIndex >= 0)
                        {
                            item.sectionIndex = parentItem.sectionIndex;
                            break;
                        }
                        parentItem = GetParentRegistryItem(parentItem);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of the flat list by handle; returns null for a top-level item or when the
        /// parent was never reported.
        /// </summary>
        private RegistryItem GetParentRegistryItem(RegistryItem item)
        {
            if (item.hParentItem == 0)
            {
                return null;
            }
            foreach (RegistryItem ri in _registryItems)
            {
                if (item.hParentItem == ri.hItem)
                {
                    return ri;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Passes the highlighted item's key path, in quotes, to a companion program. If no window
        /// of that class exists, the executable beside this assembly is started with the path as
        /// its argument; otherwise the path is sent to the running window with WM_COPYDATA. Any
        /// failure is swallowed.
        /// </summary>
        private void ShowKeyHandle(object sender, RoutedEventArgs e)
        {
            string keyPath = GetHighlightedKeyPath();
            string args = "\"" + keyPath + "\"";
            string moduleFileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string filePath = Directory.GetParent(moduleFileName).FullName;
            int regmagicHandle = NativeMethods.FindWindow("RegistryMagic", null);
            try
            {
                if (!NativeMethods.IsWindow(regmagicHandle))
                {
                    string exeBaseName = "RegMagic.exe";
                    NativeMethods.ShellExecute(0, "open", Path.Combine(filePath, exeBaseName), args, filePath, 9);
                }
                else
                {
                    NativeMethods.COPYDATASTRUCT data = new NativeMethods.COPYDATASTRUCT();
                    byte[] bMessage = Encoding.Unicode.GetBytes(args);
                    data.lpData = args;
                    // Byte count of the UTF-16 text plus 2 bytes for its terminating null
                    // character.
                    data.cbData = bMessage.Length + 2;
                    data.dwData = IntPtr.Zero;
                    NativeMethods.SendMessage(regmagicHandle, NativeMethods.WM_COPYDATA, 0, ref data);
                }


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Collects key paths of items whose checkbox state is 2 or 3 and whose icon is not the
        /// whitelist icon; the array is sized to all items, so slots past protectedCount stay null.
        /// If the dialog is accepted and the user agrees to rescan, the engine is reset and a new
        /// progress page sharing this view model replaces this one. Exceptions are swallowed.
        /// </summary>
        private void ShowProtectKey(object sender, RoutedEventArgs e)
        {
            try
            {
                int count = _registryItems.Count;
                string[] protectedKeys = new string[count];
                int protectedCount = 0;
                for (int i = 0; i < count; i++)
                {
                    RegistryItem ri = _registryItems[i];
                    if (ri.uCheckboxState == 2u ||
                        ri.uCheckboxState == 3u)
                    {
                        if (ri.uIconIndex != (UInt32)ICON.ICON_WHITELIST && ri.KeyPath != null)
                        {
                            protectedKeys[protectedCount] = ri.KeyPath;
                            protectedCount++;
                        }
                    }
                }

                string currentKeyPath = GetHighlightedKeyPath();
                ProtectedKeysDialog wProtectedKeyDialog = new ProtectedKeysDialog();
                wProtectedKeyDialog.AddKeys(protectedKeys);
                wProtectedKeyDialog.SelectKey(currentKeyPath);
                wProtectedKeyDialog.Owner = Window.GetWindow(this);
                wProtectedKeyDialog.ShowDialog();
                if (wProtectedKeyDialog.DialogResult != null)
                {
                    if (wProtectedKeyDialog.DialogResult.Value)
                    {
                        if (MessageBoxResult.Yes == MessageBox.Show(Globals.GetString("IDS_RESCAN_MESSAGE"), Globals.GetString("IDS_RESCAN_TITLE"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
                        {
                            _oEngine.Reset(); // flush caches.
                            ProgressPage pp = new ProgressPage();
                            pp._vm = _vm;
                            this.NavigationService.Navigate(pp);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the key path of the first item with a border, as set by
        /// OnItemMouseLeftButtonDown, or null when none is highlighted.
        /// </summary>
        private string GetHighlightedKeyPath()
        {
            foreach (RegistryItem item in _registryItems)
            {
                if( item.BorderThick > 0 )
                {
                    return item.KeyPath;
                }
            }
            return null;
        }

        /// <summary>
        /// Highlights the clicked item (its key is the one shown or protected) and clears the others.
        /// </summary>
        private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RegistryItem clicked = ((FrameworkElement)sender).DataContext as RegistryItem;
            foreach (RegistryItem item in _registryItems)
            {
                // Only the clicked item keeps a border and all others are cleared; if the sender's
                // data context is not an item, every border is cleared.
                item.BorderThick = (item == clicked) ? 1 : 0;
            }
        }


        /// <summary>
        /// Result code 0 is success; with AUTO_WHITELIST_ITEMS_THAT_FAIL true, any other code
        /// counts as success too.
        /// </summary>
        private bool IsFixedSuccessfully(uint dwData)
        {
            int code = (int)dwData;
            if (0 == code)
            {
                return true;
            }
            else if (AUTO_WHITELIST_ITEMS_THAT_FAIL == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// we move the scrollviewer to the DataTemplate and place it outside listbox, so that we could add border to the scrollviewer
        /// according to the substantial height adjustment.
        /// </summary>
        private void AddInternalScrollViewer()
        {
            // Forces layout so the first item container and its template parts exist; the template
            // must hold an ItemsControl named InternalItemsControl inside a Border. The border is
            // kept in _internalBorder so resizes and the result view can adjust its height.
            RegList.UpdateLayout();
            ContentPresenter presenter = RegList.ItemContainerGenerator.ContainerFromIndex(0) as ContentPresenter;
            DataTemplate template = presenter.ContentTemplate;
            ItemsControl listItems = template.FindName("InternalItemsControl", presenter) as ItemsControl;
            if (listItems != null)
            {
                Border parent = listItems.Parent as Border;
                parent.Height = ClipBorder.ActualHeight - 30;
                _internalBorder = parent;
                // The control must be detached from the border before it can become the scroll
                // viewer's content.
                parent.Child = null;
                ScrollViewer viewer = new ScrollViewer();
                viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                viewer.Content = listItems;
                parent.Child = viewer;
            }
        }

        // 30 for height adjustment: caption, description, below paddings(10) and top padding(20) for RegList
        private void OnClipBorderSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Clips content to the border's current size and keeps the inner list 30 units shorter
            // than the border.
            ClipRect.Rect = new Rect(0, 0, ClipBorder.ActualWidth, ClipBorder.ActualHeight);
            if (_internalBorder != null)
            {
                _internalBorder.Height = ClipBorder.ActualHeight - 30;
            }
        }
    }
}
