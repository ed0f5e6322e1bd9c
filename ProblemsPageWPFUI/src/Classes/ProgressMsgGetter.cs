/*
 * Polls ProblemManager every 100 ms on a System.Timers thread for queued progress messages and
 * forwards each one to the WPF UI thread by invoking the public delegate that matches its message
 * type. Callers assign the delegate fields and call Start; Stop ends polling and disposes the
 * timer. Each tick reads messages until GetProgressMessage returns false. The message type and the
 * progress bar id arrive as ints and are compared against the enums below. A message whose
 * delegate is null is passed over, and an unrecognised type throws from the timer callback.
 */
using System;
using System.Windows;

namespace ProblemsPageWPFUI.Classes
{
   internal class ProgressMsgGetter
    {
        /// <summary>
        /// The switch in OnTimer compares nMessageType against these numbers, so each value must
        /// equal the code GetProgressMessage reports for that event.
        /// </summary>
        internal enum AI_MSG_TYPE
        {
            WPF_MSG_TYPE_AllStart = 0,
            WPF_MSG_TYPE_OneTaskStart = 1,
            WPF_MSG_TYPE_SetMaxProgress = 2,
            WPF_MSG_TYPE_UpdateProgress = 3,
            WPF_MSG_TYPE_ShowMessage = 4,
            WPF_MSG_TYPE_OneTaskEnd = 5,
            WPF_MSG_TYPE_AllEnd = 6
        }

        /// <summary>
        /// Chooses which bar a SetMaxProgress or UpdateProgress message targets; any other
        /// nProgressBar value matches neither branch and the message is dropped.
        /// </summary>
        internal enum PROGRESS_BAR_ID
        {
            Overall = 0,
            Individual = 1

        }

        internal enum SCAN_AND_FIX_STATE
        {
            SHOULD_SCAN = 0,
            SHOULD_NOT_FIX = 1,
            SHOULD_FIX = 2,
            SUCCESSFUL_FIX = 3,
            COULD_NOT_FIX = 4,
            UNKNOWN = 5
        }

        internal enum USE_WAIT_BAR
        {
            NoProgress = -1
        }

        /// <summary>
        /// Fed from the message as nValue for the tool count and strMessage for the text.
        /// </summary>
        public delegate void DelegateAllStart(int iNumTotalToolsToRun, string sText);

        public DelegateAllStart _delegateAllStart;

        
        /// <summary>
        /// Receives only the message's nValue; OneTaskEnd below works the same way.
        /// </summary>
        public delegate void DelegateOneTaskStart(int iEngine);

        public DelegateOneTaskStart _delegateOneTaskStart;


        public delegate void DelegateSetMaxProgress(int iMax, string strMessage);

        /// <summary>
        /// One delegate type serves both bars; the message's nProgressBar decides whether this
        /// field or the overall one is invoked.
        /// </summary>
        public DelegateSetMaxProgress _delegateSetIndividualMaxProgress;

        public DelegateSetMaxProgress _delegateSetOverallMaxProgress;


        public delegate void DelegateUpdateProgress(int iProgress, string strMessage);

        public DelegateUpdateProgress _delegateUpdateIndividualProgress;

        public DelegateUpdateProgress _delegateUpdateOverallProgress;

        public delegate void DelegateShowMessage(string strMessage);

        public DelegateShowMessage _delegateShowMessage;


        public delegate void DelegateOneTaskEnd(int iEngineState);

        public DelegateOneTaskEnd _delegateOneTaskEnd;


        /// <summary>
        /// AllEnd is invoked with no arguments, so nothing from the message is passed on.
        /// </summary>
        public delegate void DelegateAllEnd();

        public DelegateAllEnd _delegateAllEnd;

        // Timer that check for changes in the process data structure
        System.Timers.Timer _Timer;

        

        public ProgressMsgGetter()
        {

        }

        /// <summary>
        /// Calling Start while a timer already exists does nothing, so polling never runs twice
        /// from this object.
        /// </summary>
        public void Start()
        {
            if (_Timer == null)
            {
                _Timer = new System.Timers.Timer();
                _Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimer);
                // AutoReset is left at its default of true, so Elapsed keeps firing every 100 ms
                // until Stop; a tick can begin on another pool thread while an earlier one is
                // still draining.
                _Timer.Interval = 100; // ms
                _Timer.Start();
            }
        }

