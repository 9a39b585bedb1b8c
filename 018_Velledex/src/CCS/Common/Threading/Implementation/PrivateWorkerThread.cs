/*
 * Runs queued callbacks one at a time on a single background thread. A caller puts a WorkItem into
 * the one work slot through AssignNewWorkItem, which signals an auto-reset event. ServiceMethod
 * wakes, checks the shutdown flag first, and then runs and clears the item. Startup must be called
 * before any work runs, and Shutdown ends the loop so that a later Startup builds a fresh Thread.
 * Separate lock objects guard the started flag, the shutdown flag and the work slot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Common.Threading.Implementation
{
    public class PrivateWorkerThread
    {
        public PrivateWorkerThread(ILogger logger)
        {
            _logger = logger;
            _workItem = null;
            IsStarted = false;
            _signal = new AutoResetEvent(false);
            // The thread is created but not started here; it stays in the Unstarted state until
            // Startup runs it.
            _thread = new Thread(ServiceMethod) {IsBackground = true};
            IsAvaliable = true;
        }

        public bool IsAvaliable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                _isAvailable = value;
            }
        }

        public bool IsStarted
        {
            get
            {
                return _isStarted;
            }
            private set
            {
                _isStarted = value;
            }
        }

        public bool IsShutdown
        {
            get
            {
                return _isShutdown;
            }
            private set
            {
                _isShutdown = value;
            }
        }

        public void Startup(string name)
        {
            lock (_syncProcess)
            {
                if (!IsStarted)
                {
                    // A Thread that has already run and exited no longer carries the Unstarted
                    // flag and cannot be started again, so it is replaced; the one built by the
                    // constructor is reused on the first start.
                    if ((_thread.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
                    {
                        _thread = new Thread(ServiceMethod) {IsBackground = true};
                    }
                    _thread.Name = name;
                    _thread.Start();
                    IsStarted = true;
                }
            }
        }

        /// <summary>
        /// The flag is set before signaling so the woken loop sees it on its first check after
        /// WaitOne returns.
        /// </summary>
        public void Shutdown()
        {
            lock (_syncShutdown)
            {
                IsShutdown = true;
            }
            _signal.Set();
        }

        #region Priavte

        private readonly object _syncProcess = new object();
        private readonly object _syncShutdown = new object();
        private readonly object _syncAssign = new object();
        private readonly object _syncAvailable = new object();

        #region Variables

        private readonly ILogger _logger;
        private Thread _thread;
        private readonly AutoResetEvent _signal;
        private WorkItem _workItem;
        private bool _isAvailable;
        private bool _isStarted;
        private bool _isShutdown;

        #endregion

        private void ServiceMethod()
        {
            while (true)
            {
                // An auto-reset event keeps one pending Set until this wait consumes it, so a
                // signal sent while a callback runs is not lost, but several Sets made in that
                // time wake the loop only once.
                _signal.WaitOne();

                #region Are We Done

                bool isShutdown;
                lock (_syncShutdown)
                {
                    isShutdown = IsShutdown;
                }
                if (isShutdown)
                {
                    lock (_syncShutdown)
                    {
                        // Both flags are cleared on exit; the same Thread object cannot be
                        // started a second time, so Startup creates a new one after this loop ends.
                        IsShutdown = false;
                    }
                    lock (_syncProcess)
                    {
                        IsStarted = false;
                    }
                    break;
                }
                #endregion

                #region Perform Work

                // The callback runs while this lock is held, so a concurrent AssignNewWorkItem
                // blocks until the callback finishes rather than returning false, and then finds
                // the slot empty.
                lock (_syncAssign)
                {
                    if (_workItem != null)
                    {
                        try
                        {
                            _workItem.DoWork();
                        }
                        catch (Exception ex)
                        {
                            var logEntry = new LogEntry(string.Format("PrivateWorkerThread[{0}] encountered an Exception", _thread.Name), new List<string> {"General"}, null, TraceEventType.Error);
                            logEntry.ExtendedProperties.Add("Exception", ex);
                            _logger.Log(logEntry);
                        }
                        // Clearing the slot after the callback, whether or not it threw, is what
                        // lets the next AssignNewWorkItem succeed.
                        _workItem = null;
                    }
                }
                IsAvaliable = true;
                #endregion
            }
        }

        #endregion
        public class WorkItem
        {
            private readonly WaitCallback _callbackProc;
            readonly object _state;

            public WorkItem(WaitCallback proc, object state)
            {
                if (proc == null)
                {
                    throw new ArgumentNullException("proc");
                }
                _callbackProc = proc;

                if (state != null)
                {
                    _state = state;
                }
            }

            public void DoWork()
            {
                try
                {
                    // Any exception thrown by the callback is swallowed here, so DoWork returns
                    // normally in every case.
                    _callbackProc(_state);
                }
                catch
                {
                    //do nothing
                }
            }
        }

        /// <summary>
        /// Returns true only when the slot was empty. If the slot is occupied, the existing item
        /// stays in place and the method returns false without signaling.
        /// </summary>
        public bool AssignNewWorkItem(WorkItem workItem)
        {
            bool assigned = false;
            try
            {
                lock (_syncAssign)
                {
                    if (_workItem == null)
                    {
                        _workItem = workItem;
                        _signal.Set();
                        assigned = true;
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
            return assigned;
        }
    }
}
