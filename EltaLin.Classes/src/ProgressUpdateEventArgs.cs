using System;

namespace EltaLin.Classes
{
    /// <summary>
    /// Progress data: a message plus the current step out of the total, e.g. 3 of 10.
    /// </summary>
    public class ProgressUpdateEventArgs
    {
        /// <summary>
        /// Progress message
        /// </summary>
        private String _ProgressMessage = "";

        /// <summary>
        /// Progress message
        /// </summary>
        public String ProgressMessage
        {
            get
            {
                return _ProgressMessage;
            }
            set
            {
                _ProgressMessage = value;
            }
        }

        /// <summary>
        /// Number of operations
        /// </summary>
        private Int32 _TotalOperations = 0;

        /// <summary>
        /// Number of operations
        /// </summary>
        public int TotalOperations
        {
            get
            {
                return _TotalOperations;
            }
            set
            {
                _TotalOperations = value;
            }
        }

        /// <summary>
        /// The current operation
        /// </summary>
        private Int32 _CurrentOperation = 0;

        /// <summary>
        /// The current operation
        /// </summary>
        public int CurrentOperation
        {
            get
            {
                return _CurrentOperation;
            }
            set
            {
                _CurrentOperation = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sProgressMessage"></param>
        /// <param name="nTotalOperations"></param>
        /// <param name="nCurrentOperation"></param>
        public ProgressUpdateEventArgs(String sProgressMessage, Int32 nTotalOperations, Int32 nCurrentOperation)
        {
            // No range check, so a current step above the total or a zero total is passed on
            // unchanged.
            _ProgressMessage = sProgressMessage;
            _TotalOperations = nTotalOperations;
            _CurrentOperation = nCurrentOperation;
        }
    }
}
