using System;

using System.Threading.Tasks;
using System.Threading;



using System.Diagnostics;



namespace BELVIVEL.Common
{
	/// <summary>
	/// Owns one cancellation source and whatever task is assigned to Background_Task. Shutdown only
	/// works if the task's code polls Tasks_CancellationToken.
	/// </summary>
	public class BackgroundTask
	{
		
		protected Task m_Background_Task;
		protected CancellationTokenSource m_CancellationTokenSource;


		public Task Background_Task
		{
			get { return (m_Background_Task); }
			set { m_Background_Task = value; }
		}

		public CancellationToken Tasks_CancellationToken
		{
			get
			{
				return (m_CancellationTokenSource.Token);
			}
		}		


		public BackgroundTask()
		{
			m_CancellationTokenSource = new CancellationTokenSource();
		}


		/// <summary>
		/// Call this to transition the background task into shutdown/cancellation mode.
		/// 
		/// Cancels the task's token, then optionally waits (up to the given timeout) for the task to finish before letting the app go.
		/// The code in the task has to examine the cancellation token and return if it says to.
		/// </summary>
		public void ShutdownBackgroundThreads(bool WaitForTheThreadsToFinish_bool, int MillisecondsTimeout_int)
		{
			// Nothing happens if no task was assigned or it has already finished. The token is
			// then left uncancelled.
			if ((m_CancellationTokenSource != null) && (IsBackgroundTaskRunning()) )
			{
				m_CancellationTokenSource.Cancel();

				if (WaitForTheThreadsToFinish_bool)
				{
					try
					{
						// Wait rethrows a canceled or faulted task as an AggregateException,
						// handled below. A timeout returns false instead.
						bool bTookPlace = m_Background_Task.Wait(MillisecondsTimeout_int);

						if (!bTookPlace)
						{
							Trace.WriteLine("ShutdownBackgroundThreads() m_UpdateDataInBackground_Task.Wait() timed out as a fail safe, allowing the app to shut down rather than wait on a task that apparently isn't going to respond to the cancel request.");
							Trace.WriteLine("ShutdownBackgroundThreads() Wait timed out before background task completed.  Expect to get a RaceOnRCWCleanup message if you're running in the debugger.");
						}
					}
					catch (AggregateException oAggregateException)
					{
						// Typically "A Task was canceled.", logged by child tasks that observed the cancellation.
						Trace.WriteLine("ShutdownBackgroundThreads() oAggregateException msg: " + oAggregateException.Message);

						foreach ( Exception inner in oAggregateException.InnerExceptions )
						{
							Trace.WriteLine("ShutdownBackgroundThreads() oAggregateException inner msg: " + inner.Message);
						}
					}

					// Only a task in a final state may be disposed. A task that timed out and is
					// still running is just dropped.
					switch (m_Background_Task.Status)
					{
						case TaskStatus.RanToCompletion:
						case TaskStatus.Canceled:
						case TaskStatus.Faulted:
							m_Background_Task.Dispose();
							break;
						default:
							break;
					}

					// Both fields are reset only when waiting was requested, so the next task gets a
					// fresh token. Without waiting they are kept, and the source stays cancelled.
					m_Background_Task = null;
					m_CancellationTokenSource = new CancellationTokenSource();
				}
			}
		}


		public bool IsBackgroundTaskRunning()
		{
			if (m_Background_Task != null)
			{
				switch (m_Background_Task.Status)
				{
					case TaskStatus.Created:
					case TaskStatus.WaitingForActivation: 
					case TaskStatus.WaitingToRun: 
					case TaskStatus.Running: 
					case TaskStatus.WaitingForChildrenToComplete: 
						return (true);
					// Canceled falls to the default branch, so it also counts as not running.
					case TaskStatus.RanToCompletion:
					case TaskStatus.Faulted:
					default:
						return(false);
				}
			}
			else
			{
				return (false);
			}
		}


	}
}