        /// <summary>
        /// Stop does nothing if polling was never started or has already stopped; a later Start
        /// builds a fresh timer.
        /// </summary>
        public void Stop()
        {
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer.Dispose();
                _Timer = null;
            }
        }

        /// <summary>
        /// Runs on a thread pool thread, so every handler call is marshalled to the UI thread
        /// through Application.Current.Dispatcher, which must exist while polling.
        /// </summary>
        private void OnTimer(Object sender, System.Timers.ElapsedEventArgs e)
        {
            MSGPROGRESS stuMsg;

            // Loops until GetProgressMessage returns false, so one tick handles every message
            // available at that time.
            while (ProblemManager.GetProgressMessage(out stuMsg))
            {
                switch (stuMsg.nMessageType)
                {
                    case (int) AI_MSG_TYPE.WPF_MSG_TYPE_SetMaxProgress:
                        {
                            if (stuMsg.nProgressBar == (int)PROGRESS_BAR_ID.Individual)
                            {
                                // Invoke at Send priority blocks this timer thread until the UI
                                // handler returns, so handlers run one at a time in the order
                                // messages were read.
                                if (_delegateSetIndividualMaxProgress != null)
                                    Application.Current.Dispatcher.Invoke(_delegateSetIndividualMaxProgress, System.Windows.Threading.DispatcherPriority.Send, stuMsg.nValue, stuMsg.strMessage);
                            }
                            else if (stuMsg.nProgressBar == (int)PROGRESS_BAR_ID.Overall)
                            {
                                if (_delegateSetOverallMaxProgress != null)
                                    Application.Current.Dispatcher.Invoke(_delegateSetOverallMaxProgress, System.Windows.Threading.DispatcherPriority.Send, stuMsg.nValue, stuMsg.strMessage);
                            }
                            break;
                        }
                    case (int)AI_MSG_TYPE.WPF_MSG_TYPE_UpdateProgress:
                        {
                            if (stuMsg.nProgressBar == (int)PROGRESS_BAR_ID.Individual)
                            {
                                if (_delegateUpdateIndividualProgress != null)
                                    Application.Current.Dispatcher.Invoke(_delegateUpdateIndividualProgress, System.Windows.Threading.DispatcherPriority.Send, stuMsg.nValue, stuMsg.strMessage);
                            }
                            else if (stuMsg.nProgressBar == (int)PROGRESS_BAR_ID.Overall)
                            {
                                if (_delegateUpdateOverallProgress != null)
                                    Application.Current.Dispatcher.Invoke(_delegateUpdateOverallProgress, System.Windows.Threading.DispatcherPriority.Send, stuMsg.nValue, stuMsg.strMessage);
                            }
                            break;
                        }
                    case (int)AI_MSG_TYPE.WPF_MSG_TYPE_ShowMessage:
                        {
                            if (_delegateShowMessage != null)
                                Application.Current.Dispatcher.Invoke(_delegateShowMessage, System.Windows.Threading.DispatcherPriority.Send, stuMsg.strMessage);

                            break;
                        }
                    case (int)AI_MSG_TYPE.WPF_MSG_TYPE_OneTaskStart:
                        {
                            if (_delegateOneTaskStart != null)
                                Application.Current.Dispatcher.Invoke(_delegateOneTaskStart, System.Windows.Threading.DispatcherPriority.Send, stuMsg.nValue);

                            break;
                        }
                    case (int)AI_MSG_TYPE.WPF_MSG_TYPE_OneTaskEnd:
                        {
                            if (_delegateOneTaskEnd != null)
                                Application.Current.Dispatcher.Invoke(_delegateOneTaskEnd, System.Windows.Threading.DispatcherPriority.Send, stuMsg.nValue);

                            break;
                        }

                    case (int)AI_MSG_TYPE.WPF_MSG_TYPE_AllStart:
                        {
                            if (_delegateAllStart != null)
                                Application.Current.Dispatcher.Invoke(_delegateAllStart, System.Windows.Threading.DispatcherPriority.Send, stuMsg.nValue, stuMsg.strMessage);
                            break;
                        }

                    case (int)AI_MSG_TYPE.WPF_MSG_TYPE_AllEnd:
                        {
                            if (_delegateAllEnd != null)
                            {
                                Application.Current.Dispatcher.Invoke(_delegateAllEnd, System.Windows.Threading.DispatcherPriority.Send);
                            }
                            break;
                        }
                    // The throw leaves the while loop, so no further messages are read in this
                    // tick.
                    default:
                        {
                            throw new Exception("Message Not Recognized");
                        }
                }

            }
        }
    }
}
