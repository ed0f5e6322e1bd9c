using System;

namespace EltaLin.Classes
{
    /// <summary>
    /// Args for media monitor
    /// </summary>
    public class MediaMonitorEventArgs : EventArgs
    {
        /// <summary>
        /// Events we can trigger
        /// </summary>
        public enum MediaMonitorEventTypes : int { MMET_INVALID = 0, MMET_MEDIA_REMOVED = 1, MMET_MEDIA_INSERTED = 2 };

        private MediaMonitorEventTypes _MediaMonitorEventType = MediaMonitorEventTypes.MMET_INVALID;
        public MediaMonitorEventTypes MediaMonitorEventType
        {
            get
            {
                return _MediaMonitorEventType;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bMediaRemoved"></param>
        public MediaMonitorEventArgs(MediaMonitorEventTypes bMediaRemoved)
        {
            // Despite its name the parameter is the event type, not a bool.
            _MediaMonitorEventType = bMediaRemoved;
        }
    }
}
