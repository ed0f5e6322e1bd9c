using System.Diagnostics;

namespace WPFDebug
{
    /// <summary>
    /// Trace listener that hands each message to an attached debugger (EltaLinClasses EltaLinUtilities, and
    /// UpdaterUI loads it from WPFDebug.dll by name).
    /// </summary>
    public class TraceListener : System.Diagnostics.TraceListener
    {
        public TraceListener()
        {
        }

        public override void Write(string message)
        {
            Debugger.Log(0, "WPFDebug", message);
        }

        public override void WriteLine(string message)
        {
            Write(message + System.Environment.NewLine);
        }
    }
}
