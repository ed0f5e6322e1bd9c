/*
 * Shows the overview of scan results and drives the cleaning of junk and web files from it. On
 * load it first turns the checked scanning options into the shared section visibility flags, then
 * selects every visible section and fills the callout with either a size and count summary or a
 * warning. The page then listens to the junk and web view models' task events to swap progress
 * bars and to show a success callout after cleaning. The per-section check boxes and the
 * select-all box keep each other in step through OnSubCheckBox and SelectAll. Every decision reads
 * the SectionVisibility properties, so ApplySectionsVisibility must run before them.
 */
using BELVIVEL.Controls;
using SOLLATRA.Data;
using SOLLATRA.Utilities;
using SOLLATRA.ViewModel;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for OverViewScanResultPage.xaml
    /// </summary>
    public partial class OverViewScanResultPage : UserControl
    {
       
        public OverViewScanResultPage()
        {
            this.InitializeComponent();
            // Both view models are shared singletons, so these handlers hear task events from any
            // cleaning they run, not just cleaning started from this page.
            JunkFileViewModel.JunkFileVM.TaskEvent += new TaskEventHandler(JunkFileVM_TaskEvent);
            WebFilesViewModel.WebFilesVM.TaskEvent += new TaskEventHandler(WebFilesVM_TaskEvent);

            // Checked and Unchecked both route here, so any programmatic IsChecked change on a
            // visible sub box, including those made in SelectAll and OnLoaded, recomputes the
            // select-all box.
            OverViewResultBody.CheckBoxLargeFile.Checked += new RoutedEventHandler(OnSubCheckBox);
            OverViewResultBody.CheckBoxLargeFile.Unchecked += new RoutedEventHandler(OnSubCheckBox);
            OverViewResultBody.CheckBoxDuplicate.Checked += new RoutedEventHandler(OnSubCheckBox);
            OverViewResultBody.CheckBoxDuplicate.Unchecked += new RoutedEventHandler(OnSubCheckBox);
            OverViewResultBody.OverViewJunkFilesResultItem.CheckBoxJunkFile.Checked += new RoutedEventHandler(OnSubCheckBox);
            OverViewResultBody.OverViewJunkFilesResultItem.CheckBoxJunkFile.Unchecked += new RoutedEventHandler(OnSubCheckBox);
            
            OverViewResultBody.OverViewWebFilesResultItem.CheckBoxWebFile.Checked += new RoutedEventHandler(OnSubCheckBox);
            OverViewResultBody.OverViewWebFilesResultItem.CheckBoxWebFile.Unchecked += new RoutedEventHandler(OnSubCheckBox);

        }
       
        /// <summary>
        /// Task events are marshalled with the synchronous Dispatcher.Invoke because the progress
        /// bars and callout are UI elements; the raising thread waits until the update has run.
        /// </summary>
        void JunkFileVM_TaskEvent(object sender, TaskEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // While junk cleaning runs, only the junk progress bar is shown, so the two bars
                // never show at once.
                if (JunkFileViewModel.JunkFileVM.JunkModelState == JunkFileViewModel.JunkTaskState.Cleaning && e.TaskState == UserTaskState.Running)
                {
                    ProgressBar_Junk.Visibility = Visibility.Visible;
                    
                    ProgressBar_Web.Visibility = Visibility.Collapsed;

                }
                else if(JunkFileViewModel.JunkFileVM.JunkModelState == JunkFileViewModel.JunkTaskState.CleanFinish && e.TaskState == UserTaskState.Finish && MainViewModel.MainVM.SectionVisibilityLargeFiles == Visibility.Collapsed && 
                        MainViewModel.MainVM.SectionVisibilityDuplicateFiles == Visibility.Collapsed)
                {
                    this.theCallout.Severity = Severity.Success;
                    this.textGuideTitle.Text = SOLLATRA.Properties.Resources.IDS_OVERVIEW_CONGRATULATION;
                    this.calloutText.Text = string.Format(SOLLATRA.Properties.Resources.IDS_OVERVIEW_CLEANINFO,JunkFileViewModel.JunkFileVM.CleanedCount+WebFilesViewModel.WebFilesVM.CleanedCount);
                }
            }));
        }
        /// <summary>
        /// Mirror of JunkFileVM_TaskEvent for the web cleaner: Fix_Fixing with Running shows the
        /// web bar, and Fix_Done with Finish shows the same combined success message.
        /// </summary>
        void WebFilesVM_TaskEvent(object sender, TaskEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (WebFilesViewModel.WebFilesVM.ProgressStatus == WebFilesProgressStatus.Fix_Fixing && e.TaskState == UserTaskState.Running)
                {
                    ProgressBar_Web.Visibility = Visibility.Visible;

                    ProgressBar_Junk.Visibility = Visibility.Collapsed;
                    
                    
                }
                else if(WebFilesViewModel.WebFilesVM.ProgressStatus == WebFilesProgressStatus.Fix_Done && e.TaskState == UserTaskState.Finish && MainViewModel.MainVM.SectionVisibilityLargeFiles == Visibility.Collapsed &&
                        MainViewModel.MainVM.SectionVisibilityDuplicateFiles == Visibility.Collapsed)
                {
                    this.theCallout.Severity = Severity.Success;
                    this.textGuideTitle.Text = SOLLATRA.Properties.Resources.IDS_OVERVIEW_CONGRATULATION;
                    this.calloutText.Text = string.Format(SOLLATRA.Properties.Resources.IDS_OVERVIEW_CLEANINFO, JunkFileViewModel.JunkFileVM.CleanedCount + WebFilesViewModel.WebFilesVM.CleanedCount);
                }
            }));
        }

        /// <summary>
        /// The select-all box becomes checked only when no visible section box is unchecked;
        /// otherwise it is cleared.
        /// </summary>
        void OnSubCheckBox(object sender, RoutedEventArgs e)
        {
            if (IsSelectUnselectAll(true))
            {
                CheckBoxSelectAll.IsChecked = true;
            }
            else
            {
                CheckBoxSelectAll.IsChecked = false;
            }
        }

        /// <summary>
        /// With bSelect true, returns false as soon as a visible section's box is exactly false; a
        /// null IsChecked does not equal false, so an indeterminate box does not block select-all.
        /// Hidden sections are skipped entirely.
        /// </summary>
        bool IsSelectUnselectAll(bool bSelect)
        {
            if (MainViewModel.MainVM.SectionVisibilityLargeFiles == Visibility.Visible)
            {
                if (OverViewResultBody.CheckBoxLargeFile.IsChecked == !bSelect)
                {
                    return false;
                }
            }
            if (MainViewModel.MainVM.SectionVisibilityDuplicateFiles == Visibility.Visible)
            {
                if (OverViewResultBody.CheckBoxDuplicate.IsChecked == !bSelect)
                {
                    return false;
                }
            }

            if (MainViewModel.MainVM.SectionVisibilityJunkFiles == Visibility.Visible)
            {
                if (OverViewResultBody.OverViewJunkFilesResultItem.CheckBoxJunkFile.IsChecked == !bSelect)
                {
                    return false;
                }
            }
            if (MainViewModel.MainVM.SectionVisibilityWebFiles == Visibility.Visible)
            {
                if (OverViewResultBody.OverViewWebFilesResultItem.CheckBoxWebFile.IsChecked == !bSelect)
                {
                    return false;
                }
            }
            return true;
        }

        void OnSelectAll(object sender, RoutedEventArgs e)
        {
            // IsChecked may be null for a three-state box; SelectAll receives it unchanged.
            CheckBox checkBox = sender as CheckBox;
            SelectAll(checkBox.IsChecked);
        }

        /// <summary>
        /// Pushes the select-all state to each visible section, both to its check box and to the
        /// view model options behind it; hidden sections keep their state.
        /// </summary>
        void SelectAll(bool? isChecked)
        {
            if (MainViewModel.MainVM.SectionVisibilityLargeFiles == Visibility.Visible)
            {
                OverViewResultBody.CheckBoxLargeFile.IsChecked = isChecked;
                
            }

            if (MainViewModel.MainVM.SectionVisibilityDuplicateFiles == Visibility.Visible)
            {
                OverViewResultBody.CheckBoxDuplicate.IsChecked = isChecked;
            }
            if (MainViewModel.MainVM.SectionVisibilityJunkFiles == Visibility.Visible)
            {
                OverViewResultBody.OverViewJunkFilesResultItem.CheckBoxJunkFile.IsChecked = isChecked;
                foreach (var option in JunkFileViewModel.JunkFileVM.SelectedActions)
                {
                    // A null state is treated as unselected for the individual junk actions.
                    option.IsSelected = isChecked.HasValue && isChecked.Value;
                }
                // Here null counts as enabled, so the clean button is disabled only when the state
                // is exactly false.
                OverViewResultBody.OverViewJunkFilesResultItem.btnCleanNow.IsEnabled = !isChecked.HasValue || isChecked.Value; 
            }
            if (MainViewModel.MainVM.SectionVisibilityWebFiles == Visibility.Visible)
            {
                // Only browser sections that are themselves visible are changed, and each option
                // follows its section's flag; EnableCleaning is then recomputed from the resulting
                // selection.
                WebFilesViewModel.WebFilesVM.IsCleanAllChecked = isChecked.HasValue && isChecked.Value;
                foreach (BrowserSection browserSection in WebFilesViewModel.WebFilesVM.BrowserSections)
                {
                    if (browserSection.SectionVisibility == Visibility.Visible)
                    {
                        browserSection.IsChecked = WebFilesViewModel.WebFilesVM.IsCleanAllChecked;
                        foreach (var option in browserSection.BrowserOptions)
                        {
                            option.IsChecked = browserSection.IsChecked;
                        }
                    }
                }
                WebFilesViewModel.WebFilesVM.EnableCleaning = WebFilesViewModel.WebFilesVM.CanClean();
            }
        }

        /// <summary>
        /// Matches each scanning option to a section by comparing its SectionName with the
        /// localized task name resources; a name matching none of them is ignored, and a section
        /// absent from the list keeps its previous visibility value.
        /// </summary>
        private void ApplySectionsVisibility()
        {
            Visibility visibility;
            foreach (var section in MainViewModel.MainVM.LstScanningOption)
            {
                visibility = section.IsChecked ? Visibility.Visible : Visibility.Collapsed;
                if (section.SectionName.Equals(Properties.Resources.IDS_Task_Name_LargeFile))
                {
                    MainViewModel.MainVM.SectionVisibilityLargeFiles = visibility;
                }
                else if (section.SectionName.Equals(Properties.Resources.IDS_Task_Name_Duplicate))
                {
                    MainViewModel.MainVM.SectionVisibilityDuplicateFiles = visibility;
                }
                else if (section.SectionName.Equals(Properties.Resources.IDS_Task_Name_JunkFile))
                {
                    MainViewModel.MainVM.SectionVisibilityJunkFiles = visibility;
                    // The junk result check box is also set to follow the option, so a junk scan
                    // that was not chosen starts unchecked.
                    OverViewResultBody.OverViewJunkFilesResultItem.CheckBoxJunkFile.IsChecked = section.IsChecked;
                }
                else if (section.SectionName.Equals(Properties.Resources.IDS_Task_Name_InternetFile))
                {
                    MainViewModel.MainVM.SectionVisibilityWebFiles = visibility;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Sets the wizard bar buttons to the home and settings pair.
            MainControl.SollatraMainControl.SetWizardBar(BELVIVEL.Controls.BUTTONS.HOME_FIX | BELVIVEL.Controls.BUTTONS.SETTINGS);

            this.ApplySectionsVisibility();
            this.textGuideTitle.Text = SOLLATRA.Properties.Resources.IDS_OVERVIEW_SCAN_RESULT;
            // Both progress values are reset to NaN before any cleaning starts from this page.
            WebFilesViewModel.WebFilesVM.ProgressPercent = double.NaN;
            JunkFileViewModel.JunkFileVM.ProgressPercent = double.NaN;
            // Both the box and the sections are set explicitly, so every visible section starts
            // selected whatever state was left from an earlier visit.
            CheckBoxSelectAll.IsChecked = true;
            SelectAll(true);
            
           
            // With only junk and web results, the callout sums both finders, e.g. 300 MB junk plus
            // 200 MB web is formatted as one size, and 40 plus 10 items gives a count of 50.
            if ((MainViewModel.MainVM.SectionVisibilityLargeFiles == Visibility.Collapsed) && (MainViewModel.MainVM.SectionVisibilityDuplicateFiles == Visibility.Collapsed))
            {
                this.theCallout.Severity = Severity.Info;
                UInt64 dFoundedSize = JunkFileViewModel.JunkFileVM.FoundSize + WebFilesViewModel.WebFilesVM.FoundSize;
                UInt64 iFoundedCount = JunkFileViewModel.JunkFileVM.FoundCount + WebFilesViewModel.WebFilesVM.FoundCount;
                this.calloutText.Text = String.Format(SOLLATRA.Properties.Resources.IDS_TEXT_SCANRESULTSUMMARY_JUNKFORMAT, SOLLATRAUtilities.FormatBytes(dFoundedSize), iFoundedCount);
            }
            else
            {
                // Any large-file or duplicate section makes the callout a warning with fixed text
                // instead of a summary.
                this.theCallout.Severity = Severity.Warning;
                this.calloutText.Text = SOLLATRA.Properties.Resources.IDS_OVERVIEW_RESULT_INFORMATION_CALLOUT;
            }

            if (MainViewModel.MainVM.SectionVisibilityLargeFiles == Visibility.Visible)
            {
                // For a rescan the large-file box is unchecked and disabled; unchecking raises
                // Unchecked, so OnSubCheckBox clears the select-all box set just above.
                if (LargeFilesFinderViewModel.LargeFilesVM.IsRescan == true)
                {
                    OverViewResultBody.CheckBoxLargeFile.IsChecked = false;
                    OverViewResultBody.CheckBoxLargeFile.IsEnabled = false;
                    OverViewResultBody.LargeFileViewButton.Content = SOLLATRA.Properties.Resources.IDS_OVERVIEW_VIEWCANCELED;

                }
                else
                {
                    OverViewResultBody.LargeFileViewButton.Content = SOLLATRA.Properties.Resources.IDS_OVERVIEW_VIEWBUTTON;
                }
            }

            if (MainViewModel.MainVM.SectionVisibilityDuplicateFiles == Visibility.Visible)
            {
                // Same rescan handling for duplicates, which also clears the select-all box
                // through OnSubCheckBox.
                if (DuplicatesFinderViewModel.DuplicatesVM.IsRescan == true)
                {
                    OverViewResultBody.CheckBoxDuplicate.IsChecked = false;
                    OverViewResultBody.CheckBoxDuplicate.IsEnabled = false;
                    OverViewResultBody.btnViewDuplicate.Content = SOLLATRA.Properties.Resources.IDS_OVERVIEW_VIEWCANCELED;
                }
                else
                {
                    OverViewResultBody.btnViewDuplicate.Content = SOLLATRA.Properties.Resources.IDS_OVERVIEW_VIEWBUTTON;
                }
            }
         
        }
       
    }

    /// <summary>
    /// Maps a WebFilesProgressStatus to Visible only for Fix_Done; any other status or non-status
    /// value gives Hidden, which keeps the element's layout space.
    /// </summary>
    class DoneTextConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is WebFilesProgressStatus)
            {
                WebFilesProgressStatus status = (WebFilesProgressStatus)value;
                if (status == WebFilesProgressStatus.Fix_Done)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; the converter cannot turn visibility back into a status.
            throw new NotSupportedException();
        }

        #region MarkupExtension

        private static DoneTextConverter Instance = new DoneTextConverter();
        /// <summary>
        /// XAML that uses the converter as a markup extension receives the one shared static
        /// instance rather than a new converter each time.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }
        #endregion
    }
}
