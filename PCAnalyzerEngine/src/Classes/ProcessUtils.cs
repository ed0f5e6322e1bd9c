/*
 * Returns a list snapshot of every process running locally at call time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace PCAnalyzerEngine.Classes
{
    public class ProcessUtils
    {
        public static List<Process> ActiveProcesses()
        {
            return Process.GetProcesses().ToList();
        }        
    }
}
