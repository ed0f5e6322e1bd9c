using System;
using System.Collections.Generic;
using System.Linq;
using ProcessDBDataLayer.DatabaseSQLite;
using System.Diagnostics;
using BELVIVEL.Common;
using System.Data.Objects;

namespace PCAnalyzerEngine.Classes
{
    /// <summary>
    /// Reads monitoring data from the local SQLite database through one Entity Framework context
    /// that lives as long as this object.
    /// </summary>
    public class PCAnalyzerEngine
    {
        ProcessDatabaseSQLiteModel m_Model;

        string m_ConnectionStringSQLite = "metadata=res://*/DatabaseSQLite.ProcessDatabaseSQLiteModel.csdl|res://*/DatabaseSQLite.ProcessDatabaseSQLiteModel.ssdl|res://*/DatabaseSQLite.ProcessDatabaseSQLiteModel.msl;" +
                                       "provider=System.Data.SQLite;" +
                                       "provider connection string=\"data source={0}/ProcessDatabaseSQLite.db\"";

        public PCAnalyzerEngine()
        {
            // The data source is the application data folder plus ProcessDatabaseSQLite.db, filled
            // into the {0} slot of the connection string.
            String sDBPath = String.Format(m_ConnectionStringSQLite, Config.AppDataPath);
            m_Model = new ProcessDatabaseSQLiteModel(sDBPath);
        }


        public MonitoredProcess[] GetRecentProcesses( uint i_uMinutes )
        {
            List<MonitoredProcess> lProcesses = GetProcessRecordsByTimeframe(i_uMinutes).ToList();

            return lProcesses.ToArray();
        }

        public MonitoredProcess[] GetRecentProcessRecordsByPid( uint i_uMinutes, uint i_Pid )
        {
            // Only get as many entries as we need. Since we generate 1 entry every second, we could possibly
            // load 3600 registers for each process. Not good.
            List<MonitoredProcess> lProcesses = GetProcessRecordsByPidAndTimeFrame(i_Pid, i_uMinutes+1).ToList();
            
            // At one record per second, each minute allows 60 records, so 5 minutes keeps at most
            // 300.
            int nMaxRecords = ((int)i_uMinutes) * 60;
            try
            {
                // The query reaches back twice (minutes + 1), so it can return more rows than are
                // needed; the oldest extra rows are dropped.
                if (lProcesses.Count > nMaxRecords)
                {
                    // We subtract 1 in case that we get the first entry of a session which will have an abnormal value
                    lProcesses.RemoveRange(0, lProcesses.Count - 1 - nMaxRecords);                    
                }
            }
            catch (Exception e)
            {
            }
            

            // Sort by TimeStamp.
            return lProcesses.OrderBy<MonitoredProcess, DateTime>(p => p.TimeStamp).ToArray();
        }


