using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace SOLLATRA.Diagnose
{
    /// <summary>
    /// Remarks: File Size invoke speed is critical, hence a cached buffer is used
    /// when file got too large, old data will be automatically removed
    /// </summary>
    public class Logger : IDisposable
    {
        #region Helper Definition
        /// <summary>
        /// log datetime format
        /// </summary>
        const string DATETIME_FORMAT = "yyyy/MM/dd HH:mm:ss";
        /// <summary>
        /// max cached buffer item, exceed will caused file write
        /// </summary>
        const int MAXBUFFERSIZE = 32;//Only for file, data count for write to file
        #endregion


        #region Proeprty
        /// <summary>
        /// Holds formatted entries waiting for the next file write. It is created on first access,
        /// so Count is 0 rather than a null reference.
        /// </summary>
        Collection<string> _buffer;
        public Collection<string> Buffer
        {
            get
            {
                if (_buffer == null)
                    _buffer = new Collection<string>();
                return _buffer;
            }
        }

        string _logFileName;
        /// <summary>
        /// return current log file name
        /// </summary>
        public string LogFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_logFileName))
                {
                    //name filted with path & extension
                    var assembly = System.Reflection.Assembly.GetEntryAssembly();
                    // The suffix is appended with no separator. For example, "SOLLATRA.exe" becomes
                    // "DSSlog.txt" in the ApplicationData folder. The result is cached, so the
                    // path is worked out only once.
                    _logFileName = Path.GetFileNameWithoutExtension(assembly.Location) + "log.txt";
                    _logFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _logFileName);
                }
                return _logFileName;
            }
        }
        #endregion


        #region Interface
        bool disposed = false;
        #region IDisposable / Logger Pattern
        /// <summary>
        /// Flushes out remaing IO task in Buffer
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Flushes whatever is buffered in a single write. The disposed flag makes repeated calls
        /// do nothing. The finalizer path (disposing == false) flushes too.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // dispose
            if (!disposed)
            {
                //Flush all remaining log into log file
                if (Buffer.Count > 0)
                {
                    // Each entry already ends in a newline from LogError/LogInfo, so entries are
                    // joined with no separator.
                    var builder = new StringBuilder();
                    foreach (var log in Buffer)
                    {
                        builder.Append(log);
                    }
                    Buffer.Clear();
                    WriteLog2File(builder.ToString());
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Insure call Dispose when program terminated
        /// </summary>
        ~Logger()
        {
            Dispose(false);
        }
        #endregion
        #region Initialization
        static object _syncObj = new object();
        /// <summary>
        /// Volatile plus the double-checked lock below ensures exactly one Logger is created, even
        /// when first touched from several threads.
        /// </summary>
        static volatile Logger _logger = null;
        /// <summary>
        /// Singleton entry
        /// </summary>
        public static Logger BALogger
        {
            get
            {
                if (_logger == null)
                {
                    lock (_syncObj)
                    {
                        if (_logger == null)
                        {
                            _logger = new Logger();
                        }
                    }
                }
                return _logger;
            }
        }

        //Evoke all the initialization code here
        Logger()
        {
        }
        #endregion

        /// <summary>
        /// WARNING: this method should never been called externally! 
        /// WARNING: using LogError/LogInfo call instead!
        /// </summary>
        /// <param name="logMsg"></param>
        void WriteLog(string logMsg)
        {
            // Below 32 entries the message is only buffered. The 33rd call drains the 32 buffered
            // entries and writes them together with its own message, so the file gets one write
            // per 33 messages.
            if (Buffer.Count < MAXBUFFERSIZE)
            {
                lock (_syncObj)
                {
                    #region lock _syncObj 
                    Buffer.Add(logMsg);
                    #endregion
                }
            }
            else
            {
                // The buffer is copied and cleared under the lock. The file write then takes the
                // same lock separately.
                var builder = new StringBuilder();
                lock (_syncObj)
                {
                    #region lock logOperateLocker 
                    foreach (var log in Buffer)
                    {
                        builder.Append(log);
                    }
                    //Flush all remaining log into log file
                    Buffer.Clear();
                    #endregion
                }
                builder.Append(logMsg);
                WriteLog2File(builder.ToString());
            }
        }

        void WriteLog2File(string logMsg)
        {
            lock (_syncObj)
            {
                #region lock logOperateLocker 
                System.IO.StreamWriter fileStream = null;
                try
                {
                    FileInfo info = new FileInfo(LogFileName);
                    #region Logically, create or open file to write or append
                    if (!info.Exists)
                    {
                        fileStream = info.CreateText();
                        WriteLogHeader(fileStream);
                    }
                    else
                    {
                        // Rotation is all or nothing. A file over 4194304 bytes (4 MiB), or under
                        // 4 bytes, is deleted and recreated with a fresh header. No old entries
                        // are kept.
                        if ((info.Length > 4194304L) || (info.Length < 4L))
                        {
                            info.Delete();
                            fileStream = info.CreateText();
                            WriteLogHeader(fileStream);
                        }
                        else
                        {
                            fileStream = info.AppendText();
                        }
                    }
                    #endregion
                    // WriteLine adds a blank line after the batch, because each entry already ends
                    // in a newline.
                    if (fileStream != null)
                        fileStream.WriteLine(logMsg);
                }
                catch (Exception ex)
                {
                    // Open and write failures are swallowed. The batch is lost because the buffer
                    // was already cleared.
                    Console.WriteLine("ErrorOpening errorlog file:" + ex.Message);
                }
                finally
                {
                    // Closing in finally releases the file handle even when the write throws.
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream = null;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// The header is written only when the file is (re)created. The bitness reflects the
        /// operating system, not the process.
        /// </summary>
        void WriteLogHeader(System.IO.StreamWriter fileStream)
        {
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            fileStream.WriteLine(assembly.FullName);
            string is32or64 = "  32Bit";
            if (System.Environment.Is64BitOperatingSystem)
            {
                is32or64 = "  64Bit";
            }
            fileStream.WriteLine("Windows version=" + System.Environment.OSVersion.ToString() + is32or64);
            fileStream.WriteLine("Processor Count=" + System.Environment.ProcessorCount.ToString());
        }
        #endregion

        #region Methods
        /// <summary>
        /// Interal trace output level, range from 0-n. 0(zero) as the default value.
        /// When it is greater than 0, a number (indentLevel * 4) of blank characters is added before output the trace information.
        /// </summary>
        [Conditional("DEBUG")]
        public static void TraceInfo(string customInfo, bool bStackTraceInfo = true, int indentLevel = 0)
        {
            StringBuilder str = new StringBuilder();
            // 10,000 ticks make one millisecond, so this is a millisecond timestamp.
            var milliseconds = DateTime.Now.Ticks / 10000;
            str.AppendFormat("{0}", milliseconds.ToString());
            if (bStackTraceInfo)
            {
                StackTrace st = new StackTrace(true);
                if (st.FrameCount > 1)
                {
                    // Frame 0 is this method and frame 1 is its caller.
                    StackFrame frame = st.GetFrame(1);
                    str.Append("    Method=" + frame.GetMethod());
                    str.AppendLine("    Location=" + Path.GetFileName(frame.GetFileName()) + ";" + frame.GetFileLineNumber());
                }
            }
            str.AppendLine("\t" + customInfo);
            System.Diagnostics.Debug.IndentLevel = indentLevel;
        }
        /// <summary>
        /// Interal trace timer, range from 0-n. 0(zero) as the default value.
        /// When it is greater than 0, a number (indentLevel * 4) of blank characters is added before output trace the timer time.
        /// </summary>
        [Conditional("DEBUG")]
        public static void TraceTime(string customInfo, bool bStackTraceInfo = true, int indentLevel = 0)
        {
            var ss = (customInfo + "\t" + DateTime.Now.ToLongTimeString() + ":" + (DateTime.Now.Millisecond));
            System.Diagnostics.Debug.IndentLevel = indentLevel;
        }

        /// <summary>
        /// Open log file with its associated program
        /// </summary>
        public static void OpenLogFile()
        {
            // The file exists only after the first flush, so opening it before then has no log to
            // show.
            if (File.Exists(BALogger.LogFileName))
                Process.Start(BALogger.LogFileName);
        }

        /// <summary>
        /// Logs error, and also allow log to write data into a log file for future reference
        /// </summary>
        /// <param name="strError"></param>
        /// <param name="target"></param>
        public static void LogError(string strError, LogTarget target = LogTarget.All)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("[" + DateTime.Now.ToString(DATETIME_FORMAT) + "]");
                StackTrace st = new StackTrace(true);
                // Frame 1 is the method that called LogError.
                if (st.FrameCount > 1)
                {
                    StackFrame frame = st.GetFrame(1);
                    builder.Append("    Method=" + frame.GetMethod());
                    builder.AppendLine("    Location=" + Path.GetFileName(frame.GetFileName()) + ";" + frame.GetFileLineNumber());
                }
                builder.AppendLine("\t" + strError);
                // The entry is buffered only when target includes the File flag.
                if (target.HasFlag(LogTarget.File))
                    BALogger.WriteLog(builder.ToString());
            }
            catch (Exception ex)
            {
                // Logging failures never propagate to the caller.
                Console.WriteLine("LogError failed:" + ex.Message);
            }
        }
        /// <summary>
        /// Logs message info, and also allow log to write data into a log file for future reference
        /// </summary>
        /// <param name="info"></param>
        /// <param name="target"></param>
        public static void LogInfo(string info, LogTarget target = LogTarget.All)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("[" + DateTime.Now.ToString(DATETIME_FORMAT) + "]");
                builder.AppendLine("\t" + info);
                if (target.HasFlag(LogTarget.File))
                    BALogger.WriteLog(builder.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("LogInfo failed:" + ex.Message);
            }
        }
        #endregion
    }
}
