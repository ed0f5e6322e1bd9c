using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PCAnalyzerEngine.Classes;

namespace PCAnalyzerUI
{
    /// <summary>
    /// Helpers shared by the analyzer's pages: strings, the settings store name, the database
    /// engine and small conversions.
    /// </summary>
    public static class Globals
    {
        static global::PCAnalyzerEngine.Classes.PCAnalyzerEngine m_DBEngine;
        static readonly object m_syncRoot = new object();

        public static string GetString(string i_strId)
        {
            return Properties.Resources.ResourceManager.GetString(i_strId);
        }

        /// <summary>
        /// The settings store shared with the engine (DBTriggerUtils).
        /// </summary>
        public static string GetStgFileName()
        {
            return "PCAnalyzer.stg";
        }

        public static DateTime LocalTime(DateTime i_dtUtc)
        {
            return i_dtUtc.ToLocalTime();
        }

        /// <summary>
        /// Lets the dispatcher process everything queued above Background priority.
        /// </summary>
        public static void FlushMessageQueue()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }

        public static IEnumerable<T> FindChildren<T>(DependencyObject i_Parent) where T : DependencyObject
        {
            if (i_Parent == null)
                yield break;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(i_Parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(i_Parent, i);
                if (child is T)
                    yield return (T)child;

                foreach (T descendant in FindChildren<T>(child))
                    yield return descendant;
            }
        }

        public static global::PCAnalyzerEngine.Classes.PCAnalyzerEngine DBEngine()
        {
            lock (m_syncRoot)
            {
                if (m_DBEngine == null)
                    m_DBEngine = new global::PCAnalyzerEngine.Classes.PCAnalyzerEngine();
                return m_DBEngine;
            }
        }

        /// <summary>
        /// The engine's path repair; a path that leads to no file gives the unknown text.
        /// </summary>
        public static string FixFilePath(string i_strPath)
        {
            string strPath = DBTriggerUtils.FixFilePath(i_strPath);
            return strPath == "Unavailable" ? GetString("IDS_UNKNOWN") : strPath;
        }

        /// <summary>
        /// Steps bytes per second up by 1024 while the next unit stays above 1 (Bps, KBps, MBps)
        /// and rounds to two decimals.
        /// </summary>
        public static double RoundBytesPerSec(double i_dValue, ref string o_strUnit)
        {
            string[] units = { "Bps", "KBps", "MBps" };
            int nUnit = 0;
            while (nUnit < units.Length - 1 && i_dValue / 1024 > 1)
            {
                i_dValue /= 1024;
                nUnit++;
            }
            o_strUnit = units[nUnit];
            return Math.Round(i_dValue, 2);
        }

        /// <summary>
        /// Restarts the monitor service that writes the process database.
        /// </summary>
        public static void RestartAVQWinMonEngine()
        {
            using (ServiceController sc = new ServiceController(".QUASATORWindowsMonitorService"))
            {
                sc.Stop();
                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                sc.Start();
            }
        }
    }
}
