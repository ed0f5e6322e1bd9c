namespace SOLLATRA.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SOLLATRA.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ApplicationDescription {
            get {
                return ResourceManager.GetString("ApplicationDescription", resourceCulture);
            }
        }
        
        public static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        public static string HELP_ID_DUPLICATE {
            get {
                return ResourceManager.GetString("HELP_ID_DUPLICATE", resourceCulture);
            }
        }
        
        public static string HELP_ID_JUNKFILE {
            get {
                return ResourceManager.GetString("HELP_ID_JUNKFILE", resourceCulture);
            }
        }
        
        public static string HELP_ID_LARGEFILE {
            get {
                return ResourceManager.GetString("HELP_ID_LARGEFILE", resourceCulture);
            }
        }
        
        public static string HELP_ID_OVERVIEW {
            get {
                return ResourceManager.GetString("HELP_ID_OVERVIEW", resourceCulture);
            }
        }
        
        public static string HELP_ID_WEBFILE {
            get {
                return ResourceManager.GetString("HELP_ID_WEBFILE", resourceCulture);
            }
        }
        
        public static string IDS_CATEGORYBAR_APP {
            get {
                return ResourceManager.GetString("IDS_CATEGORYBAR_APP", resourceCulture);
            }
        }
        
        public static string IDS_CATEGORYBAR_DOCUMENT {
            get {
                return ResourceManager.GetString("IDS_CATEGORYBAR_DOCUMENT", resourceCulture);
            }
        }
        
        public static string IDS_CATEGORYBAR_IMAGE {
            get {
                return ResourceManager.GetString("IDS_CATEGORYBAR_IMAGE", resourceCulture);
            }
        }
        
        public static string IDS_CATEGORYBAR_MUSIC {
            get {
                return ResourceManager.GetString("IDS_CATEGORYBAR_MUSIC", resourceCulture);
            }
        }
        
        public static string IDS_CATEGORYBAR_OTHER {
            get {
                return ResourceManager.GetString("IDS_CATEGORYBAR_OTHER", resourceCulture);
            }
        }
        
        public static string IDS_CATEGORYBAR_VIDEO {
            get {
                return ResourceManager.GetString("IDS_CATEGORYBAR_VIDEO", resourceCulture);
            }
        }
        
        public static string IDS_CONGRATULATIONS {
            get {
                return ResourceManager.GetString("IDS_CONGRATULATIONS", resourceCulture);
            }
        }
        
        public static string IDS_DISK_INFO_FORMAT {
            get {
                return ResourceManager.GetString("IDS_DISK_INFO_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_DUP_CATEGORY_APPS {
            get {
                return ResourceManager.GetString("IDS_DUP_CATEGORY_APPS", resourceCulture);
            }
        }
        
        public static string IDS_DUP_CATEGORY_DOCUMENTS {
            get {
                return ResourceManager.GetString("IDS_DUP_CATEGORY_DOCUMENTS", resourceCulture);
            }
        }
        
        public static string IDS_DUP_CATEGORY_IMAGES {
            get {
                return ResourceManager.GetString("IDS_DUP_CATEGORY_IMAGES", resourceCulture);
            }
        }
        
        public static string IDS_DUP_CATEGORY_LARGEFILES {
            get {
                return ResourceManager.GetString("IDS_DUP_CATEGORY_LARGEFILES", resourceCulture);
            }
        }
        
        public static string IDS_DUP_CATEGORY_MUSIC {
            get {
                return ResourceManager.GetString("IDS_DUP_CATEGORY_MUSIC", resourceCulture);
            }
        }
        
        public static string IDS_DUP_CATEGORY_VIDEO {
            get {
                return ResourceManager.GetString("IDS_DUP_CATEGORY_VIDEO", resourceCulture);
            }
        }
        
        public static string IDS_DUP_COLUMN_DATE {
            get {
                return ResourceManager.GetString("IDS_DUP_COLUMN_DATE", resourceCulture);
            }
        }
        
        public static string IDS_DUP_COLUMN_FILENAME {
            get {
                return ResourceManager.GetString("IDS_DUP_COLUMN_FILENAME", resourceCulture);
            }
        }
        
        public static string IDS_DUP_COLUMN_FILETYPE {
            get {
                return ResourceManager.GetString("IDS_DUP_COLUMN_FILETYPE", resourceCulture);
            }
        }
        
        public static string IDS_DUP_COLUMN_PATH {
            get {
                return ResourceManager.GetString("IDS_DUP_COLUMN_PATH", resourceCulture);
            }
        }
        
        public static string IDS_DUP_COLUMN_PREVIEW {
            get {
                return ResourceManager.GetString("IDS_DUP_COLUMN_PREVIEW", resourceCulture);
            }
        }
        
        public static string IDS_DUP_COLUMN_SIZE {
            get {
                return ResourceManager.GetString("IDS_DUP_COLUMN_SIZE", resourceCulture);
            }
        }
        
        public static string IDS_DUP_DELETEBUTTON {
            get {
                return ResourceManager.GetString("IDS_DUP_DELETEBUTTON", resourceCulture);
            }
        }
        
        public static string IDS_Dup_Description {
            get {
                return ResourceManager.GetString("IDS_Dup_Description", resourceCulture);
            }
        }
        
        public static string IDS_Dup_FilesByLocation {
            get {
                return ResourceManager.GetString("IDS_Dup_FilesByLocation", resourceCulture);
            }
        }

        public static string IDS_DUP_PROGRESSPAGE_INFO_SCANNING {
            get {
                return ResourceManager.GetString("IDS_DUP_PROGRESSPAGE_INFO_SCANNING", resourceCulture);
            }
        }
        
        public static string IDS_DUP_RESULTPAGE_PREVIEWTOOLTIP {
            get {
                return ResourceManager.GetString("IDS_DUP_RESULTPAGE_PREVIEWTOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_Dup_ScanNow_Description {
            get {
                return ResourceManager.GetString("IDS_Dup_ScanNow_Description", resourceCulture);
            }
        }
        
        public static string IDS_Duplicate_ScanTitle {
            get {
                return ResourceManager.GetString("IDS_Duplicate_ScanTitle", resourceCulture);
            }
        }
        
        public static string IDS_JUNK_ACTION_SCANSUMMARY_FORMAT {
            get {
                return ResourceManager.GetString("IDS_JUNK_ACTION_SCANSUMMARY_FORMAT", resourceCulture);
            }
        }
        
        public static string IDS_JUNK_CleanButton {
            get {
                return ResourceManager.GetString("IDS_JUNK_CleanButton", resourceCulture);
            }
        }
        
        public static string IDS_JUNK_FILES_FOUND {
            get {
                return ResourceManager.GetString("IDS_JUNK_FILES_FOUND", resourceCulture);
            }
        }
        
        public static string IDS_JUNK_PROGRESSPAGE_INFO_SCANNING {
            get {
                return ResourceManager.GetString("IDS_JUNK_PROGRESSPAGE_INFO_SCANNING", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_CATEGORY_APPS {
            get {
                return ResourceManager.GetString("IDS_LARGE_CATEGORY_APPS", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_CATEGORY_DOCUMENTS {
            get {
                return ResourceManager.GetString("IDS_LARGE_CATEGORY_DOCUMENTS", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_CATEGORY_IMAGES {
            get {
                return ResourceManager.GetString("IDS_LARGE_CATEGORY_IMAGES", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_CATEGORY_LARGEFILES {
            get {
                return ResourceManager.GetString("IDS_LARGE_CATEGORY_LARGEFILES", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_CATEGORY_MUSIC {
            get {
                return ResourceManager.GetString("IDS_LARGE_CATEGORY_MUSIC", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_CATEGORY_VIDEO {
            get {
                return ResourceManager.GetString("IDS_LARGE_CATEGORY_VIDEO", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_COLUMN_FILENAME {
            get {
                return ResourceManager.GetString("IDS_LARGE_COLUMN_FILENAME", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_COLUMN_FILETYPE {
            get {
                return ResourceManager.GetString("IDS_LARGE_COLUMN_FILETYPE", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_COLUMN_MODIFYDATE {
            get {
                return ResourceManager.GetString("IDS_LARGE_COLUMN_MODIFYDATE", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_COLUMN_PATH {
            get {
                return ResourceManager.GetString("IDS_LARGE_COLUMN_PATH", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_COLUMN_PREVIEW {
            get {
                return ResourceManager.GetString("IDS_LARGE_COLUMN_PREVIEW", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_COLUMN_SIZE {
            get {
                return ResourceManager.GetString("IDS_LARGE_COLUMN_SIZE", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_RESULTPAGE_DELETE {
            get {
                return ResourceManager.GetString("IDS_LARGE_RESULTPAGE_DELETE", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_RESULTPAGE_PREVIEWTOOLTIP {
            get {
                return ResourceManager.GetString("IDS_LARGE_RESULTPAGE_PREVIEWTOOLTIP", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_SELECTTARGET_TITLE {
            get {
                return ResourceManager.GetString("IDS_LARGE_SELECTTARGET_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_STARTSCAN_SCANNOW {
            get {
                return ResourceManager.GetString("IDS_LARGE_STARTSCAN_SCANNOW", resourceCulture);
            }
        }
        
        public static string IDS_LARGE_STARTSCAN_TITLE {
            get {
                return ResourceManager.GetString("IDS_LARGE_STARTSCAN_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_DELETE_CANCEL {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_DELETE_CANCEL", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_DELETE_FILEPATH {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_DELETE_FILEPATH", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_DELETE_OK {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_DELETE_OK", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_DELETE_SELECTOR {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_DELETE_SELECTOR", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_DELETE_TITLE {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_DELETE_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_SCANCOMPLETED {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_SCANCOMPLETED", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_SCANRESULT_SORTBY {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_SCANRESULT_SORTBY", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_SCANRESULT_SORTBYSIZE {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_SCANRESULT_SORTBYSIZE", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_SCANRESULT_TITLE {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_SCANRESULT_TITLE", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_SELECTDELETEFILES {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_SELECTDELETEFILES", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILE_STOPSCAN {
            get {
                return ResourceManager.GetString("IDS_LARGEFILE_STOPSCAN", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILES_SCANINFO {
            get {
                return ResourceManager.GetString("IDS_LARGEFILES_SCANINFO", resourceCulture);
            }
        }
        
        public static string IDS_LargeFiles_SearchTarget_Title {
            get {
                return ResourceManager.GetString("IDS_LargeFiles_SearchTarget_Title", resourceCulture);
            }
        }
        
        public static string IDS_LARGEFILES_SIZEDESC {
            get {
                return ResourceManager.GetString("IDS_LARGEFILES_SIZEDESC", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_CLEANINFO {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_CLEANINFO", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_CONGRATULATION {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_CONGRATULATION", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_DUPLICATES_DESCRIPTION {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_DUPLICATES_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_DUPLICATES_HISTORY_DESC {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_DUPLICATES_HISTORY_DESC", resourceCulture);
            }
        }
        
        public static string IDS_Overview_History_DuplicateFile {
            get {
                return ResourceManager.GetString("IDS_Overview_History_DuplicateFile", resourceCulture);
            }
        }
        
        public static string IDS_Overview_History_Info {
            get {
                return ResourceManager.GetString("IDS_Overview_History_Info", resourceCulture);
            }
        }
        
        public static string IDS_Overview_History_InternetFile {
            get {
                return ResourceManager.GetString("IDS_Overview_History_InternetFile", resourceCulture);
            }
        }
        
        public static string IDS_Overview_History_JunkFile {
            get {
                return ResourceManager.GetString("IDS_Overview_History_JunkFile", resourceCulture);
            }
        }
        
        public static string IDS_Overview_History_LargeFile {
            get {
                return ResourceManager.GetString("IDS_Overview_History_LargeFile", resourceCulture);
            }
        }
        
        public static string IDS_Overview_History_Title {
            get {
                return ResourceManager.GetString("IDS_Overview_History_Title", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_JUNK_DESCRIPTION {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_JUNK_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_JUNKFILE_HISTORY_DESC {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_JUNKFILE_HISTORY_DESC", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_LARGEFILE_HISTORY_DESC {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_LARGEFILE_HISTORY_DESC", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_LARGEFILES_DESCRIPTION {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_LARGEFILES_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_RESULT_INFORMATION_CALLOUT {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_RESULT_INFORMATION_CALLOUT", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_SCAN_RESULT {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_SCAN_RESULT", resourceCulture);
            }
        }
        
        public static string IDS_Overview_ScanNow_Callout1 {
            get {
                return ResourceManager.GetString("IDS_Overview_ScanNow_Callout1", resourceCulture);
            }
        }
        
        public static string IDS_Overview_ScanNow_Callout2 {
            get {
                return ResourceManager.GetString("IDS_Overview_ScanNow_Callout2", resourceCulture);
            }
        }
        
        public static string IDS_Overview_ScanProgress_ScanCategory {
            get {
                return ResourceManager.GetString("IDS_Overview_ScanProgress_ScanCategory", resourceCulture);
            }
        }
        
        public static string IDS_Overview_ScanProgress_StopScan {
            get {
                return ResourceManager.GetString("IDS_Overview_ScanProgress_StopScan", resourceCulture);
            }
        }
        
        public static string IDS_Overview_StartScan_ScanningOptions {
            get {
                return ResourceManager.GetString("IDS_Overview_StartScan_ScanningOptions", resourceCulture);
            }
        }
        
        public static string IDS_Overview_StartScan_SelectAll {
            get {
                return ResourceManager.GetString("IDS_Overview_StartScan_SelectAll", resourceCulture);
            }
        }
        
        public static string IDS_Overview_StartScan_Title {
            get {
                return ResourceManager.GetString("IDS_Overview_StartScan_Title", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_TASKSTATE_CANCELED {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_TASKSTATE_CANCELED", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_TASKSTATE_FINISHED {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_TASKSTATE_FINISHED", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_TASKSTATE_RUNNING {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_TASKSTATE_RUNNING", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_TASKSTATE_UNKNOWN {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_TASKSTATE_UNKNOWN", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_TASKSTATE_WAITING {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_TASKSTATE_WAITING", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_VIEWBUTTON {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_VIEWBUTTON", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_VIEWCANCELED {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_VIEWCANCELED", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_WEB_DESCRIPTION {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_WEB_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string IDS_OVERVIEW_WEBFILE_HISTORY_DESC {
            get {
                return ResourceManager.GetString("IDS_OVERVIEW_WEBFILE_HISTORY_DESC", resourceCulture);
            }
        }
        
        public static string IDS_Pane_Title_AllInOne {
            get {
                return ResourceManager.GetString("IDS_Pane_Title_AllInOne", resourceCulture);
            }
        }
        
        public static string IDS_Panel_ScanningInfo_LargeFiles {
            get {
                return ResourceManager.GetString("IDS_Panel_ScanningInfo_LargeFiles", resourceCulture);
            }
        }
        
        public static string IDS_Panel_Title_StartScan {
            get {
                return ResourceManager.GetString("IDS_Panel_Title_StartScan", resourceCulture);
            }
        }
        
        public static string IDS_RepeatScanTarget {
            get {
                return ResourceManager.GetString("IDS_RepeatScanTarget", resourceCulture);
            }
        }
        
        public static string IDS_Rescan {
            get {
                return ResourceManager.GetString("IDS_Rescan", resourceCulture);
            }
        }
        
        public static string IDS_SCANTARGET_COMMONFOLDER {
            get {
                return ResourceManager.GetString("IDS_SCANTARGET_COMMONFOLDER", resourceCulture);
            }
        }
        
        public static string IDS_SCANTARGET_CUSTOMFOLDER {
            get {
                return ResourceManager.GetString("IDS_SCANTARGET_CUSTOMFOLDER", resourceCulture);
            }
        }
        
        public static string IDS_SCANTARGET_DISKLABEL {
            get {
                return ResourceManager.GetString("IDS_SCANTARGET_DISKLABEL", resourceCulture);
            }
        }
        
        public static string IDS_SCANTARGET_REMOVABLEDISKLABLE {
            get {
                return ResourceManager.GetString("IDS_SCANTARGET_REMOVABLEDISKLABLE", resourceCulture);
            }
        }
        
        public static string IDS_SCANTARGET_SELECTDISK {
            get {
                return ResourceManager.GetString("IDS_SCANTARGET_SELECTDISK", resourceCulture);
            }
        }
        
        public static string IDS_TAB_Duplicates {
            get {
                return ResourceManager.GetString("IDS_TAB_Duplicates", resourceCulture);
            }
        }
        
        public static string IDS_TAB_LargeFiles {
            get {
                return ResourceManager.GetString("IDS_TAB_LargeFiles", resourceCulture);
            }
        }
        
        public static string IDS_TAB_Overview {
            get {
                return ResourceManager.GetString("IDS_TAB_Overview", resourceCulture);
            }
        }
        
        public static string IDS_TAB_TempFiles {
            get {
                return ResourceManager.GetString("IDS_TAB_TempFiles", resourceCulture);
            }
        }
        
        public static string IDS_TAB_WebFiles {
            get {
                return ResourceManager.GetString("IDS_TAB_WebFiles", resourceCulture);
            }
        }
        
        public static string IDS_Task_Description_Duplicate {
            get {
                return ResourceManager.GetString("IDS_Task_Description_Duplicate", resourceCulture);
            }
        }
        
        public static string IDS_Task_Description_LargeFile {
            get {
                return ResourceManager.GetString("IDS_Task_Description_LargeFile", resourceCulture);
            }
        }
        
        public static string IDS_Task_Description_TempFile {
            get {
                return ResourceManager.GetString("IDS_Task_Description_TempFile", resourceCulture);
            }
        }
        
        public static string IDS_Task_Description_WebFile {
            get {
                return ResourceManager.GetString("IDS_Task_Description_WebFile", resourceCulture);
            }
        }
        
        public static string IDS_Task_Name_Duplicate {
            get {
                return ResourceManager.GetString("IDS_Task_Name_Duplicate", resourceCulture);
            }
        }
        
        public static string IDS_Task_Name_InternetFile {
            get {
                return ResourceManager.GetString("IDS_Task_Name_InternetFile", resourceCulture);
            }
        }
        
        public static string IDS_Task_Name_JunkFile {
            get {
                return ResourceManager.GetString("IDS_Task_Name_JunkFile", resourceCulture);
            }
        }
        
        public static string IDS_Task_Name_LargeFile {
            get {
                return ResourceManager.GetString("IDS_Task_Name_LargeFile", resourceCulture);
            }
        }
        
        public static string IDS_Task_Summary_Duplicate {
            get {
                return ResourceManager.GetString("IDS_Task_Summary_Duplicate", resourceCulture);
            }
        }
        
        public static string IDS_Task_Summary_LargeFile {
            get {
                return ResourceManager.GetString("IDS_Task_Summary_LargeFile", resourceCulture);
            }
        }
        
        public static string IDS_Task_Summary_TempFile {
            get {
                return ResourceManager.GetString("IDS_Task_Summary_TempFile", resourceCulture);
            }
        }
        
        public static string IDS_Task_Summary_WebFile {
            get {
                return ResourceManager.GetString("IDS_Task_Summary_WebFile", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_ADDCUSTOMFOLDER {
            get {
                return ResourceManager.GetString("IDS_TEXT_ADDCUSTOMFOLDER", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_BUTTON_CLEANING_Upper {
            get {
                return ResourceManager.GetString("IDS_TEXT_BUTTON_CLEANING_Upper", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_Button_Stop {
            get {
                return ResourceManager.GetString("IDS_TEXT_Button_Stop", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_Button_Stop_Upper {
            get {
                return ResourceManager.GetString("IDS_TEXT_Button_Stop_Upper", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_ChooseACustomFolder {
            get {
                return ResourceManager.GetString("IDS_TEXT_ChooseACustomFolder", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_CleanInProgress {
            get {
                return ResourceManager.GetString("IDS_TEXT_CleanInProgress", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_CleanResult {
            get {
                return ResourceManager.GetString("IDS_TEXT_CleanResult", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_DiskSpaceUsed {
            get {
                return ResourceManager.GetString("IDS_TEXT_DiskSpaceUsed", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_DONE {
            get {
                return ResourceManager.GetString("IDS_TEXT_DONE", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_Finish {
            get {
                return ResourceManager.GetString("IDS_TEXT_Finish", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_FullScanNow_Description {
            get {
                return ResourceManager.GetString("IDS_TEXT_FullScanNow_Description", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_FullScanWillTakeAFewMinute {
            get {
                return ResourceManager.GetString("IDS_TEXT_FullScanWillTakeAFewMinute", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_ItemsCleaned {
            get {
                return ResourceManager.GetString("IDS_TEXT_ItemsCleaned", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_ItemsFound {
            get {
                return ResourceManager.GetString("IDS_TEXT_ItemsFound", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_Junk_Items {
            get {
                return ResourceManager.GetString("IDS_TEXT_Junk_Items", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_Junk_ListView_Title {
            get {
                return ResourceManager.GetString("IDS_TEXT_Junk_ListView_Title", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_Junk_SelectOneAction {
            get {
                return ResourceManager.GetString("IDS_TEXT_Junk_SelectOneAction", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Bak {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Bak", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Gid {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Gid", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Link {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Link", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Logs {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Logs", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Lostcluster {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Lostcluster", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Old {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Old", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Prefetch {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Prefetch", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_RecycleBin {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_RecycleBin", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Thumbnails {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Thumbnails", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_Tmp {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_Tmp", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_TmpFolder {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_TmpFolder", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_UnusedUpdates {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_UnusedUpdates", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_UserTempFiles {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_UserTempFiles", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkAction_Des_WinTempFiles {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkAction_Des_WinTempFiles", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkDescription {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkDescription", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_JunkFileFound {
            get {
                return ResourceManager.GetString("IDS_TEXT_JunkFileFound", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_LARGEFILE_PROGRESSINFO {
            get {
                return ResourceManager.GetString("IDS_TEXT_LARGEFILE_PROGRESSINFO", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_OnlyShowLargeThan {
            get {
                return ResourceManager.GetString("IDS_TEXT_OnlyShowLargeThan", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_Ready {
            get {
                return ResourceManager.GetString("IDS_TEXT_Ready", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_ScanInProgress {
            get {
                return ResourceManager.GetString("IDS_TEXT_ScanInProgress", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_ScanNow {
            get {
                return ResourceManager.GetString("IDS_TEXT_ScanNow", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_ScanNow_Upper {
            get {
                return ResourceManager.GetString("IDS_TEXT_ScanNow_Upper", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_ScanResult {
            get {
                return ResourceManager.GetString("IDS_TEXT_ScanResult", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_SCANRESULTSUMMARY_CANCELED {
            get {
                return ResourceManager.GetString("IDS_TEXT_SCANRESULTSUMMARY_CANCELED", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_SCANRESULTSUMMARY_DUPLICATEFORMAT {
            get {
                return ResourceManager.GetString("IDS_TEXT_SCANRESULTSUMMARY_DUPLICATEFORMAT", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_SCANRESULTSUMMARY_FINISHED {
            get {
                return ResourceManager.GetString("IDS_TEXT_SCANRESULTSUMMARY_FINISHED", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_SCANRESULTSUMMARY_JUNKFORMAT {
            get {
                return ResourceManager.GetString("IDS_TEXT_SCANRESULTSUMMARY_JUNKFORMAT", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_SCANRESULTSUMMARY_LARGEFORMAT {
            get {
                return ResourceManager.GetString("IDS_TEXT_SCANRESULTSUMMARY_LARGEFORMAT", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_SCANRESULTSUMMARY_RUNNING {
            get {
                return ResourceManager.GetString("IDS_TEXT_SCANRESULTSUMMARY_RUNNING", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_SCANRESULTSUMMARY_WEBFORMAT {
            get {
                return ResourceManager.GetString("IDS_TEXT_SCANRESULTSUMMARY_WEBFORMAT", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_SHOWFILESBY {
            get {
                return ResourceManager.GetString("IDS_TEXT_SHOWFILESBY", resourceCulture);
            }
        }
        
        public static string IDS_TEXT_Waiting {
            get {
                return ResourceManager.GetString("IDS_TEXT_Waiting", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Clean {
            get {
                return ResourceManager.GetString("IDS_WEB_Clean", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Clean_In_Progress {
            get {
                return ResourceManager.GetString("IDS_WEB_Clean_In_Progress", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Clean_Now {
            get {
                return ResourceManager.GetString("IDS_WEB_Clean_Now", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Cleaning {
            get {
                return ResourceManager.GetString("IDS_WEB_Cleaning", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Congratulations {
            get {
                return ResourceManager.GetString("IDS_WEB_Congratulations", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Items {
            get {
                return ResourceManager.GetString("IDS_WEB_Items", resourceCulture);
            }
        }
        
        public static string IDS_WEB_ItemsCleaned {
            get {
                return ResourceManager.GetString("IDS_WEB_ItemsCleaned", resourceCulture);
            }
        }
        
        public static string IDS_WEB_ItemsFound {
            get {
                return ResourceManager.GetString("IDS_WEB_ItemsFound", resourceCulture);
            }
        }
        
        public static string IDS_WEB_NOPROBLEMFOUND {
            get {
                return ResourceManager.GetString("IDS_WEB_NOPROBLEMFOUND", resourceCulture);
            }
        }
        
        public static string IDS_WEB_NOSECTIONPROBLEM {
            get {
                return ResourceManager.GetString("IDS_WEB_NOSECTIONPROBLEM", resourceCulture);
            }
        }
        
        public static string IDS_WEB_NOSECTIONPROBLEMFOUND {
            get {
                return ResourceManager.GetString("IDS_WEB_NOSECTIONPROBLEMFOUND", resourceCulture);
            }
        }
        
        public static string IDS_WEB_OptionName_Cache {
            get {
                return ResourceManager.GetString("IDS_WEB_OptionName_Cache", resourceCulture);
            }
        }
        
        public static string IDS_WEB_OptionName_Cookie {
            get {
                return ResourceManager.GetString("IDS_WEB_OptionName_Cookie", resourceCulture);
            }
        }
        
        public static string IDS_WEB_OptionName_FormData {
            get {
                return ResourceManager.GetString("IDS_WEB_OptionName_FormData", resourceCulture);
            }
        }
        
        public static string IDS_WEB_OptionName_History {
            get {
                return ResourceManager.GetString("IDS_WEB_OptionName_History", resourceCulture);
            }
        }
        
        public static string IDS_WEB_OptionName_Password {
            get {
                return ResourceManager.GetString("IDS_WEB_OptionName_Password", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Scan_In_Progress {
            get {
                return ResourceManager.GetString("IDS_WEB_Scan_In_Progress", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Scan_Mode_Description {
            get {
                return ResourceManager.GetString("IDS_WEB_Scan_Mode_Description", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Scan_Now {
            get {
                return ResourceManager.GetString("IDS_WEB_Scan_Now", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Scan_Result {
            get {
                return ResourceManager.GetString("IDS_WEB_Scan_Result", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Scan_Title {
            get {
                return ResourceManager.GetString("IDS_WEB_Scan_Title", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Scanning {
            get {
                return ResourceManager.GetString("IDS_WEB_Scanning", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Section_Chrome {
            get {
                return ResourceManager.GetString("IDS_WEB_Section_Chrome", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Section_Chrome_Description {
            get {
                return ResourceManager.GetString("IDS_WEB_Section_Chrome_Description", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Section_Firefox {
            get {
                return ResourceManager.GetString("IDS_WEB_Section_Firefox", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Section_Firefox_Description {
            get {
                return ResourceManager.GetString("IDS_WEB_Section_Firefox_Description", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Section_IE {
            get {
                return ResourceManager.GetString("IDS_WEB_Section_IE", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Section_IE_Description {
            get {
                return ResourceManager.GetString("IDS_WEB_Section_IE_Description", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Select_All {
            get {
                return ResourceManager.GetString("IDS_WEB_Select_All", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Start_Scan {
            get {
                return ResourceManager.GetString("IDS_WEB_Start_Scan", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Stop_Scan {
            get {
                return ResourceManager.GetString("IDS_WEB_Stop_Scan", resourceCulture);
            }
        }
        
        public static string IDS_WEB_TimeTips {
            get {
                return ResourceManager.GetString("IDS_WEB_TimeTips", resourceCulture);
            }
        }
        
        public static string IDS_WEB_Waiting {
            get {
                return ResourceManager.GetString("IDS_WEB_Waiting", resourceCulture);
            }
        }
        
        public static global::System.Drawing.Bitmap waiting {
            get {
                object obj = ResourceManager.GetObject("waiting", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