        public List<MonitoredProcess> GetCurrentProcesses()
        {
			// Sessions are matched in UTC; only a session stamped within the last two minutes
			// counts as current.
			DateTime dtNow = DateTime.UtcNow;
			dtNow = dtNow.AddMinutes(-2);
            
            MonitorSession mSession = null;

            using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, new System.Transactions.TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted }))
            {
                try
                {
                    // First throws when no recent session exists, which the catch turns into an
                    // empty list.
                    mSession = m_Model.MonitorSessions.Where(s => s.TimeStamp >= dtNow).OrderByDescending(x => x.Id).First();
                }
                catch (Exception e)
                {
                    return new List<MonitoredProcess>();
                }

                scope.Complete();
            }


                // mSession is always set here, because every path that leaves it null returns
                // early.
                uint nLastSessionId = ((uint)mSession.Id);
                
				// The latest session may still be writing rows, so an earlier session is read.
				// GetProcessesBySessionId subtracts one more, so a last id of 10 reads session 8.
				IEnumerable<MonitoredProcess> lProcesses = GetProcessesBySessionId(nLastSessionId - 1);
				// The query is lazy and runs against the database here and again in Distinct
				// below.
				if (lProcesses.AsQueryable().Count() > 0)
				{
					return lProcesses.Distinct().ToList();
				}
			return  new List<MonitoredProcess>();
        }

        /// <summary>
        /// Returns the most recent CPU Usage Stat table record
        /// </summary>
        public ProcessorStat GetLastCPURecord()
        {
            IEnumerable<ProcessorStat> lStats;

            lStats = from p in m_Model.ProcessorStats 
                     select p;
            lStats = lStats.OrderBy(s => s.TimeStamp);
            // Last throws when the table is empty.
            return lStats.Last();
        }

        /// <summary>
        /// Returns the CPU Usage Stat table records for the last specified minutes
        /// </summary>
        public ProcessorStat[] GetRecentCpuUsage(uint i_uMinutes)
        {
            long lTicks = DateTime.Now.Ticks;
			
			// Stored timestamps are compared in UTC.
			DateTime delta = DateTime.UtcNow.Subtract(new TimeSpan(0, (int)i_uMinutes, 0));

            List<ProcessorStat> lStats = null;

            // With an empty table lStats stays null and the method returns an empty array.
            if(m_Model.ProcessorStats.Count() > 0 )
            {
                
				lStats =  m_Model.ProcessorStats.Where(x => x.TimeStamp > delta).ToList();

				// Only get as many entries as we need. Since we generate 1 entry every second, we could possibly
				// load 3600 registers for each process. Not good.
				int nMaxRecords = ((int)i_uMinutes) * 60;
				try
				{
					// When fewer than nMaxRecords rows exist, the count is negative, RemoveRange
					// throws, and the catch keeps every row.
					lStats.RemoveRange(0, lStats.Count - nMaxRecords);
				}
				catch (Exception e)
				{
				}
            
            }
            long lTicksEnd = DateTime.Now.Ticks;
            long lElapsed = (lTicksEnd - lTicks) / TimeSpan.TicksPerMillisecond;

            if (lStats == null)
            {
                Trace.TraceError("lStats is null! Is this OK?");
                return new ProcessorStat[0];
            }


            // Sort by TimeStamp
            return lStats.OrderBy(x => x.TimeStamp).ToArray();
        }

        /// <summary>
        /// Get all the process records from the session preceding the specified one
        /// </summary>
        IEnumerable<MonitoredProcess> GetProcessesBySessionId(uint i_uId)
        {
            Stopwatch sw = Stopwatch.StartNew();

            // The id passed in is lowered once more here, so callers get the session two below
            // their own last id.
            uint nTargetId = i_uId - 1;


			IEnumerable<MonitoredProcess> lProcesses;
            using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, new System.Transactions.TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted }))
            {
	                // This query is deferred and runs only when the caller enumerates it, after
	                // the transaction scope has closed.
	                lProcesses = m_Model.MonitoredProcesses.Where(elm => elm.SessionId == nTargetId);

                scope.Complete();
            }

            sw.Stop();
            return lProcesses;
        }

        /// <summary>
        /// Get all the process records for the specified process id
        /// </summary>
        public List<MonitoredProcess> GetProcessRecordsByPid(uint i_uPid)
        {
            IEnumerable<MonitoredProcess> lPid = m_Model.MonitoredProcesses.Where(elm => elm.ProcessId == i_uPid);
            return lPid.ToList();

        }



        /// <summary>
        /// Get the recent process records for the specified process id
        /// </summary>
        public IEnumerable<MonitoredProcess> GetProcessRecordsByPidAndTimeFrame(uint i_uPid, uint i_uMinutes)
        {
            long lTicksStart = DateTime.Now.Ticks;
            IEnumerable<MonitoredProcess> lPid;
            using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, new System.Transactions.TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted }))
            {
                DateTime dt = DateTime.UtcNow;
                // The window is twice the requested minutes, measured back from UTC now.
                double toSubstract = (i_uMinutes + i_uMinutes);
                dt = dt.AddMinutes(-toSubstract);
                // This is also deferred; it runs outside the ReadUncommitted scope.
                lPid = m_Model.MonitoredProcesses.Where(elm => elm.ProcessId == i_uPid && elm.TimeStamp >= dt);

                scope.Complete();
            }
  
            long lTicksEnd = DateTime.Now.Ticks;
            long lElapsed = (lTicksEnd - lTicksStart) / TimeSpan.TicksPerMillisecond;


            return lPid;
        }

        /// <summary>
        /// Get all the process records within the last specified minutes
        /// </summary>
        public IEnumerable<MonitoredProcess> GetProcessRecordsByTimeframe(uint i_uMinutes)
        {
            Stopwatch sw = Stopwatch.StartNew();

			IEnumerable<MonitoredProcess> lProcess;
			using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, new System.Transactions.TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted }))
			{
				DateTime dt = DateTime.UtcNow;
				// The extra minute widens the window so records on the edge of the range are kept.
				double toSubstract = (i_uMinutes + 1); // Need to add 1 to be able to cover the correct time (+/-)
				dt = dt.AddMinutes(-toSubstract);
				lProcess = m_Model.MonitoredProcesses.Where(elm => elm.TimeStamp >= dt);

				scope.Complete();
			}

            sw.Stop();

            return lProcess.Distinct();
        }

        /// <summary>
        /// Does not remove the record from the database, but marks it as 'Ignored' so odds are we won't see it again.
        /// </summary>
        /// <param name="i_sProcessId"></param>
        public void IgnoreProblemProcess(string i_sProcessId)
        {
           
            // A string that is not a number throws here, before the try, and the caller receives
            // the exception.
            long lProcessId = Convert.ToInt64(i_sProcessId);

            try
            {
                // When no problem entry has this id, nothing changes, but SaveChanges still runs.
                ProblemProcess problem = m_Model.ProblemProcesses.Where(proc => proc.ProcessId == lProcessId).FirstOrDefault();
                if (problem != null)
                {
                    problem.Ignore = true;
                }

                m_Model.SaveChanges();

            }
            catch (Exception e)
            {
            }
        }

        public List<ProblemProcess> ProblemProcesses()
        {
            IEnumerable<ProblemProcess> proc;

            try
            {
                proc = from p in m_Model.ProblemProcesses
                       select p;
                
                // The count and ToList each send their own query to the database. Any failure
                // returns an empty list.
                if (proc != null && proc.Count() > 0)
                {
                    return proc.ToList();
                }
                
                return new List<ProblemProcess>();

            }
            catch (Exception e)
            {
                return new List<ProblemProcess>();
            }
        }

        
        /// <summary>
        /// Deletes the first problem entry with this process id. When there is none, First throws
        /// and the catch hides it, so nothing is removed.
        /// </summary>
        public void RemovePerformanceAlert(Nullable<long> i_uPid)
        {
            try
            {
                ProblemProcess proc = m_Model.ProblemProcesses.Where(p => p.ProcessId == i_uPid).First();
                m_Model.ProblemProcesses.DeleteObject(proc);

                m_Model.SaveChanges();

            }
            catch (Exception e)
            {
            }
        }
    }
}
