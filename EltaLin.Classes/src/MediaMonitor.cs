using System;
using System.Linq;
using System.Threading;
using System.IO;

namespace EltaLin.Classes
{
    /// <summary>
    /// Watches the media directory
    /// </summary>
    public class MediaMonitor
    {
        /// <summary>
        /// A delegate we fire on media notifications
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void MediaMonitorEventHandler(Object sender, MediaMonitorEventArgs e);

        /// <summary>
        /// The mutex object
        /// </summary>
        private volatile object _oMutex = new object();

        /// <summary>
        /// Whether or not to stop the monitor thread
        /// </summary>
        private volatile bool _bStopThread = false;
        
        /// <summary>
        /// The path we are monitoring
        /// </summary>
        private volatile string _sPathToMonitor = "";

        /// <summary>
        /// Check interval
        /// </summary>
        private volatile int _nCheckInterval = 0;

        /// <summary>
        /// Last known media state
        /// </summary>
        private volatile MediaMonitorEventArgs.MediaMonitorEventTypes _LastMediaState = 
            MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_INVALID;

        /// <summary>
        /// The event delegate
        /// </summary>
        public event MediaMonitorEventHandler MediaMonitorEvent;

        /// <summary>
        /// Thread that watches for media changes
        /// </summary>
        private Thread _MonitorThread = null;

        /// <summary>
        /// The volume that is being monitored
        /// </summary>
        public string PathToMonitor
        {
            get
            {
                lock (_oMutex)
                {
                    return _sPathToMonitor;
                }
            }

            set
            {
                lock (_oMutex)
                {
                    _sPathToMonitor = value;
                }
            }
        }

        /// <summary>
        /// Set or get the check interval
        /// </summary>
        public int CheckInterval
        {
            get
            {
                lock (_oMutex)
                {
                    return _nCheckInterval;
                }
            }
            set
            {
                lock (_oMutex)
                {
                    _nCheckInterval = value;
                }
            }
        }

        /// <summary>
        /// Set or get the last media state
        /// </summary>
        public MediaMonitorEventArgs.MediaMonitorEventTypes LastMediaState
        {
            get
            {
                lock (_oMutex)
                {
                    return _LastMediaState;
                }
            }
            set
            {
                lock (_oMutex)
                {
                    _LastMediaState = value;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sPathToMonitor"></param>
        public MediaMonitor(String sPathToMonitor, Int32 nCheckInterval = 1000)
        {
            // Set before the thread starts so the first check uses these values.
            _sPathToMonitor = sPathToMonitor;
            _nCheckInterval = nCheckInterval;
            _MonitorThread = new Thread(MonitorThread);
            // A background thread does not keep the process alive at exit.
            _MonitorThread.IsBackground = true;
            _MonitorThread.Start();
        }

        /// <summary>
        /// Returns true if the path we are monitoring is available
        /// </summary>
        /// <returns></returns>
        public bool IsMediaAvailable()
        {
            // Reads the path without taking the lock, unlike the property getters.
            return Directory.Exists(_sPathToMonitor);
        }

        /// <summary>
        /// Thread that does constant monitoring
        /// </summary>
        private void MonitorThread()
        {
            while (true)
            {
                //Wait for the check interval
                Thread.Sleep(_nCheckInterval);

                MediaMonitorEventArgs oEventArgs = null;

                lock (_oMutex)
                {
                    // The stop flag belongs to this monitor, so stopping it does not affect
                    // other monitors.
                    if (_bStopThread == true)
                    {
                        return;
                    }

                    //Check if the path still exists
                    if (Directory.Exists(_sPathToMonitor) == false)
                    {
                        //We got a state change
                        if (_LastMediaState !=
                            MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_MEDIA_REMOVED)
                        {
                            _LastMediaState = MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_MEDIA_REMOVED;

                            if (MediaMonitorEvent != null)
                            {
                                // Handlers run on the monitor thread after the lock is released.
                                oEventArgs = new MediaMonitorEventArgs(
                                    MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_MEDIA_REMOVED);
                            }
                        }
                    }
                    else
                    {
                        //We got a state change
                        if (_LastMediaState !=
                            MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_MEDIA_INSERTED)
                        {
                            _LastMediaState = MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_MEDIA_INSERTED;

                            if (MediaMonitorEvent != null)
                            {
                                oEventArgs = new MediaMonitorEventArgs(
                                    MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_MEDIA_INSERTED);
                            }
                        }
                    }
                }

                MediaMonitorEventHandler oHandler = MediaMonitorEvent;
                if (oEventArgs != null && oHandler != null)
                {
                    oHandler(this, oEventArgs);
                }
            }
        }

        /// <summary>
        /// Stops the monitor
        /// </summary>
        public void StopMonitor()
        {
            lock (_oMutex)
            {
                if (_bStopThread == false)
                    _bStopThread = true;
            }
        }

        /// <summary>
        /// Wait for the thread to exit
        /// </summary>
        public void Dispose()
        {
            // Set stop thread flag
            lock (_oMutex)
            {
                // Join may take up to one check interval, because the thread notices the flag only
                // after it wakes.
                _bStopThread = true;
            }

            if (Thread.CurrentThread != _MonitorThread)
                _MonitorThread.Join();

            GC.SuppressFinalize(this);
        }
    }
}
