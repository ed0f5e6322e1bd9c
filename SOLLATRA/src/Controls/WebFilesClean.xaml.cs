/*
 * Code-behind for the web-files scan-result page, bound to the static
 * WebFilesViewModel.WebFilesVM. On load it subscribes to the view model's task events, resets the
 * page's texts and buttons to the results state and sets the wizard bar. When nothing was found it
 * switches the page to a success state. The select-all handler copies IsCleanAllChecked to every
 * section and option, then recomputes whether cleaning is enabled.
 */
using System.Text;
using System.Windows.Controls;
using System.Windows;
using BELVIVEL.Controls;
using SOLLATRA.Data;
using SOLLATRA.ViewModel;
using SOLLATRA.Properties;


namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for WebFilesClean.xaml
    /// </summary>
    public partial class WebFilesClean : UserControl
    {
        WebFilesViewModel _vm;
        public WebFilesClean()
        {
            InitializeComponent();
            _vm = WebFilesViewModel.WebFilesVM;
            this.DataContext = _vm;
        }

        /// <summary>
        /// Restores the results view: clean controls are visible, the button is enabled as CanClean
        /// allows, texts come from resources, GuideResultCount is copied from FoundCount and
        /// severity is set to Error. OnLoaded may override these.
        /// </summary>
        void Reset()
        {
            _vm.ProgressPercent = -1;
            _vm.CheckboxCleanAllVisiblity = Visibility.Visible;
            _vm.ButtonCleanVisiblity = Visibility.Visible;
            _vm.EnableCleaning = _vm.CanClean();
            _vm.ButtonCleanText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Clean_Now");
            _vm.GuideTitleText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Scan_Result");
            _vm.GuideDescriptionText = Properties.Resources.ResourceManager.GetString("IDS_WEB_ItemsFound");
            _vm.GuideResultCount = _vm.FoundCount;
            _vm.TotalResultSeverity = "Error";
            _vm.ResultHeaderText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Select_All");
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The handler is removed in OnTaskEvent once a Finish task state arrives.
            _vm.TaskEvent += new TaskEventHandler(OnTaskEvent);
            this.Reset();
            MainControl.SollatraMainControl.SetWizardBar(BUTTONS.ALLBACK_NEXT_CANCEL_CHECKMARK);
            // This must come after Reset, which sets GuideResultCount. With zero items the page
            // shows the congratulations title with Success severity, and cleaning stays disabled.
            if (_vm.GuideResultCount == 0)
            {
                _vm.TotalResultSeverity = "Success";
                _vm.GuideTitleText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Congratulations");
                _vm.EnableCleaning = false;
            }
        }

        void OnTaskEvent(object sender, TaskEventArgs e)
        {
            if (e.TaskState == UserTaskState.Finish)
            {

                // Unsubscribing with a new delegate works because delegates with the same target
                // and method compare equal.
                _vm.TaskEvent -= new TaskEventHandler(OnTaskEvent);
                MainControl.SollatraMainControl.SetWizardBar(BUTTONS.ALLBACK_NEXT_CANCEL_CHECKMARK);
            }
        }

        void OnSelectAll(object sender, RoutedEventArgs e)
        {
            foreach (BrowserSection section in _vm.BrowserSections)
            {
                // Every section and each of its options take the select-all value. EnableCleaning
                // is then recomputed from the new selection.
                section.IsChecked = _vm.IsCleanAllChecked;
                foreach (var item in section.BrowserOptions)
                {
                    item.IsChecked = section.IsChecked;
                }
            }
            _vm.EnableCleaning = _vm.CanClean();

        }
    }
}
