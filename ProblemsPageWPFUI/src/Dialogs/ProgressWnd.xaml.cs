namespace ProblemsPageWPFUI.Dialogs
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using ProblemsPageWPFUI.Classes;
    using ProblemsPageWPFUI.Controls;
    using ProblemsPageWPFUI.Properties;

    /// <summary>
    /// Interaction logic for ProgressWnd.xaml
    /// </summary>
    public partial class ProgressWnd : Window
    {
        #region Properties

        /// <summary>
        /// Gets or sets flag used to indicate if the user cancelled the modal progress dialog
        /// </summary>
        private bool bCancel { get; set; }

        /// <summary>
        /// Gets or sets a flag to indicate whether in-process is in running or fixing mode
        /// </summary>
        private bool bIsFixing { get; set; }

        /// <summary>
        /// Gets or sets the current tool's current progress value
        /// </summary>
        private int iCurrentToolCurrentProgressValue { get; set; }

        /// <summary>
        /// Gets or sets the current tool's max progress value
        /// </summary>
        private int iCurrentToolMaxProgressValue { get; set; }

        /// <summary>
        /// Gets or sets the overall progress's current progress value
        /// </summary>
        private double dOverallCurrentProgressValue { get; set; }

        /// <summary>
        /// Gets or sets the overall progress's max progress value
        /// </summary>
        private double dOverallMaxProgressValue { get; set; }

        /// <summary>
        /// Gets or sets this run's total number of tools run
        /// </summary>
        private int iTotalNumToolsToRun { get; set; }

        /// <summary>
        /// Gets or sets the number of tools so far that are completed with their task
        /// </summary>
        private int iNumToolsCurrentlyCompleted { get; set; }

        /// <summary>
        /// Gets or sets the number of tools that were completed by fixing an issue
        /// </summary>
        private int iNumToolsFixed { get; set; }

        /// <summary>
        /// Gets or sets the number of tools that were completed and the issue was not fixed
        /// </summary>
        private int iNumToolsCanNotFix { get; set; }

        #endregion

        // For WaitBar display
        private AnimationClock overallProgressClock;

        // For managing the Elapsed Time display
        private Stopwatch toolElapsedTime;

        // For managing the Elapsed Time display
        private DispatcherTimer stopwatchTimer;

        // For receiving the progress messages of the running tools
        private ProgressMsgGetter msgGetter;

        public ProgressWnd()
        {
            this.InitializeComponent();

            // set this member to false, this will be changed when progresswnd is closed.
            FixProgressContext.Instance.FixingFinished = false;

            // Initialize WaitBar animation
            this.overallProgressClock = null;

            // Initialize Stopwatch timer
            this.toolElapsedTime = new Stopwatch();

            this.stopwatchTimer = new DispatcherTimer();
            // A one-second tick matches the whole-second resolution of the elapsed-time text.
            this.stopwatchTimer.Interval = new TimeSpan(0, 0, 1);
            this.stopwatchTimer.Tick += this.OnStopwatchTimerEvent;

            // Hook up the close method of the progress winodw to
            // control's delegate
            this.ProgressCtrl.delegateStop = this.OnCancel;

            // All delegates are assigned before Start, so no message arrives while a handler is
            // still unset.
            this.msgGetter = new ProgressMsgGetter();
            this.msgGetter._delegateAllStart = this.OnAllStart;
            this.msgGetter._delegateOneTaskStart = this.OnOneTaskStart;
            this.msgGetter._delegateSetIndividualMaxProgress = this.OnSetIndividualMaxProgress;
            this.msgGetter._delegateSetOverallMaxProgress = this.OnSetOverallMaxProgress;
            this.msgGetter._delegateUpdateIndividualProgress = this.OnUpdateIndividualProgress;
            this.msgGetter._delegateUpdateOverallProgress = this.OnUpdateOverallProgress;
            this.msgGetter._delegateShowMessage = this.OnShowMessage;
            this.msgGetter._delegateOneTaskEnd = this.OnOneTaskEnd;
            this.msgGetter._delegateAllEnd = this.OnAllEnd;

            // Start message loop thread
            this.msgGetter.Start();
        }

        /// <summary>
        /// Found this to be the best way to display a modal dialog from another thread.
        /// </summary>
        /// <param name="bIsFixing"></param>
        static public bool StartGetProgressMsg(bool bIsFixing)
        {
            ProgressWnd w = null;
            w = new ProgressWnd();
            // Owner must be set before ShowDialog for CenterOwner to place the window.
            w.Owner = Application.Current.MainWindow;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.ProgressCtrl.Title_TextBox.Text = bIsFixing ? Properties.Resources.IDS_FIX_PROGRESS : Properties.Resources.IDS_SCAN_PROGRESS;
            w.bIsFixing = bIsFixing;
            // Blocks until the window closes by Stop, by OnAllEnd, or by the close timer.
            w.ShowDialog();

            // Stop the message loop thread
            w.msgGetter.Stop();

            // True only when the user pressed Stop; a normal finish leaves it false.
            return w.bCancel;
        }

        /// <summary>
        /// This callback is called when user clicks the Cancel button.  It sets the bCancel param,
        /// and closes the form.
        /// </summary>
        private void OnCancel()
        {
            // Set before Close so StartGetProgressMsg reads it after ShowDialog returns.
            this.bCancel = true;
            this.Close();
        }

        /// <summary>
        /// This call back is called when all the tools to run have signalled their start.  Pass in
        /// the starter message
        /// </summary>
        /// <param name="iNumTotalToolsToRun"></param>
        /// <param name="sText"></param>
        public void OnAllStart(int iNumTotalToolsToRun, string sText)
        {
            // Initialize state
            this.iTotalNumToolsToRun = iNumTotalToolsToRun;
            // Counters restart with every run, so the fixed and not-fixed texts show 0 of the
            // total until tools finish.
            this.iNumToolsCurrentlyCompleted = 0;
            this.iNumToolsCanNotFix = 0;
            this.iNumToolsFixed = 0;

            // The overall bar is always scaled 0..100. OnUpdateOverallProgress converts reports
            // into that range using dOverallMaxProgressValue, which defaults to 100 until
            // OnSetOverallMaxProgress replaces it.
            this.ProgressCtrl.OverallProgress_ProgressBar.Minimum = 0;
            this.ProgressCtrl.OverallProgress_ProgressBar.Maximum = 100;
            this.ProgressCtrl.OverallProgress_ProgressBar.Value = 0;
            this.dOverallMaxProgressValue = 100;

            this.ProgressCtrl.ProblemsFixed_TextBlock.Text =
                string.Format(Properties.Resources.IDS_PROBLEMSFIXED, this.iNumToolsFixed, this.iTotalNumToolsToRun);
            this.ProgressCtrl.ProblemsNotFixed_TextBlock.Text =
                string.Format(Properties.Resources.IDS_COULDNOTFIXED, this.iNumToolsCanNotFix, this.iTotalNumToolsToRun);
        }

        /// <summary>
        /// This callback is called once when a run tool/task begins to set up the state of its corresponding
        /// visual elements.
        /// </summary>
        /// <param name="iEngine"></param>
        public void OnOneTaskStart(int iEngine)
        {
            // Display the status/state of the specific process/tool that is being executed
            this.ProgressCtrl.RepairingProblemsLabel_TextBlock.Text = this.bIsFixing ? Properties.Resources.IDS_REPAIRPROBLEMS : Properties.Resources.IDS_SCANPROBLEMS;
            // The engine number is cast straight to the task index enumeration to look up the
            // display name.
            this.ProgressCtrl.RepairingProblemsToolName_TextBlock.Text = " - " + Problem.TaskIndex2Name((Problem.StatusMonitorTaskIndex)iEngine);

            // Reset the current tools progress info
            this.ProgressCtrl.IndividualProgress_ProgressBar.Minimum = 0;
            // Both the bar and the local value are reset because progress only advances when a
            // report exceeds the local value. Without the reset, the next tool's early reports
            // would be ignored.
            this.ProgressCtrl.IndividualProgress_ProgressBar.Value = 0;
            this.iCurrentToolCurrentProgressValue = 0;
        }

        /// <summary>
        /// This callback is called for a specific tool right at the beginning of its execution wtih an
        /// iMax equaling one of the following:
        /// 0: then you need to determine what your max progress value is for on current tool
        /// -1: show wait bar
        /// otherwise: iMax is the max progress value
        ///
        /// The length of the progress bar is 100.  We need to calculate how much each message is worth.
        /// For the overall progress bar, each task is worth TotalNumTools / 100 in progress.  Then
        /// they are added up as they complete.
        ///
        /// </summary>
        /// <param name="iMax"></param>
        /// <param name="strMessage"></param>
        public void OnSetIndividualMaxProgress(int iMax, string strMessage)
        {
            // 0: then you need to determine what your max progress value is for on current tool, do nothing
            // -1: show wait bar
            // otherwise: iMax is the max progress value
            if (!FixProgressContext.Instance.ShowWaitBar)
            {
                // Only switches on while it is off. Once a tool reports -1, the wait bar stays on
                // until OnOneTaskEnd clears it, whatever maximum later calls pass.
                FixProgressContext.Instance.ShowWaitBar = (-1 == iMax);

                if (FixProgressContext.Instance.ShowWaitBar)
                {
                    // Restart zeroes the stopwatch so the elapsed time counts from this tool's
                    // start, not the previous tool's.
                    this.toolElapsedTime.Restart();
                    this.stopwatchTimer.Start();
                }
            }

            // Stored even when it is 0 or -1; OnUpdateIndividualProgress clamps against this
            // value.
            this.ProgressCtrl.IndividualProgress_ProgressBar.Maximum = iMax;
            this.iCurrentToolMaxProgressValue = iMax;

            if (!string.IsNullOrWhiteSpace(strMessage))
            {
                this.ProgressCtrl.ProgressBarStatusText_TextBlock.Text = strMessage;
            }
        }

        /// <summary>
        /// This sets the OVERALL PROGRESS BAR max value based on the number of tools that will be run.
        /// </summary>
        /// <param name="iMax"></param>
        /// <param name="strMessage"></param>
        public void OnSetOverallMaxProgress(int iMax, string strMessage)
        {
            // 100 is the best choice if progress bar control is initialized with <  ... IsIndeterminate="False" Minimum="0" Maximum="100" ... >
            this.dOverallMaxProgressValue = iMax;
        }

        /// <summary>
        /// This callback is called every once in a while to update a tools current progress in its
        /// individual task.  When set to normal, the message says "Progress: 10%", but it's in
        /// the form "Progress: MSG"
        /// </summary>
        /// <param name="iProgress"></param>
        /// <param name="strMessage"></param>
        public void OnUpdateIndividualProgress(int iProgress, string strMessage)
        {
            // Caps reports above the tool's maximum, so with a maximum of 50 a report of 60 counts
            // as 50.
            if (iProgress > this.iCurrentToolMaxProgressValue)
            {
                iProgress = this.iCurrentToolMaxProgressValue;
            }

            // Progress only moves forward. It is also skipped in wait-bar mode, where the
            // elapsed-time tick owns ProgressStatusItem_TextBlock. A maximum of 0 clamps progress
            // to 0, which never exceeds the current 0, so no division by zero happens here. For
            // example, 25 of 200 shows 12.5.
            if ((this.iCurrentToolCurrentProgressValue < iProgress) &&
                !FixProgressContext.Instance.ShowWaitBar)
            {
                double dCurrentStatus = ((double)iProgress / this.iCurrentToolMaxProgressValue) * 100;
                this.ProgressCtrl.IndividualProgress_ProgressBar.Value = iProgress;
                this.ProgressCtrl.ProgressStatusItem_TextBlock.Text =
                    string.Format(Properties.Resources.IDS_PROGRESS, dCurrentStatus);

                // Update our local value with the new one
                this.iCurrentToolCurrentProgressValue = iProgress;
            }

            // The status text changes only for a non-blank message that differs from the one
            // shown.
            if (!string.IsNullOrWhiteSpace(strMessage) &&
                (0 != strMessage.CompareTo(this.ProgressCtrl.ProgressBarStatusText_TextBlock.Text)))
            {
                this.ProgressCtrl.ProgressBarStatusText_TextBlock.Text = strMessage;
            }
        }

        /// <summary>
        /// This callback is called every once in a while while a current tool is running to update
        /// the overall progress bar by summing the previous task's progress and its own progress.
        /// </summary>
        /// <param name="iProgress"></param>
        /// <param name="strMessage"></param>
        public void OnUpdateOverallProgress(int iProgress, string strMessage)
        {
            // Computed even while the wait bar is shown, so that OnOneTaskEnd can animate to it
            // later. Dividing by a double avoids integer truncation: 3 of 12 gives 25.
            this.dOverallCurrentProgressValue = (iProgress / this.dOverallMaxProgressValue) * 100;
            if (!FixProgressContext.Instance.ShowWaitBar)
            {
                this.ProgressCtrl.OverallProgress_ProgressBar.Value = this.dOverallCurrentProgressValue;
            }
        }

        /// <summary>
        /// This is a generic callback to show messages to the user while a tool is running
        /// </summary>
        /// <param name="strMessage"></param>
        public void OnShowMessage(string strMessage)
        {
            if (!string.IsNullOrWhiteSpace(strMessage))
            {
                this.ProgressCtrl.ProgressBarStatusText_TextBlock.Text = strMessage;
            }
        }

        /// <summary>
        /// This callback is called for each tool when the run is complete and returns one of the
        /// following enumeraitons:
        ///   SHOULD_FIX,
        ///	  SHOULD_NOT_FIX,
        ///   SUCCESSFUL_FIX,
        ///   CANNOT_FIX,
        ///   UNABLE_TO_SCAN,
        ///   FIX_FAILED,
        ///   INTERNAL_FAULT,
        /// </summary>
        /// <param name="iEngineState"></param>
        public void OnOneTaskEnd(int iEngineState)
        {
            // The integer from the message is cast straight to the state enumeration.
            ProgressMsgGetter.SCAN_AND_FIX_STATE eState = (ProgressMsgGetter.SCAN_AND_FIX_STATE)iEngineState;

            // This state should be flagged in all cases regardless of fix/scan
            this.iNumToolsCurrentlyCompleted += 1;

            // Increment the counters appropriately
            switch (eState)
            {
                // These three states count as fixed. Every other value, including values outside
                // the enumeration, counts as not fixed.
                case ProgressMsgGetter.SCAN_AND_FIX_STATE.SHOULD_NOT_FIX:
                case ProgressMsgGetter.SCAN_AND_FIX_STATE.SHOULD_FIX:
                case ProgressMsgGetter.SCAN_AND_FIX_STATE.SUCCESSFUL_FIX:
                    this.iNumToolsFixed += 1;
                    break;
                default:
                    this.iNumToolsCanNotFix += 1;
                    break;
            }

            // Now update the problems fixed, problems not fixed stat from the global variables
            this.ProgressCtrl.ProblemsFixed_TextBlock.Text =
                string.Format(Properties.Resources.IDS_PROBLEMSFIXED, this.iNumToolsFixed, this.iTotalNumToolsToRun);
            this.ProgressCtrl.ProblemsNotFixed_TextBlock.Text =
                string.Format(Properties.Resources.IDS_COULDNOTFIXED, this.iNumToolsCanNotFix, this.iTotalNumToolsToRun);

            // Set the overall progress bar at the end of some runs (e.g. disk scan/check)
            if (FixProgressContext.Instance.ShowWaitBar)
            {
                // Cleared so the next tool can switch the wait bar on again.
                FixProgressContext.Instance.ShowWaitBar = false;
                this.toolElapsedTime.Stop();
                this.stopwatchTimer.Stop();

                this.ProgressCtrl.IndividualProgress_ProgressBar.Value = 0;
                // Slides the overall bar over 2 seconds from its shown value to the value last
                // computed during the wait bar.
                DoubleAnimation doubleanimation = new DoubleAnimation(this.ProgressCtrl.OverallProgress_ProgressBar.Value, this.dOverallCurrentProgressValue, new Duration(TimeSpan.FromSeconds(2)));
                doubleanimation.AutoReverse = false;
                // With Stop, the animated value is dropped when the clock ends, and the bar falls
                // back to the base Value set below.
                doubleanimation.FillBehavior = FillBehavior.Stop;
                this.overallProgressClock = doubleanimation.CreateClock();
                this.ProgressCtrl.OverallProgress_ProgressBar.ApplyAnimationClock(RangeBase.ValueProperty, this.overallProgressClock);
                // Sets the base value after the clock is applied, so the bar keeps this value once
                // the animation stops.
                this.ProgressCtrl.OverallProgress_ProgressBar.Value = this.dOverallCurrentProgressValue;
            }
        }

        /// <summary>
        /// This callback is called once all of the tools to run have returned their call back in
        /// OnOneTaskEnd, and all tools are complete.
        /// </summary>
        public void OnAllEnd()
        {
            if (this.bIsFixing)
            {
                // This is the only place FixingFinished becomes true, and only for fixing runs.
                FixProgressContext.Instance.FixingFinished = true;

                // Change the title
                this.ProgressCtrl.Title_TextBox.Text = Properties.Resources.IDS_PREPARING_REPORT;

                // Start a timer to close the window
                DispatcherTimer closeTimer = new DispatcherTimer();
                // Keeps the window open for 5 seconds so the report title can be seen before
                // closing.
                closeTimer.Interval = new TimeSpan(0, 0, 5);
                closeTimer.Tick += this.OnCloseTimerEvent;
                closeTimer.Start();
            }
            else
            {
                // Scan runs close at once, with no report delay.
                this.Close();
            }
        }

        private void OnCloseTimerEvent(object source, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Displays the elapsed time of the tool
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnStopwatchTimerEvent(object source, EventArgs e)
        {
            // Integer division drops the milliseconds, so 2999 ms shows as 00:00:02 and the
            // display changes once per whole second.
            var elapsedTime = TimeSpan.FromSeconds(this.toolElapsedTime.ElapsedMilliseconds / 1000);
            this.ProgressCtrl.ProgressStatusItem_TextBlock.Text =
                string.Format(Properties.Resources.IDS_ELAPSED_TIME, elapsedTime);
        }
    }

}
