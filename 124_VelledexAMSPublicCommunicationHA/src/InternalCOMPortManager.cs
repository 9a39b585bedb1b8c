using System;
using System.Linq;
using System.Threading;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants;
using System.Windows.Forms;
using System.Diagnostics;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    using Logging.Interfaces;

    /// <summary>
    /// This class represents the HART COM Port Manager.
    /// Is managed by the AmsHartModemDriver.
    /// Catches all Plug and play notifications from the operating system
    /// regarding state of the HART COM Port.
    /// </summary>
    internal class InternalCOMPortManager : IDisposable
    {
        private PnpNotifier _window;
        private bool isDisposed;
        private ILogger _logger;
        private bool _isThreadRunning;
        private ApplicationContext _ctx;
        private readonly ManualResetEvent _windowCreated = new ManualResetEvent(false);
        private SynchronizationContext _notifierContext;

        /// <summary>
        /// Event for notifying when a Modem is connected to the PC.
        /// </summary>
        public event Action ModemConnect;

        /// <summary>
        /// Event for notifying when a Modem is disconnected from the PC.
        /// </summary>
        public event Action ModemDisconnect;

        /// <summary>
        /// Constructor for creating an instance of InternalCOMPortManager object.
        /// </summary>
        /// <param name="logger">logger used by the InternalCOMPortManager</param>
        public InternalCOMPortManager(ILogger logger)
        {
            // The notifier window and the application context are created on the started thread;
            // construction waits for the window, which SetComPortName uses.
            _logger = logger;
            _isThreadRunning = false;
            // A separate thread is needed because Application.Run blocks until Application.Exit is
            // called.
            Thread notifierThread = new Thread(InitializePnpNotifier);
            notifierThread.Name = "PnpNotifier Thread";
            notifierThread.IsBackground = true;
            notifierThread.Start();
            SpinWait.SpinUntil(() => _window != null, 5000);
        }

        /// <summary>
        /// Blocks in Application.Run until Dispose ends its message loop, so this thread lives as
        /// long as the message loop.
        /// </summary>
        private void InitializePnpNotifier()
        {
            _window = new PnpNotifier(_logger);
            _window.USBModemStateChange += new Action<ComPortState>(DoStateChange);
            _notifierContext = SynchronizationContext.Current;
            _ctx = new ApplicationContext();
            _windowCreated.Set();
            CreateParams createParams = new CreateParams();
            createParams.Parent = new IntPtr(-3);

            Application.Run(_ctx);
            isDisposed = false; 
        }

        /// <summary>
        /// Constructor for creating an instance of InternalCOMPortManager object.
        /// </summary>
        public InternalCOMPortManager()
            : this(null)
        {
        }

        ~InternalCOMPortManager()
        {
            if(_logger != null)
            {
                Log("Destroying InternalCOMPortManager", TraceEventType.Information);
            }
            _window.USBModemStateChange -= new Action<ComPortState>(DoStateChange);
            Dispose();
        }

        /// <summary>
        /// Waits until the notifier thread has created _window.
        /// </summary>
        public void SetComPortName(string comPortName)
        {
            _windowCreated.WaitOne();
            if(_logger != null)
            {
                Log("InternalCOMPortManager::SetComPortName Info: COM port to manage - " + comPortName, TraceEventType.Information);
            }
            _window.COMPortName = comPortName;
        }
        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing. Only the message loop started here is asked to end, on
            // its own thread.
            if (!isDisposed)
            {
                if (_window != null)
                {
                    _window.Dispose();
                    _window = null;
                }
                isDisposed = true;
                GC.SuppressFinalize(this);
                if (_ctx != null)
                {
                    _notifierContext.Post(state => _ctx.ExitThread(), null);
                }
            }
        }

        /// <summary>
        /// Invoke subscribed callbacks based on state of the modem.
        /// </summary>
        /// <param name="ComPortState">current state of the hart modem</param>
        private void DoStateChange(ComPortState ComPortState)
        {
            // Any state other than Connected is treated as a disconnect. The log line is written only
            // when the event has a subscriber.
            if (ComPortState == ComPortState.Connected)
            {
                if (ModemConnect != null)
                {
                    ModemConnect();
                    if(_logger != null)
                    {
                        Log("InternalCOMPortManager::DoStateChange Info: Modem connected.", TraceEventType.Information);
                    }
                }
            }
            else
            {
                if (ModemDisconnect != null)
                {
                    ModemDisconnect();
                    if(_logger != null)
                    {
                        Log("InternalCOMPortManager::DoStateChange Info: Modem disconnected.", TraceEventType.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Callers must check _logger for null first, because this dereferences it.
        /// </summary>
        private void Log(string message, TraceEventType traceEventType)
        {
            LogEntry entry = new LogEntry(message, traceEventType);
            if (_logger.ShouldLog(entry))
            {
                _logger.Log(entry);
            }
        }
    }
}
