using System;

namespace EltaLin.Classes
{
    /// <summary>
    /// Reports that a group of startup or shutdown operations has finished.
    /// </summary>
    public class OperationsCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// There are two operations groups that get assigned completed events
        /// </summary>
        public enum OperationTypes : int { OT_INVALID = 0, OT_STARTUP = 1, OT_SHUTDOWN = 2 };

        /// <summary>
        /// The operation type
        /// </summary>
        private OperationTypes _OperationType = OperationTypes.OT_INVALID;

        /// <summary>
        /// The operation type that completed
        /// </summary>
        public OperationTypes OperationType
        {
            get
            {
                return this._OperationType;
            }
            set
            {
                this._OperationType = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="operationType"></param>
        public OperationsCompletedEventArgs(OperationTypes operationType)
        {
            // The setter lets a handler change the type after the event is built.
            _OperationType = operationType;
        }
    }
}
