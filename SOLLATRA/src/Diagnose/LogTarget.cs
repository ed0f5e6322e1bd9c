using System;

namespace SOLLATRA.Diagnose
{
    /// <summary>
    /// Where Logger writes an entry; File buffers it for the log file.
    /// </summary>
    [Flags]
    public enum LogTarget
    {
        None = 0,
        File = 1,
        All = File
    }
}
