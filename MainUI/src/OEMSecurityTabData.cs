/*
 * Builds the view model for a security status tab: one shared object gathers anti-virus,
 * anti-spyware and firewall programs, Windows Firewall, Windows Update, UAC and account details
 * through AQSCInterop, and exposes the results as change-notifying properties for data binding.
 * Each time the application is activated, Refresh queues UpdateData on a worker task under a lock,
 * so two passes never overlap. UpdateData first resets and fills the program grid and the state
 * flags, then weighs four areas into SecurityPercentage, and last turns the collected state into
 * localized text lines. Every settable property has a private setter that raises PropertyChanged
 * only when the value really changes, so the rest of the program can read this data but not write
 * it.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using MainUI.ProblemsPage;
using WPFData;

namespace MainUI
{
    /// <summary>
    /// Only one object of this class exists: the constructor is private and the static Instance
    /// field creates it. That is why the reads through Instance inside UpdateData reach this same
    /// object. Bindings learn of each change through INotifyPropertyChanged.
    /// </summary>
    public class OEMSecurityTabData : INotifyPropertyChanged
    {
        /// <summary>
        /// UpdateData gives these values to three indicators. Anti-malware only ever gets GoodState
        /// or UnknownState. Firewall and UAC can also get Bad1State.
        /// </summary>
        public enum SecurityTabItemState_enum : int
        {
            /// <summary>
            /// Every indicator field starts with this value. Each pass also resets the anti-malware
            /// and firewall indicators to it before checking them.
            /// </summary>
            UnknownState = -1,
            GoodState = 0,
            Bad1State = 1,
            Bad2State = 2,
        }

        #region BackingVars
        //backing vars for model properties

        //SecurityPercentage backing vars
        private double _SecurityPercentage_double = 0; //don't display Security Percentage by default


        /// <summary>
        /// Rows for the program grid. The field stays null until the first UpdateData pass replaces
        /// it with a fresh collection, and each later pass swaps in another new one.
        /// </summary>
        private ObservableCollection<SimpleItem_class> _SimpleItemCollection_Observablecollection = null;
 
        //Anti-Malware Progress indicator backing vars
        private SecurityTabItemState_enum _AntiMalware_SecurityTabItemState_enum = SecurityTabItemState_enum.UnknownState;
        //Anti-Malware Model Properties
        private bool _IsAntiMalwareStateGood_bool = false;
        /// <summary>
        /// Stays empty when no anti-virus program is picked. The text builder at the end of
        /// UpdateData reads empty as "no program detected".
        /// </summary>
        private string _BestAntiMalwareProgram_string = ""; //name of running best-of-suite progam
        private bool _IsBestAntiMalwareProgramUpToDate_bool = false; //is best-of-suite program running?
        private bool _IsBestAntiMalwareProgramDataUnknown_bool = false; //did AQSC get an answer from the best-of-suite program
        /// <summary>
        /// Only the anti-virus loop sets this flag; anti-spyware results never do.
        /// </summary>
        private bool _IsAnyAntiMalwareProgramInstalled_bool = false; //is ANY anti-malware program installed - used to show Buy Anti-Malware
        /// <summary>
        /// The link text and target below are filled from settings only when the link is shown.
        /// When it is hidden they keep whatever they held before.
        /// </summary>
        private bool _ShowBuyAntiMalwareProgramLink_bool = false; //Show Buy Anti-Malware Link
        private string _BuyAntiMalwareHyperlink_string = "";
        private string _BuyAntiMalwareURL_string = "";

        //Firwall Progress indicator backing vars
        private SecurityTabItemState_enum _Firewall_SecurityTabItemState_enum = SecurityTabItemState_enum.UnknownState;
        //Firewall Model Properties
        private bool _IsFirewallStateGood_bool = false;
        /// <summary>
        /// Blanked when Windows Firewall is the one counted as good. The text builder then shows
        /// the Windows Firewall name.
        /// </summary>
        private string _BestFirewallProgram_string = ""; //name of best-of-suite progam
        private bool _Is3rdPartyFirewallFound_bool = false; //is ANY 3rd party firewall installed
        private bool _IsBestFirewallProgramUpToDate_bool = false; //is best-of-suite program running?
        private bool _IsBestFirewallProgramDataUnknown_bool = false; //did AQSC get an answer from the best-of-suite program
        /// <summary>
        /// Takes the result of GetWindowsFirewallState; a failed query counts as disabled.
        /// </summary>
        private bool _IsWindowsFirewEnabled_bool = false; //is Windows Firewall enabled, even if another firewall is
        private bool _IsWindowsFirewallDataUnknown_bool = false;

        //Windows update Status backing vars -  this does not currently show a warning status
        private bool _IsWindowsUpdateStateGood_bool = false;

        //UAC Progress indicator backing vars
        private SecurityTabItemState_enum _UAC_SecurityTabItemState_enum = SecurityTabItemState_enum.UnknownState;
        //UAC Model Properties
        private bool _IsUACStateGood_bool = false;

        //Security Status Details Block Data Model
        private string _OSUserName_string = null;
        /// <summary>
        /// Holds either "N days old" or "Unknown".
        /// </summary>
        private string _OSPassWordAge_string = null;
        /// <summary>
        /// Holds Enabled, Disabled or Unknown. The value comes from the user-info query, not from
        /// the UAC query that drives the indicator.
        /// </summary>
        private string _UAC_string = null;

        //Security Status Block Data Model
        //Anti-Malware
        private string _AntiMalwareStateLine1_string = null;
        private string _AntiMalwareStateLine2_string = null;
        //Firewall
        private string _FirewallProgram_string = null;
        private string _FirewallState_string = null;
        //Windows Update
        private string _WindowsUpdateStateLine1_string = null;
        private string _WindowsUpdateStateLine2_string = null;
        /// <summary>
        /// Localized last-check line, with either the local detection time or the unavailable text
        /// filled into its placeholder.
        /// </summary>
        private string _WindowsUpdateLastCheckTime_dipslaystring = null;
        private string _WindowsUpdateLastUpdateTime_displaystring = null;
        //UAC
        private bool _ShowUACStateData_bool = false;
        private string _UACStateLine1_string = null;
        private string _UACStateLine2_string = null;

        private string _OnlineBackpURL_string = "";

        /// <summary>
        /// Set only when at least one anti-virus program is enumerated, so it keeps an earlier
        /// value when none are.
        /// </summary>
        private string _AVProgramCount_string = null;
        /// <summary>
        /// Each loop iteration overwrites these, so after the loop they hold the last enumerated
        /// program's name and its raw product state bits printed as a decimal number.
        /// </summary>
        private string _AVProgram1Name_string = null;
        private string _AVProgram1Status_string = null;
        /// <summary>
        /// Filled the same way by the anti-spyware loop; they end up holding the last anti-spyware
        /// program seen.
        /// </summary>
        private string _ASProgram1Name_string = null;
        private string _ASProgram1Status_string = null;
        /// <summary>
        /// Filled the same way by the firewall loop; they end up holding the last firewall seen.
        /// </summary>
        private string _FWProgram1Name_string = null;
        private string _FWProgram1Status_string = null;
        private string _BitlockerStatus_string = null;

        /// <summary>
        /// Each Refresh task holds this lock for the whole of UpdateData. That stops two passes
        /// from resetting the grid, the flags or the weights under each other.
        /// </summary>
        private readonly object _UpdateData_lock = new object();

        #endregion

        /// <summary>
        /// Created on first use of the class. The constructor reads Application.Current, so the WPF
        /// application must already exist at that point.
        /// </summary>
        public static OEMSecurityTabData Instance = new OEMSecurityTabData();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The delegate is copied to a local before the null check. A handler removed on another
        /// thread between the check and the call therefore can't leave a null to invoke. During
        /// UpdateData this runs on the worker thread, so handlers run there too.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Dynamic Web Content Support

        //Bring tab up-to-date when user returns to this application from following a hyperlink 
        private void OnApplicationActivated(object sender, EventArgs e)
        {
            // Refresh returns at once; the new data arrives later from the worker task.
            Refresh();
        }

        /// <summary>
        /// Can be called from any thread. Calls that arrive while a pass is running wait on the
        /// lock, and the lock does not promise they run in the order they were made.
        /// </summary>
        public void Refresh()
        {
            // UpdateData runs on a thread-pool thread, so property change events are raised off
            // the UI thread and collection rows are added through the dispatcher. Each call starts
            // a new task, and the tasks run UpdateData one at a time.
            Task.Factory.StartNew(() => { lock (_UpdateData_lock) { UpdateData(); } });
        }

        #endregion


        private OEMSecurityTabData()
        {
            // Nothing in this code unsubscribes the handler, so every activation for the rest of
            // the run starts a Refresh.
            Application.Current.Activated += new EventHandler(OnApplicationActivated);
        }

        //Progress indicator data
        public double SecurityPercentage
        {
            // A fraction from 0 to 1, not 0 to 100, because UpdateData divides the weighted scores
            // by their total.
            get { return _SecurityPercentage_double; }
            private set
            {
                // The comparison is an exact double comparison, so any change, however small,
                // raises the event.
                if (_SecurityPercentage_double == value)
                    return;
                _SecurityPercentage_double = value;
                OnPropertyChanged("SecurityPercentage");
            }
        }

        public string ProductName
        {
            get
            {
                // Read from configuration on every get. It has no setter and is never announced
                // through PropertyChanged.
                return BELVIVEL.Common.Config.ProductName;
            }
        }

        public ObservableCollection<SimpleItem_class> mProp_Grids_SimpleItem_class_ObservableCollection
        {
            get { return _SimpleItemCollection_Observablecollection; }
            private set
            {
                // The check compares references, so each pass's new collection always raises the
                // event. Bound grids then switch to the new, still empty list before any rows
                // arrive.
                if (_SimpleItemCollection_Observablecollection == value)
                    return;
                _SimpleItemCollection_Observablecollection = value;
                OnPropertyChanged("mProp_Grids_SimpleItem_class_ObservableCollection");
            }
        }

        //Anti-Malware Progress Indicator properties
        public SecurityTabItemState_enum mProp_AntiMalware_SecurityTabItemState_enum
        {
            get { return _AntiMalware_SecurityTabItemState_enum; }
            private set
            {
                if (_AntiMalware_SecurityTabItemState_enum == value)
                    return;
                _AntiMalware_SecurityTabItemState_enum = value;
                OnPropertyChanged("mProp_AntiMalware_SecurityTabItemState_enum");
            }
        }

        //Anti-Malware Model properties
        public bool mProp_IsAntiMalwareStateGood_bool
        {
            get { return _IsAntiMalwareStateGood_bool; }
            private set
            {
                // Assigning the value already held is silent. A flag that UpdateData resets and
                // sets back to the same value still raises two events, one for each flip.
                if (_IsAntiMalwareStateGood_bool == value)
                    return;
                _IsAntiMalwareStateGood_bool = value;
                OnPropertyChanged("mProp_IsAntiMalwareStateGood_bool");
            }
        }

        public string mProp_BestAntiMalwareProgram_string
        {
            get { return _BestAntiMalwareProgram_string; }
            private set
            {
                // The static string.Equals is ordinal and treats two nulls as equal, so assigning
                // the same text or null again raises nothing. Every string setter here uses the
                // same check.
                if (string.Equals(_BestAntiMalwareProgram_string, value))
                    return;
                _BestAntiMalwareProgram_string = value;
                OnPropertyChanged("mProp_BestAntiMalwareProgram_string");
            }
        }
       
        public bool mProp_IsBestAntiMalwareProgramUpToDate_bool
        {
            get { return _IsBestAntiMalwareProgramUpToDate_bool; }
            private set
            {
                if (_IsBestAntiMalwareProgramUpToDate_bool == value)
                    return;
                _IsBestAntiMalwareProgramUpToDate_bool = value;
                OnPropertyChanged("mProp_IsBestAntiMalwareProgramUpToDate_bool");
            }
        }

        public bool mProp_IsBestAntiMalwareProgramDataUnknown_bool
        {
            get { return _IsBestAntiMalwareProgramDataUnknown_bool; }
            private set
            {
                if (_IsBestAntiMalwareProgramDataUnknown_bool == value)
                    return;
                _IsBestAntiMalwareProgramDataUnknown_bool = value;
                OnPropertyChanged("mProp_IsBestAntiMalwareProgramDataUnknown_bool");
            }
        }

        public bool mProp_IsAnyAntiMalwareProgramInstalled_bool
        {
            get { return _IsAnyAntiMalwareProgramInstalled_bool; }
            private set
            {
                if (_IsAnyAntiMalwareProgramInstalled_bool == value)
                    return;
                _IsAnyAntiMalwareProgramInstalled_bool = value;
                OnPropertyChanged("mProp_IsAnyAntiMalwareProgramInstalled_bool");
            }
        }

        public bool mProp_ShowBuyAntiMalwareProgramLink_bool
        {
            get { return _ShowBuyAntiMalwareProgramLink_bool; }
            private set
            {
                if (_ShowBuyAntiMalwareProgramLink_bool == value)
                    return;
                _ShowBuyAntiMalwareProgramLink_bool = value;
                OnPropertyChanged("mProp_ShowBuyAntiMalwareProgramLink_bool");
            }
        }

        public string mProp_BuyAntiMalwareHyperlink_string
        {
            get { return _BuyAntiMalwareHyperlink_string; }
            private set
            {
                if (string.Equals(_BuyAntiMalwareHyperlink_string, value))
                    return;
                _BuyAntiMalwareHyperlink_string = value;
                OnPropertyChanged("mProp_BuyAntiMalwareHyperlink_string");
            }
        }

        public string mProp_BuyAntiMalwareURL_string
        {
            get { return _BuyAntiMalwareURL_string; }
            private set
            {
                if (string.Equals(_BuyAntiMalwareURL_string, value))
                    return;
                _BuyAntiMalwareURL_string = value;
                OnPropertyChanged("mProp_BuyAntiMalwareURL_string");
            }
        }

        //Firewall Progress Indicator properties
        public SecurityTabItemState_enum mProp_Firewall_SecurityTabItemState_enum
        {
            get { return _Firewall_SecurityTabItemState_enum; }
            private set
            {
                if (_Firewall_SecurityTabItemState_enum == value)
                    return;
                _Firewall_SecurityTabItemState_enum = value;
                OnPropertyChanged("mProp_Firewall_SecurityTabItemState_enum");
            }
        }

        //Firewall Model properties
        public bool mProp_IsFirewallStateGood_bool
        {
            // This flag always changes together with the firewall indicator reaching or leaving
            // GoodState.
            get { return _IsFirewallStateGood_bool; }
            private set
            {
                if (_IsFirewallStateGood_bool == value)
                    return;
                _IsFirewallStateGood_bool = value;
                OnPropertyChanged("mProp_IsFirewallStateGood_bool");
            }
        }

        public string mProp_BestFirewallProgram_string
        {
            get { return _BestFirewallProgram_string; }
            private set
            {
                if (string.Equals(_BestFirewallProgram_string, value))
                    return;
                _BestFirewallProgram_string = value;
                OnPropertyChanged("mProp_BestFirewallProgram_string");
            }
        }
        public bool mProp_Is3rdPartyFirewallFound_bool
        {
            get { return _Is3rdPartyFirewallFound_bool; }
            private set
            {
                if (_Is3rdPartyFirewallFound_bool == value)
                    return;
                _Is3rdPartyFirewallFound_bool = value;
                OnPropertyChanged("mProp_Is3rdPartyFirewallFound_bool");
            }
        }
        /// <summary>
        /// Set true either by an up-to-date third-party firewall or by an enabled Windows Firewall.
        /// It therefore means the firewall area is covered, not that a named program is current.
        /// </summary>
        public bool mProp_IsBestFirewallProgramUpToDate_bool
        {
            get { return _IsBestFirewallProgramUpToDate_bool; }
            private set
            {
                if (_IsBestFirewallProgramUpToDate_bool == value)
                    return;
                _IsBestFirewallProgramUpToDate_bool = value;
                OnPropertyChanged("mProp_IsBestFirewallProgramUpToDate_bool");
            }
        }
        public bool mProp_IsBestFirewallProgramDataUnknown_bool
        {
            get { return _IsBestFirewallProgramDataUnknown_bool; }
            private set
            {
                if (_IsBestFirewallProgramDataUnknown_bool == value)
                    return;
                _IsBestFirewallProgramDataUnknown_bool = value;
                OnPropertyChanged("mProp_IsBestFirewallProgramDataUnknown_bool");
            }
        }
        public bool mProp_IsWindowsFirewEnabled_bool
        {
            get { return _IsWindowsFirewEnabled_bool; }
            private set
            {
                if (_IsWindowsFirewEnabled_bool == value)
                    return;
                _IsWindowsFirewEnabled_bool = value;
                OnPropertyChanged("mProp_IsWindowsFirewEnabled_bool");
            }
        }

        public bool mProp_IsWindowsFirewallDataUnknown_bool
        {
            get { return _IsWindowsFirewallDataUnknown_bool; }
            private set
            {
                if (_IsWindowsFirewallDataUnknown_bool == value)
                    return;
                _IsWindowsFirewallDataUnknown_bool = value;
                OnPropertyChanged("mProp_IsWindowsFirewallDataUnknown_bool");
            }
        }

        //Windows Update Model properties
        public bool mProp_IsWindowsUpdateStateGood_bool
        {
            get { return _IsWindowsUpdateStateGood_bool; }
            private set
            {
                if (_IsWindowsUpdateStateGood_bool == value)
                    return;
                _IsWindowsUpdateStateGood_bool = value;
                OnPropertyChanged("mProp_IsWindowsUpdateStateGood_bool");
            }
        }
        
        //UAC Progress Indicator properties
        public SecurityTabItemState_enum mProp_UAC_SecurityTabItemState_enum
        {
            get { return _UAC_SecurityTabItemState_enum; }
            private set
            {
                if (_UAC_SecurityTabItemState_enum == value)
                    return;
                _UAC_SecurityTabItemState_enum = value;
                OnPropertyChanged("mProp_UAC_SecurityTabItemState_enum");
            }
        }

        //UAC  Model properties
        public bool mProp_IsUACStateGood_bool
        {
            // True only when the UAC query succeeds and reports UAC as enabled.
            get { return _IsUACStateGood_bool; }
            private set
            {
                if (_IsUACStateGood_bool == value)
                    return;
                _IsUACStateGood_bool = value;
                OnPropertyChanged("mProp_IsUACStateGood_bool");
            }
        }

        //Security Status Details Block Data Model properties
        public string mProp_UserName_string
        {
            get { return _OSUserName_string; }
            private set
            {
                if (string.Equals(_OSUserName_string, value))
                    return;
                _OSUserName_string = value;
                OnPropertyChanged("mProp_UserName_string");
            }
        }
        public string mProp_PasswordAge_string
        {
            get { return _OSPassWordAge_string; }
            private set
            {
                if (string.Equals(_OSPassWordAge_string, value))
                    return;
                _OSPassWordAge_string = value;
                OnPropertyChanged("mProp_PasswordAge_string");
            }
        }
        public string mProp_UAC_string
        {
            get { return _UAC_string; }
            private set
            {
                if (string.Equals(_UAC_string, value))
                    return;
                _UAC_string = value;
                OnPropertyChanged("mProp_UAC_string");
            }
        }


        //AQSC Data
        public string AVProgramCount_string
        {
            get { return _AVProgramCount_string; }
            private set
            {
                if (string.Equals(_AVProgramCount_string, value))
                    return;
                _AVProgramCount_string = value;
                OnPropertyChanged("AVProgramCount_string");
            }
        }
        public string AVProgram1Name_string
        {
            get { return _AVProgram1Name_string; }
            private set
            {
                if (string.Equals(_AVProgram1Name_string, value))
                    return;
                _AVProgram1Name_string = value;
                OnPropertyChanged("AVProgram1Name_string");
            }
        }
        public string AVProgram1Status_string
        {
            get { return _AVProgram1Status_string; }
            private set
            {
                if (string.Equals(_AVProgram1Status_string, value))
                    return;
                _AVProgram1Status_string = value;
                OnPropertyChanged("AVProgram1Status_string");
            }
        }
        public string ASProgram1Name_string
        {
            get { return _ASProgram1Name_string; }
            private set
            {
                if (string.Equals(_ASProgram1Name_string, value))
                    return;
                _ASProgram1Name_string = value;
                OnPropertyChanged("ASProgram1Name_string");
            }
        }
        public string ASProgram1Status_string
        {
            get { return _ASProgram1Status_string; }
            private set
            {
                if (string.Equals(_ASProgram1Status_string, value))
                    return;
                _ASProgram1Status_string = value;
                OnPropertyChanged("ASProgram1Status_string");
            }
        }
        public string FWProgram1Name_string
        {
            get { return _FWProgram1Name_string; }
            private set
            {
                if (string.Equals(_FWProgram1Name_string, value))
                    return;
                _FWProgram1Name_string = value;
                OnPropertyChanged("FWProgram1Name_string");
            }
        }
        public string FWProgram1Status_string
        {
            get { return _FWProgram1Status_string; }
            private set
            {
                if (string.Equals(_FWProgram1Status_string, value))
                    return;
                _FWProgram1Status_string = value;
                OnPropertyChanged("FWProgram1Status_string");
            }
        }
        public string BitlockerStatus_string
        {
            get { return _BitlockerStatus_string; }
            private set
            {
                if (string.Equals(_BitlockerStatus_string, value))
                    return;
                _BitlockerStatus_string = value;
                OnPropertyChanged("BitlockerStatus_string");
            }
        }

        //Security Status Block Data Model properties
        public string mProp_AntiMalwareStateLine1_string
        {
            get { return _AntiMalwareStateLine1_string; }
            private set
            {
                if (string.Equals(_AntiMalwareStateLine1_string, value))
                    return;
                _AntiMalwareStateLine1_string = value;
                OnPropertyChanged("mProp_AntiMalwareStateLine1_string");
            }
        }
        public string mProp_AntiMalwareStateLine2_string
        {
            get { return _AntiMalwareStateLine2_string; }
            private set
            {
                if (string.Equals(_AntiMalwareStateLine2_string, value))
                    return;
                _AntiMalwareStateLine2_string = value;
                OnPropertyChanged("mProp_AntiMalwareStateLine2_string");
            }
        }

        public string mProp_FirewallProgram_string
        {
            get { return _FirewallProgram_string; }
            private set
            {
                if (string.Equals(_FirewallProgram_string, value))
                    return;
                _FirewallProgram_string = value;
                OnPropertyChanged("mProp_FirewallProgram_string");
            }
        }
        public string mProp_FirewallState_string
        {
            get { return _FirewallState_string; }
            private set
            {
                if (string.Equals(_FirewallState_string, value))
                    return;
                _FirewallState_string = value;
                OnPropertyChanged("mProp_FirewallState_string");
            }
        }

        public string mProp_WindowsUpdateStateLine1_string
        {
            get { return _WindowsUpdateStateLine1_string; }
            private set
            {
                if (string.Equals(_WindowsUpdateStateLine1_string, value))
                    return;
                _WindowsUpdateStateLine1_string = value;
                OnPropertyChanged("mProp_WindowsUpdateStateLine1_string");
            }
        }
        public string mProp_WindowsUpdateStateLine2_string
        {
            get { return _WindowsUpdateStateLine2_string; }
            private set
            {
                if (string.Equals(_WindowsUpdateStateLine2_string, value))
                    return;
                _WindowsUpdateStateLine2_string = value;
                OnPropertyChanged("mProp_WindowsUpdateStateLine2_string");
            }
        }
        public string mProp_WindowsUpdateLastCheckTime_dipslaystring
        {
            get { return _WindowsUpdateLastCheckTime_dipslaystring; }
            private set
            {
                if (string.Equals(_WindowsUpdateLastCheckTime_dipslaystring, value))
                    return;
                _WindowsUpdateLastCheckTime_dipslaystring = value;
                OnPropertyChanged("mProp_WindowsUpdateLastCheckTime_dipslaystring");
            }
        }
        public string mProp_WindowsUpdateLastUpdateTime_displaystring
        {
            get { return _WindowsUpdateLastUpdateTime_displaystring; }
            private set
            {
                if (string.Equals(_WindowsUpdateLastUpdateTime_displaystring, value))
                    return;
                _WindowsUpdateLastUpdateTime_displaystring = value;
                OnPropertyChanged("mProp_WindowsUpdateLastUpdateTime_displaystring");
            }
        }

        /// <summary>
        /// Shared between passes. UpdateData reads it to decide whether to query UAC before it
        /// recomputes it near the end.
        /// </summary>
        public bool mProp_ShowUACSection_bool
        {
            get { return _ShowUACStateData_bool; }
            private set
            {
                if (_ShowUACStateData_bool == value)
                    return;
                _ShowUACStateData_bool = value;
                OnPropertyChanged("mProp_ShowUACSection_bool");
            }
        }

        public string mProp_UACStateLine1_string
        {
            get { return _UACStateLine1_string; }
            private set
            {
                if (string.Equals(_UACStateLine1_string, value))
                    return;
                _UACStateLine1_string = value;
                OnPropertyChanged("mProp_UACStateLine1_string");
            }
        }
        public string mProp_UACStateLine2_string
        {
            get { return _UACStateLine2_string; }
            private set
            {
                if (string.Equals(_UACStateLine2_string, value))
                    return;
                _UACStateLine2_string = value;
                OnPropertyChanged("mProp_UACStateLine2_string");
            }
        }

        /// <summary>
        /// Settings value for the online backup button. A non-empty URL also hides the UAC section.
        /// </summary>
        public string mProp_OnlineBackupURL_string
        {
            get { return _OnlineBackpURL_string; }
            private set
            {
                if (string.Equals(_OnlineBackpURL_string, value))
                    return;
                _OnlineBackpURL_string = value;
                OnPropertyChanged("mProp_OnlineBackupURL_string");
            }
        }

        //provides update logic for this Tab
        private void UpdateData()
        {

            // Each pass starts with an empty grid and adds the rows later through the dispatcher,
            // so the screen shows an empty grid while enumeration runs.
            mProp_Grids_SimpleItem_class_ObservableCollection = new ObservableCollection<SimpleItem_class>();

            //Anti-Malware programs
            mProp_IsBestAntiMalwareProgramDataUnknown_bool = true;
            // Flags are reset before enumeration. A flag that ends up true again in this pass
            // still raises a false event and then a true event, so bindings can briefly see the
            // reset value.
            mProp_IsAnyAntiMalwareProgramInstalled_bool = false;
            mProp_IsBestAntiMalwareProgramUpToDate_bool = false;
            // Running best status for the anti-virus loop. It starts at ProgramStatusUnknown, so
            // any program whose status compares higher takes over.
            SecurityProgramStatus_enum Antimalware_SecurityProgramStatus_enum = SecurityProgramStatus_enum.ProgramStatusUnknown;
            mProp_BestAntiMalwareProgram_string = "";

            //Firewall program
            mProp_IsBestFirewallProgramDataUnknown_bool = true;
            mProp_IsWindowsFirewallDataUnknown_bool = true;
            mProp_IsBestFirewallProgramUpToDate_bool = false;
            // These hold interop return codes. Zero means success; any other value skips that
            // area's results or, for Windows Firewall, counts it as disabled.
            int hr_int = 0;
            int hr2_int = 0;
            SecurityProgramStatus_enum Firewall_SecurityProgramStatus_enum = SecurityProgramStatus_enum.ProgramStatusUnknown;

            //Install program
            int ic_int = 0;

            //percentage bar setup
            double antiMalwareWeight = 0.41;
            // The four weights add up to 1.00 (0.41 + 0.19 + 0.21 + 0.19). An area adds a score
            // only when it reaches good state, and the sum is later divided by totalWeight.
            double firewallWeight = 0.19;
            double uacWeight = 0.21;
            double windowsUpdateWeight = 0.19;
            // This is 1.00 unless UAC is not queried; in that case 0.19 is taken off further down.
            double totalWeight = antiMalwareWeight + firewallWeight + uacWeight + windowsUpdateWeight;
            // Scores stay at 0 unless an area reaches good state. Then a whole weight is copied
            // in, with no partial credit.
            double antiMalwareScore = 0;
            double firewallScore = 0;
            double uacScore = 0;
            double windowsUpdateScore = 0;


            // The count call fills this struct through its out parameter. The results set id it
            // returns is what GetNextInstalledSecurityProgram walks.
            SecurityProgramCount_struct avInstalledProgramCount_str = new SecurityProgramCount_struct();
            avInstalledProgramCount_str.ResultsSetId_int = 0;
            avInstalledProgramCount_str.SecurityProgramType_int = (int)SecurityProgramType_enum.ProgramTypeAntiVirus;
            avInstalledProgramCount_str.NumSecurityPrograms_int = 99;
            // Anti-malware leaves UnknownState only when the best program is on and up to date;
            // there is no bad state for this area.
            mProp_AntiMalware_SecurityTabItemState_enum = SecurityTabItemState_enum.UnknownState;
            // A nonzero return skips the loop and leaves the reset values: no program, nothing
            // installed, indicator unknown, score 0.
            hr_int = AQSCInterop.GetInstalledAVProgramsCount(out avInstalledProgramCount_str, -1, true);
            if (hr_int == 0)
            {
                // Runs once per reported program. Each GetNextInstalledSecurityProgram call
                // returns the next entry of the same results set, so the number of calls follows
                // the count. A count of 0 runs nothing.
                for (int i = 1; i <= avInstalledProgramCount_str.NumSecurityPrograms_int; i++)
                {
                    {
                        // Set on every iteration, but the change check means only the first one
                        // raises an event.
                        mProp_IsAnyAntiMalwareProgramInstalled_bool = true;
                        AVProgramCount_string = avInstalledProgramCount_str.NumSecurityPrograms_int.ToString();

                        SecurityProgramInfo_struct avProgramInfo_str = new SecurityProgramInfo_struct();
                        AQSCInterop.GetNextInstalledSecurityProgram(avInstalledProgramCount_str.ResultsSetId_int, out avProgramInfo_str);
                        AVProgram1Name_string = avProgramInfo_str.SecurityProgramDisplayName_string;
                        AVProgram1Status_string = avProgramInfo_str.ProductStateBits_UInt32.ToString();

                        // A new row object per program. It is built on the worker thread and
                        // handed to the UI thread by reference.
                        SimpleItem_class itm = new SimpleItem_class();
                        itm.mProp_DisplayName_string = avProgramInfo_str.SecurityProgramDisplayName_string;
                        itm.mProp_DisplayNameTooltip_string = "This is a tooltip.";
                        itm.mProp_SecurityProgramStatus_enum = avProgramInfo_str.Current_SecurityProgramStatus_enum;
                        itm.mProp_DisplayProgramType_string = "Anti-Virus";

                        // Invoke waits until the UI thread has added the row, so rows appear in
                        // enumeration order. The lambda reads the property when it runs, which is
                        // the collection created at the start of this pass, because passes can't
                        // overlap.
                        System.Windows.Application.Current.Dispatcher.Invoke(
                            (System.Action)(() =>                                
                                mProp_Grids_SimpleItem_class_ObservableCollection.Add(itm)), null);


                        //pick best 
                        if (avProgramInfo_str.Current_SecurityProgramStatus_enum > Antimalware_SecurityProgramStatus_enum)
                        {
                            // The test is strictly greater-than, so when two programs share the
                            // top status the first one enumerated keeps the best-program name. For
                            // example, if A and B both report ProgramStatusOnAndUpToDate, A is
                            // named and B is not.
                            Antimalware_SecurityProgramStatus_enum = avProgramInfo_str.Current_SecurityProgramStatus_enum;
                            mProp_BestAntiMalwareProgram_string = avProgramInfo_str.SecurityProgramDisplayName_string;
                            // Only the on-and-up-to-date status earns good state and the full
                            // 0.41. Any other best status leaves the indicator unknown and the
                            // score at 0.
                            if (SecurityProgramStatus_enum.ProgramStatusOnAndUpToDate == avProgramInfo_str.Current_SecurityProgramStatus_enum)
                            {
                                mProp_IsBestAntiMalwareProgramUpToDate_bool = true;
                                mProp_AntiMalware_SecurityTabItemState_enum = SecurityTabItemState_enum.GoodState;
                                antiMalwareScore = antiMalwareWeight;
                            }
                        }
                    }
                }
            }

            // Anti-spyware results only add grid rows and fill the AS fields. They do not change
            // the best program, the installed flag, the buy link or the score.
            SecurityProgramCount_struct ASInstalledProgramCount_str = new SecurityProgramCount_struct();
            hr2_int = AQSCInterop.GetInstalledASProgramsCount(out ASInstalledProgramCount_str, -1, true);
            if (hr2_int == 0)
            {
                // Same count-then-walk pattern as the anti-virus loop, with the row type shown as
                // Anti-Spyware.
                for (int i = 1; i <= ASInstalledProgramCount_str.NumSecurityPrograms_int; i++)
                {
                 
                    SecurityProgramInfo_struct ASProgramInfo_str = new SecurityProgramInfo_struct();
                    AQSCInterop.GetNextInstalledSecurityProgram(ASInstalledProgramCount_str.ResultsSetId_int, out ASProgramInfo_str);
                    ASProgram1Name_string = ASProgramInfo_str.SecurityProgramDisplayName_string;
                    ASProgram1Status_string = ASProgramInfo_str.ProductStateBits_UInt32.ToString();

                    SimpleItem_class itm = new SimpleItem_class();
                    itm.mProp_DisplayName_string = ASProgramInfo_str.SecurityProgramDisplayName_string;
                    itm.mProp_DisplayNameTooltip_string = "This is a tooltip.";
                    itm.mProp_SecurityProgramStatus_enum = ASProgramInfo_str.Current_SecurityProgramStatus_enum;
                    itm.mProp_DisplayProgramType_string = "Anti-Spyware";

                    System.Windows.Application.Current.Dispatcher.Invoke((System.Action)(() => 
                        mProp_Grids_SimpleItem_class_ObservableCollection.Add(itm)), null);

                }
            }

            //buy AV software link if needed
            if (!mProp_IsAnyAntiMalwareProgramInstalled_bool)
            {
                // The link is shown only when no anti-virus program was enumerated and both
                // settings hold non-blank text; if either is blank, the link is hidden.
                string buyhs = MainUI.Properties.Settings.Default.BuyAntiMalwareHyperlinkText;
                string buyurl = MainUI.Properties.Settings.Default.BuyAntiMalware;
                if (string.IsNullOrWhiteSpace(buyhs) || string.IsNullOrWhiteSpace(buyurl))
                {
                    mProp_ShowBuyAntiMalwareProgramLink_bool = false;
                }
                else
                {
                    mProp_ShowBuyAntiMalwareProgramLink_bool = true;
                    mProp_BuyAntiMalwareHyperlink_string = buyhs;
                    mProp_BuyAntiMalwareURL_string = buyurl;
                }
            }
            else
            {
                // Any enumerated anti-virus program hides the link, whatever its status.
                mProp_ShowBuyAntiMalwareProgramLink_bool = false;
            }

            //firewall detection
            mProp_Is3rdPartyFirewallFound_bool = false;
            mProp_IsBestFirewallProgramUpToDate_bool = false;
            mProp_IsFirewallStateGood_bool = false;
            mProp_Firewall_SecurityTabItemState_enum = SecurityTabItemState_enum.UnknownState;

            SecurityProgramCount_struct fwInstalledProgramCount_str = new SecurityProgramCount_struct();
            // Same count-then-walk pattern as the anti-virus query, through the call that takes
            // the program type.
            hr_int = AQSCInterop.GetInstalledSecurityProgramsCount(SecurityProgramType_enum.ProgramTypeFirewall, out  fwInstalledProgramCount_str, -1, true);

            if (hr_int == 0)
            {
                for (int i = 1; i <= fwInstalledProgramCount_str.NumSecurityPrograms_int; i++)
                {
                    {
                        // Any enumerated firewall marks a third-party firewall as found, even one
                        // that is switched off.
                        mProp_Is3rdPartyFirewallFound_bool = true;

                        SecurityProgramInfo_struct fwProgramInfo_str = new SecurityProgramInfo_struct();
                        AQSCInterop.GetNextInstalledSecurityProgram(fwInstalledProgramCount_str.ResultsSetId_int, out fwProgramInfo_str);
                        FWProgram1Name_string = fwProgramInfo_str.SecurityProgramDisplayName_string;
                        FWProgram1Status_string = fwProgramInfo_str.ProductStateBits_UInt32.ToString();

                        SimpleItem_class itm = new SimpleItem_class();
                        itm.mProp_DisplayName_string = fwProgramInfo_str.SecurityProgramDisplayName_string;
                        itm.mProp_DisplayNameTooltip_string = "This is a tooltip.";
                        itm.mProp_SecurityProgramStatus_enum = fwProgramInfo_str.Current_SecurityProgramStatus_enum;
                        itm.mProp_DisplayProgramType_string = "Firewall";

                        System.Windows.Application.Current.Dispatcher.Invoke((System.Action)(() =>
                            mProp_Grids_SimpleItem_class_ObservableCollection.Add(itm)), null);

                        //pick best 
                        if (fwProgramInfo_str.Current_SecurityProgramStatus_enum > Firewall_SecurityProgramStatus_enum)
                        {
                            // Same strict best-of rule as for anti-virus. Only an
                            // on-and-up-to-date firewall gives good state and 0.19.
                            Firewall_SecurityProgramStatus_enum = fwProgramInfo_str.Current_SecurityProgramStatus_enum;
                            mProp_BestFirewallProgram_string = fwProgramInfo_str.SecurityProgramDisplayName_string;
                            if (SecurityProgramStatus_enum.ProgramStatusOnAndUpToDate == fwProgramInfo_str.Current_SecurityProgramStatus_enum)
                            {
                                mProp_IsBestFirewallProgramUpToDate_bool = true;
                                mProp_IsFirewallStateGood_bool = true;
                                mProp_Firewall_SecurityTabItemState_enum = SecurityTabItemState_enum.GoodState;
                                firewallScore = firewallWeight;
                            }
                        }
                    }
                }
            }
            else
            {
                // When the firewall count fails, the indicator becomes Bad1State; anti-malware in
                // the same case stays unknown. The Windows Firewall check below can still turn it
                // good.
                Firewall_SecurityProgramStatus_enum = SecurityProgramStatus_enum.ProgramStatusError;
                mProp_IsBestFirewallProgramUpToDate_bool = false;
                mProp_IsFirewallStateGood_bool = false;
                mProp_Firewall_SecurityTabItemState_enum = SecurityTabItemState_enum.Bad1State;
                mProp_BestFirewallProgram_string = ""; ;
            }

            //check for Windows FW status here
            mProp_IsWindowsFirewEnabled_bool = false;
            bool isFirewallEnabled = false;
            // A failed query is treated the same as a disabled firewall.
            hr2_int = AQSCInterop.GetWindowsFirewallState(out isFirewallEnabled);
            if (hr2_int == 0)
            {
                mProp_IsWindowsFirewEnabled_bool = isFirewallEnabled;
            }
            else
            {
                isFirewallEnabled = false;
                mProp_IsWindowsFirewEnabled_bool = isFirewallEnabled;

            }

            //if no other firewall, let user know if Windows Firewall is on
            if (!mProp_IsBestFirewallProgramUpToDate_bool)
            {
                // Windows Firewall stands in only when no third-party firewall is on and up to
                // date. It then earns full good state and 0.19, and the name is blanked so the
                // text below names Windows Firewall.
                if (mProp_IsWindowsFirewEnabled_bool)
                {
                    mProp_IsBestFirewallProgramUpToDate_bool = true;
                    mProp_IsFirewallStateGood_bool = true;
                    mProp_Firewall_SecurityTabItemState_enum = SecurityTabItemState_enum.GoodState;
                    firewallScore = firewallWeight;
                    mProp_BestFirewallProgram_string = "";
                }
                else
                {
                    // With Windows Firewall off, a third-party name picked above stays even though
                    // that program isn't up to date. The name is cleared only when the count
                    // reports no firewall.
                    if (fwInstalledProgramCount_str.NumSecurityPrograms_int <= 0)
                    {
                        mProp_BestFirewallProgram_string = "";
                    }

                }

            }

            // Starts as overdue. Only a readable last-check time within the past 14 days clears
            // the warning, so a missing time counts as overdue.
            bool showWindowsUpdateWarning = true;
            WindowsUpdateInfo_struct WU_Settings_Str = new WindowsUpdateInfo_struct();

            // Fills the detection and install time strings and the important-updates setting that
            // the code below uses.
            AQSCInterop.GetWindowsUpdateInfo(out WU_Settings_Str);

            if (!String.IsNullOrEmpty(WU_Settings_Str.Detect_LastSuccessTime_string))
            {
                // DateTime.Parse uses the current culture and throws on text it cannot read. Such
                // an exception ends this pass inside the task: fields set so far keep their new
                // values, and the lock is released.
                DateTime dt = DateTime.Parse(WU_Settings_Str.Detect_LastSuccessTime_string);
                // ToLocalTime treats a time of unspecified kind as UTC. A time parsed with an
                // offset is already local and stays unchanged.
                dt = dt.ToLocalTime();
                // The local time, as current-culture text, replaces the raw string, so the
                // last-check line below shows it.
                WU_Settings_Str.Detect_LastSuccessTime_string = dt.ToString();

                DateTime datePlus2weeks = dt.AddDays(14);
                DateTime now = DateTime.Now;
                // For a last check 20 days ago, the deadline lies 6 days in the past, CompareTo
                // returns a negative number, and the warning stays. For a check 3 days ago, the
                // deadline is 11 days ahead and the warning is cleared.
                int result = datePlus2weeks.CompareTo(now);

                if (result < 0)
                {
                    //fail - too old
                }
                else
                {
                    //pass - 
                    showWindowsUpdateWarning = false;
                }

            }

            if (!String.IsNullOrEmpty(WU_Settings_Str.Install_LastSuccessTime_string))
            {
                // The install time only feeds its display line; it affects neither the warning nor
                // the score.
                DateTime dt = DateTime.Parse(WU_Settings_Str.Install_LastSuccessTime_string);
                dt = dt.ToLocalTime();
                WU_Settings_Str.Install_LastSuccessTime_string = dt.ToString();
            }

            bool bWind_Update_Updates_are_active = false;
            // Auto-install, download-only and check-only all count as active. Error, never-check
            // or any other value counts as disabled.
            switch (WU_Settings_Str.m_ImportantUpdatesSetting_enum)
            {
                case ImportantUpdatesSetting_enum.ImportantUpdatesInstallAuto:
                case ImportantUpdatesSetting_enum.ImportantUpdatesDownloadOnly:
                case ImportantUpdatesSetting_enum.ImportantUpdatesCheckOnly:
                    bWind_Update_Updates_are_active = true;
                    break;
                case ImportantUpdatesSetting_enum.ImportantUpdatesError:
                case ImportantUpdatesSetting_enum.ImportantUpdatesNeverCheck:
                default:
                    break;
            }


            // An overdue check outranks disabled updates. A machine with updates turned off and no
            // recent check therefore shows the overdue text.
            if (showWindowsUpdateWarning)
            {
                mProp_WindowsUpdateStateLine1_string = Global.LoadString("IDS_SECURITY_WINDOWS_UPDATE_SCAN_OVERDUE");
                mProp_WindowsUpdateStateLine2_string = Global.LoadString("IDS_SECURITY_WINDOWS_UPDATE_SCAN_OVERDUE_LINE2");
                mProp_IsWindowsUpdateStateGood_bool = false;
            }
            else if (!bWind_Update_Updates_are_active)
            {
                mProp_WindowsUpdateStateLine1_string = Global.LoadString("IDS_SECURITY_WINDOWS_UPDATE_DISABLED");
                mProp_WindowsUpdateStateLine2_string = Global.LoadString("IDS_SECURITY_WINDOWS_UPDATE_DISABLED_LINE2");
                mProp_IsWindowsUpdateStateGood_bool = false;
            }
            else
            {
                mProp_WindowsUpdateStateLine1_string = Global.LoadString("IDS_SECURITY_WINDOWS_UPDATE_ENABLED");
                mProp_WindowsUpdateStateLine2_string = Global.LoadString("IDS_SECURITY_WINDOWS_UPDATE_ENABLED_LINE2");
                mProp_IsWindowsUpdateStateGood_bool = true;
                // A good update state adds 0.21 to the score.
                windowsUpdateScore = uacWeight;
            }

            // Tests the string after it was rewritten to local time above; empty means no time was
            // reported.
            if (String.IsNullOrEmpty(WU_Settings_Str.Detect_LastSuccessTime_string))
            {
                // The loaded resource is a format string whose placeholder takes either the time
                // or the localized unavailable text.
                mProp_WindowsUpdateLastCheckTime_dipslaystring = String.Format(Global.LoadString("IDS_SECURITY_WIN_UPD_LAST_CHECK_TIME"), Global.LoadString("IDS_UNAVAILABLE"));
            }
            else
            {
                mProp_WindowsUpdateLastCheckTime_dipslaystring = String.Format(Global.LoadString("IDS_SECURITY_WIN_UPD_LAST_CHECK_TIME"), WU_Settings_Str.Detect_LastSuccessTime_string);
            }

            if (String.IsNullOrEmpty(WU_Settings_Str.Install_LastSuccessTime_string))
            {
                mProp_WindowsUpdateLastUpdateTime_displaystring = String.Format(Global.LoadString("IDS_SECURITY_WIN_UPD_LAST_UPDATE_TIME"), Global.LoadString("IDS_UNAVAILABLE"));
            }
            else
            {
                mProp_WindowsUpdateLastUpdateTime_displaystring = String.Format(Global.LoadString("IDS_SECURITY_WIN_UPD_LAST_UPDATE_TIME"), WU_Settings_Str.Install_LastSuccessTime_string);
            }


            //UAC
            bool isEnabled = false;

            // The section flag is set near the end of this method, so this test sees the value
            // from the previous pass. On the first pass it is still false, and UAC is not queried.
            if (Global.WinOS > Global.WinOS_enum.WindowsXP && mProp_ShowUACSection_bool)
            {
                // ic_int is reused below for the user-info call.
                ic_int = AQSCInterop.GetUserAccountControlInfo(out isEnabled);

                if (ic_int == 0)
                {
                    mProp_IsUACStateGood_bool = isEnabled;
                    if (isEnabled)
                    {
                        mProp_UAC_SecurityTabItemState_enum = SecurityTabItemState_enum.GoodState;
                        // Enabled UAC gives good state and adds 0.19.
                        uacScore = windowsUpdateWeight;
                    }
                    else
                    {
                        mProp_UAC_SecurityTabItemState_enum = SecurityTabItemState_enum.Bad1State;
                    }
                }
                else
                {
                    // A failed query leaves UAC unknown but keeps its 0.19 in totalWeight. The
                    // best reachable percentage is then 0.81 / 1.00 = 0.81.
                    mProp_IsUACStateGood_bool = false;
                    mProp_UAC_SecurityTabItemState_enum = SecurityTabItemState_enum.UnknownState;
                }
            }
            else
            {
                mProp_IsUACStateGood_bool = false;
                mProp_UAC_SecurityTabItemState_enum = SecurityTabItemState_enum.UnknownState;
                // When UAC is not queried, it is left out of the denominator: 1.00 - 0.19 = 0.81.
                // The other three areas can then still reach 0.81 / 0.81 = 1.0.
                totalWeight -=  windowsUpdateWeight;
            }

            //setting for Online Backup Program Button
            mProp_OnlineBackupURL_string = MainUI.Properties.Settings.Default.OnlineBackup;


            UserInfo_struct aUserInfo = new UserInfo_struct();
            ic_int = AQSCInterop.GetUserInfo(out aUserInfo);
            // On failure the user name keeps whatever the last successful pass set; only the age
            // and UAC texts become Unknown.
            if (ic_int == 0)
            {
                mProp_UserName_string = aUserInfo.UserAccountName_string;
                if (aUserInfo.PasswordAgeInSeconds_UInt32 > 0)
                {
                    // Integer division drops the remainder. For example, 200000 seconds is 2.31
                    // days and shows as 2, and anything under 86400 seconds shows "0 days old".
                    uint passwordAgeDays = aUserInfo.PasswordAgeInSeconds_UInt32 / 60 / 60 / 24;
                    mProp_PasswordAge_string = passwordAgeDays.ToString() + " days old";
                }
                else
                {
                    // A reported age of zero is shown as unknown.
                    mProp_PasswordAge_string = "Unknown";
                }

                // This text comes from the user-info result and is independent of the indicator
                // set from GetUserAccountControlInfo.
                if (aUserInfo.UserAccountControlOn_bool)
                {
                    mProp_UAC_string = "Enabled";
                }
                else
                {
                    mProp_UAC_string = "Disabled";
                }
            }
            else
            {
                mProp_UAC_string = "Unknown";
                mProp_PasswordAge_string = "Unknown";
            }

            if (!WPFData.ProgramData.Current.HasUserRunScanOrFix)
            {
                // Until the user has run a scan or fix, the bar shows 0 no matter what was found.
                SecurityPercentage = 0;
            }
            else
            {
                // Example with UAC not queried and only anti-malware good: 0.41 / 0.81 ≈ 0.51.
                // With every counted area good the result is 1.0 either way.
                SecurityPercentage = (antiMalwareScore + firewallScore + windowsUpdateScore + uacScore) / totalWeight;
            }

            //Logic to build the structured text for the center column of Security Status

            //Anti-Malware
            if (string.IsNullOrEmpty(OEMSecurityTabData.Instance.mProp_BestAntiMalwareProgram_string))
            {
                // Instance is this same object, so these checks read values set earlier in this
                // pass. An empty best name means no anti-virus program was picked above, for
                // example because none was enumerated or the count call failed.
                mProp_AntiMalwareStateLine1_string = Global.LoadString("IDS_SECURITY_NO_A_M_PGM_DETECTED");
                mProp_AntiMalwareStateLine2_string = Global.LoadString("IDS_SECURITY_A_M_STATE_NO_PGM_DETECTED");

            }
            else if (!OEMSecurityTabData.Instance.mProp_IsBestAntiMalwareProgramUpToDate_bool)
            {
                // A best program that is named but not up to date shows its name together with the
                // out-of-date line.
                string str = Global.LoadString("IDS_SECURITY_SOLUTION_DETECTED");
                mProp_AntiMalwareStateLine1_string = String.Format(str, OEMSecurityTabData.Instance.mProp_BestAntiMalwareProgram_string);

                mProp_AntiMalwareStateLine2_string = Global.LoadString("IDS_SECURITY_A_M_STATE_OUT_OF_DATE");
            }
            else
            {
                string str = Global.LoadString("IDS_SECURITY_SOLUTION_DETECTED");
                mProp_AntiMalwareStateLine1_string = String.Format(str, OEMSecurityTabData.Instance.mProp_BestAntiMalwareProgram_string);

                mProp_AntiMalwareStateLine2_string = Global.LoadString("IDS_SECURITY_A_M_STATE_GOOD");
            }


            //Firewall

            if (string.IsNullOrEmpty(OEMSecurityTabData.Instance.mProp_BestFirewallProgram_string))
            {
                string str = Global.LoadString("IDS_SECURITY_SOLUTION_DETECTED");
                // An empty firewall name is shown as Windows Firewall. That covers Windows
                // Firewall standing in, no firewall at all, and a failed query; the state line
                // below tells good from bad.
                mProp_FirewallProgram_string = String.Format(str, Global.LoadString("IDS_WINDOWS_FIREWALL_PGM_NAME"));
            }
            else
            {
                string str = Global.LoadString("IDS_SECURITY_SOLUTION_DETECTED");
                mProp_FirewallProgram_string = String.Format(str, OEMSecurityTabData.Instance.mProp_BestFirewallProgram_string);
            }

            if (SecurityTabItemState_enum.GoodState == OEMSecurityTabData.Instance.mProp_Firewall_SecurityTabItemState_enum)
            {
                // Only GoodState gets the good text; UnknownState and Bad1State both get the bad
                // text.
                mProp_FirewallState_string = Global.LoadString("IDS_SECURITY_FIREWALL_STATE_GOOD");
            }
            else
            {
                mProp_FirewallState_string = Global.LoadString("IDS_SECURITY_FIREWALL_STATE_BAD");
            }


            //UAC and Backup
            if (Global.WinOS > Global.WinOS_enum.WindowsXP)
            {
                // The UAC section is shown only on systems newer than XP, with no security tools
                // reported and no online backup URL set. Its value decides whether the next pass
                // queries UAC.
                if (!HelperData.Instance.AnySecurityToolsInstalled &&
                    string.IsNullOrEmpty(mProp_OnlineBackupURL_string))
                {
                    mProp_ShowUACSection_bool = true;
                }
                else
                {
                    mProp_ShowUACSection_bool = false;
                }
            }
            else
            {
                mProp_ShowUACSection_bool = false;
            }

            if (SecurityTabItemState_enum.GoodState == OEMSecurityTabData.Instance.mProp_UAC_SecurityTabItemState_enum)
            {
                // The UAC lines are built even when the section is hidden. An unknown state, as
                // after a skipped query, gets the bad text.
                mProp_UACStateLine1_string = Global.LoadString("IDS_SECURITY_UAC_STATE_GOOD");
                mProp_UACStateLine2_string = Global.LoadString("IDS_SECURITY_UAC_STATE_GOOD_LINE2");
            }
            else
            {
                mProp_UACStateLine1_string = Global.LoadString("IDS_SECURITY_UAC_STATE_BAD");
                mProp_UACStateLine2_string = Global.LoadString("IDS_SECURITY_UAC_STATE_BAD_LINE2");
            }

        } //end of UpdateData
    }
}
