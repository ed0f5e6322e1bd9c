/*
 * Shows the problem groups read from ProblemManager, tracks how many are selected, and starts a
 * scan or a fix followed by a progress window. ReLoadProblems rebuilds the group list as
 * ProblemsControl's DataContext and resets the counters and buttons. The selected-count text
 * follows ProblemManager's static events, which are subscribed only while the control is loaded. A
 * fix marks the chosen problems, starts it, closes the list handle and waits on the progress
 * window. The result either reloads the page or navigates to "reports"; a finished scan that
 * leaves no problems goes to "home".
 */
namespace ProblemsPageWPFUI.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using BELVIVEL.Common;
    using ProblemsPageWPFUI.Classes;
    using ProblemsPageWPFUI.Properties;
    using ProblemsPageWPFUI.Dialogs;

    /// <summary>
    /// Interaction logic for ProblemsPageControl.xaml
    /// </summary>
    public partial class ProblemsPageControl : UserControl
    {
        public ProblemsPageControl()
        {
            this.InitializeComponent();

            ProblemManager.SCANMODE Mode = ProblemManager.GetScanMode();
            // The Scan Now button is shown only in manual scan mode; Hidden, unlike Collapsed,
            // keeps its layout space.
            BtnScanNow.Visibility = (Mode == ProblemManager.SCANMODE.Manual) ? Visibility.Visible : Visibility.Hidden;

            // The first load happens here, before the Loaded handler subscribes to
            // ReloadProblemEvent.
            ReLoadProblems();
        }

        void ProblemManager_ReloadProblemEvent()
        {
            ReLoadProblems();
        }

        private void ReLoadProblems()
        {
            // The selected-count text restarts at 0 and Fix Selected is disabled below; the list
            // handle is requested before the count and groups are read.
            TotalProblem.Text = String.Format(Properties.Resources.IDS_PROBLEMSSELECTED, 0);
            ProblemManager.GetProblemsListHandle();

            int ProblemCount = ProblemManager.GetProblemsCount();
            ProblemWarning.Text = String.Format(Properties.Resources.IDS_PROBLEMAFFECT, ProblemCount);
            // The returned groups become the DataContext that GetSelectedProblem, GetProblemCount
            // and DoFix later cast to ObservableCollection<ProblemGroup>.
            ProblemsControl.DataContext = ProblemManager.GetAllProblems(ProblemCount);

            BtnFixSelect.IsEnabled = false;

            ProblemManager.SCANMODE Mode = ProblemManager.GetScanMode();
            BtnScanNow.Visibility = (Mode == ProblemManager.SCANMODE.Manual) ? Visibility.Visible : Visibility.Hidden;

            // UpdateLayout forces a layout pass, so ActualWidth and ActualHeight reflect the new
            // content before the clip rectangle is sized from them.
            ScrollView.UpdateLayout();
            ClipRect.Rect = new Rect(0, 0, ScrollView.ActualWidth, ScrollView.ActualHeight);
        }

        void ProblemManager_ProblemSelectedChangedEvent(int count)
        {
            TotalProblem.Text = string.Format(Properties.Resources.IDS_PROBLEMSSELECTED, count);
            // Fix Selected is enabled only while at least one problem is selected: a count of 2
            // shows 2 in the text and enables it, while 0 disables it.
            BtnFixSelect.IsEnabled = (count != 0);
        }

        private void FixSelected(object sender, RoutedEventArgs e)
        {
            DoFix(FixType.Selected);
        }

        private void FixAll(object sender, RoutedEventArgs e)
        {
            DoFix(FixType.All);
        }

        private void ScanNow(object sender, RoutedEventArgs e)
        {
            // Scanning requires a list that has already been loaded.
            if (ProblemsControl.DataContext == null)
            {
                return;
            }

            ProblemManager.ScanNow();

            // The result is treated as a cancel flag. On true, the running operation is stopped,
            // program data is refreshed and the page is reloaded.
            bool bCancel = ProgressWnd.StartGetProgressMsg(false);

            if (bCancel == true)
            {
                ProblemManager.StopFixing();
                WPFData.ProgramData.Current.UpdateData();
                ReLoadProblems();
            }
            else
            {
                WPFData.ProgramData.Current.UpdateData();

                // When the scan leaves no problems, the page navigates home instead of showing an
                // empty list.
                if (WPFData.ProgramData.Current.ProblemsCount == 0)
                {
                    Commands.GoTo.Execute("home", this);
                }
                else
                {
                    ReLoadProblems();
                }
            }
        }

        /// <summary>
        /// Counts the selected problems across every group and, as a side effect, marks each of
        /// them with SetShouldFixedIndex; unselected problems are not set back to false here.
        /// </summary>
        private int GetSelectedProblem()
        {
            int NumSelected = 0;

            ObservableCollection<ProblemGroup> GroupList = (ObservableCollection<ProblemGroup>)ProblemsControl.DataContext;
            foreach (ProblemGroup group in GroupList)
            {
                foreach (Problem aProblem in group.ProblemItems)
                {
                    if (aProblem.IsSelected == true)
                    {
                        NumSelected++;
                        ProblemManager.SetShouldFixedIndex(aProblem.Index, true);
                    }
                }
            }

            return NumSelected;
        }

        /// <summary>
        /// Counts every problem in every group, regardless of selection.
        /// </summary>
        private int GetProblemCount()
        {
            int NumSelected = 0;

            ObservableCollection<ProblemGroup> GroupList = (ObservableCollection<ProblemGroup>)ProblemsControl.DataContext;
            foreach (ProblemGroup group in GroupList)
            {
                foreach (Problem aProblem in group.ProblemItems)
                {
                    NumSelected++;
                }
            }

            return NumSelected;
        }

        private void DoFix(FixType mode)
        {
            if (ProblemsControl.DataContext == null)
            {
                return;
            }

            if (mode == FixType.Selected)
            {
                // Selected mode marks the chosen problems here, and with none selected it shows a
                // message and starts no fix. All mode skips this step.
                int iNumSelect = GetSelectedProblem();

                if (iNumSelect == 0)
                {
                    MessageBox.Show(Properties.Resources.IDS_SELECT_ONE_PROBLEM);
                    return;
                }
            }

            ProblemManager.FixFoundProblem(mode);

            // The list handle is closed after the fix starts; after a cancel, ReLoadProblems
            // reopens it through GetProblemsListHandle.
            ProblemManager.CloseProblemListHandle();

            bool bCancel = ProgressWnd.StartGetProgressMsg(true);

            if (bCancel == true)
            {
                ProblemManager.StopFixing();
                WPFData.ProgramData.Current.UpdateData();
                ReLoadProblems();
            }
            else
            {
                WPFData.ProgramData.Current.UpdateData();
                // A fix that completes without cancel leaves this page for the reports view.
                Commands.GoTo.Execute("reports", this);
            }
        }

        /// <summary>
        /// Reads the fixed-problem info, stores the fixed count on finishedControl and returns the
        /// fixed problems as groups, closing the fixed-problem handle before returning.
        /// </summary>
        private ObservableCollection<ProblemGroup> MockupProblems(FixProblemFinishedControl finishedControl)
        {
            ObservableCollection<ProblemGroup> GroupList = null;

            //if use mockup without close handle, two handle will work together... very bad idea...
            ProblemManager.GetFixedProblemInfo();

            int ProblemCount = ProblemManager.GetFixedProblemsCount();
            finishedControl.FixedCount = ProblemCount;
            GroupList = ProblemManager.GetFixedProblemsByIndex(ProblemCount);

            //close handle
            ProblemManager.CloseFixedProblem();
            //although close handle, GroupList still store data...

            return GroupList;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //default hidden, because canvas fill whole scrollviewer, may be beyond window when ReLoadProblems()
            //in constructor, so performance is low..
            ClipRect.Rect = new Rect(0, 0, ScrollView.ActualWidth, ScrollView.ActualHeight);

            // These are static events, added on each Loaded because the overview's tabs unload
            // the page. UserControl_Unloaded removes both handlers, otherwise the static events
            // would keep this control alive.
            ProblemManager.ProblemSelectedChangedEvent += new ProblemManager.ProblemSelectedChangedHandler(ProblemManager_ProblemSelectedChangedEvent);
            ProblemManager.ReloadProblemEvent += new ProblemManager.ReloadProblemHandler(ProblemManager_ReloadProblemEvent);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // These must be the same handler methods added in UserControl_Loaded, so the static
            // events drop this instance.
            ProblemManager.ProblemSelectedChangedEvent -= new ProblemManager.ProblemSelectedChangedHandler(ProblemManager_ProblemSelectedChangedEvent);
            ProblemManager.ReloadProblemEvent -= new ProblemManager.ReloadProblemHandler(ProblemManager_ReloadProblemEvent);
        }

        private void OnClipBorderSizeChanged(object sender, SizeChangedEventArgs e)
        {
           // Keeps the clip rectangle matching ClipBorder's current size on every resize, so
           // content beyond the visible area stays clipped.
           ClipRect.Rect = new Rect(0, 0, ClipBorder.ActualWidth, ClipBorder.ActualHeight);
        }
    }
}
