using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;

namespace Velledex.DeviceUI.Actions.Common.ViewModels.ResponseObject
{
    /// <summary>
    /// ViewModel for delay type request
    /// </summary>
    public class DelayRequestViewModel : BaseViewModel, IDelayRequest, IActionResponseObject, IDisposable
    {
        #region Private Variables

        private string _currentTime;
        private uint _counter;
        private uint _timer;
        private readonly object _lockObject = new object();
        private System.Timers.Timer _timeObj;
        private IActionResponseObjectCallBack _responseObjectCallBack;
        private readonly ILogger _logger;

        #endregion

        #region Public Properties

        /// <summary>
        /// Current Timer Value as String
        /// </summary>
        public string CurrentTime
        {
            get
            {
                return _currentTime;
            }

            set
            {
                RaiseAndSetIfChanged(nameof(CurrentTime), ref _currentTime, value);
            }
        }

        /// <summary>
        /// Counter value updated by timer.
        /// </summary>
        public uint Counter
        {
            get
            {
                return _counter;
            }

            set
            {
                RaiseAndSetIfChanged(nameof(Counter), ref _counter, value);
            }
        }


        /// <summary>
        /// Timer Value will be set from Constructor
        /// </summary>
        public uint Timer
        {
            get
            {
                return _timer;
            }

            private set
            {
                _timer = value;
            }
        }


        #endregion

        /// <summary>
        /// Constructor for Delay Type Request 
        /// </summary>
        /// <param name="logger">Logger service instance</param>
        /// <param name="responseObjectCallBack">Indirect association to UI's page manager hosting response object</param>
        /// <param name="timer">Countdown time for delay time</param>
        public DelayRequestViewModel(ILogger logger, IActionResponseObjectCallBack responseObjectCallBack, uint timer)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            else if (responseObjectCallBack == null)
            {
                throw new ArgumentNullException(nameof(responseObjectCallBack));
            }
            else
            {
                _logger = logger;

                _responseObjectCallBack = responseObjectCallBack;
                // Timer keeps the starting value, while Counter is the part that counts down.
                Timer = timer;
                Counter = timer;
                // A zero countdown starts no timer; the host is notified at once instead, so
                // Counter never wraps below zero.
                if (timer > 0)
                {
                    // The timer is set up through queued background work rather than inside the
                    // constructor.
                    QueueWork(null, init, DoWorkStateChanged);
                }
                else
                {
                    QueueWork(null, (e) =>
                    {
                        // Empty Work to reflect the current time immediately
                        _responseObjectCallBack?.Notify();
                    }, DoWorkStateChanged);
                }
            }
        }

        /// <summary>
        /// Called when the work done state of asynchronous operation is changed..
        /// </summary>
        /// <param name="state">State variable of the asynchronous operation.</param>
        private void DoWorkStateChanged(RunWorkerCompletedEventArgs state)
        {

        }

        /// <summary>
        /// Initializes the timer and starts the timer.
        /// All actions need to be done in this method and it ensures the execution in a asynchronous way. 
        /// </summary>
        /// <param name="state">State variable of the asynchronous operation.</param>
        private void init(DoWorkEventArgs state)
        {
            lock (_lockObject)
            {
                // The starting value is shown before the first tick, so a 5 second delay shows 5
                // and then 4 after one second.
                CurrentTime = this.Counter.ToString();

                this._timeObj = new System.Timers.Timer();
                // Ticks come once a second on a thread-pool thread; Counter and CurrentTime change
                // on that thread.
                this._timeObj.Interval = 1000;
                this._timeObj.Elapsed += ElapsedHandler;
                this._timeObj.Enabled = true;
                this._timeObj.Start();

            }

        }

        /// <summary>
        /// Stops the timer object.
        /// This time object is created when the Delay type response object is instantiated.
        /// </summary>
        public void StopTimer()
        {
            // This takes the same lock as init, so stopping cannot overlap timer creation; if init
            // has not run yet there is no timer to stop.
            lock (_lockObject)
            {
                try
                {
                    if (_timeObj != null)
                    {
                        _timeObj.Stop();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log(new LogEntry(string.Format("[{0}]An exception occurred while stopping Timer on DelayRequest. \nException: {1}.", this.GetType().Name, ex), TraceEventType.Error));
                }
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            switch (disposing)
            {
                case true:
                    try
                    {
                        // The tick handler is detached and the timer disabled before the reference
                        // is dropped, so no later tick reaches this object.
                        if (_timeObj != null)
                        {
                            _timeObj.Elapsed -= ElapsedHandler;
                            _timeObj.Enabled = false;
                            _timeObj = null;
                        }

                        // After this, nothing is notified when the countdown ends.
                        _responseObjectCallBack = null;
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(new LogEntry(string.Format("[{0}] Error while disposing: {1}", this.GetType().Name, ex), TraceEventType.Error));
                    }
                    break;
            }
        }

        private void ElapsedHandler(object sender, ElapsedEventArgs e)
        {
            // Only ticks coming from a Timers.Timer are counted.
            switch (sender is System.Timers.Timer)
            {
                case true:
                    // Each tick lowers the count by one; at zero the timer stops and the host is
                    // notified once.
                    Counter--;
                    // This reads the field directly, so it shows the value just set by the
                    // decrement.
                    CurrentTime = _counter.ToString();
                    switch (Counter == 0)
                    {
                        case true:
                            _timeObj.Stop();
                            _responseObjectCallBack?.Notify();
                            break;
                    }
                    break;
            }
        }
    }

}
