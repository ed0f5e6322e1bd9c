using System.Runtime.InteropServices;
using System.Windows;

namespace ProblemsPageWPFUI.Classes
{
    /// <summary>
    /// This struct is used when needed for communicating progress messages
    /// </summary>
    public struct MSGPROGRESS
    {
        /// <summary>
        /// Value to indicate what type of messages it is
        /// </summary>
        public int nMessageType;

        /// <summary>
        /// The value carried by the message
        /// </summary>
        public int nValue;

        /// <summary>
        /// A flag to determine if a progress bar is being shown or not
        /// </summary>
        public int nProgressBar;

        /// <summary>
        /// The string message to display
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string strMessage;
    }
}
