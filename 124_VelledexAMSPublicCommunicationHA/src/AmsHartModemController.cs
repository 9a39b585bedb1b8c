/*
 * Drives a HART modem over a COM port using a communication thread and a queue-processor thread.
 * Callers enqueue requests through SendMessage; the queue processor sees a non-empty queue,
 * signals the communication thread, then blocks until that request's response has been delivered
 * or the port is removed. The communication thread waits on five events: a completed asynchronous
 * read (set by the native completion routine), request arrival, port arrival and removal (set from
 * InternalCOMPortManager callbacks), and exit. It writes queued requests, turns reads and failures
 * into HartMessage objects and raises the response or burst event by message type. Configuration
 * may be supplied before or after Connect, and Disconnect stops both threads before closing the
 * modem.
 */
#region Include

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Exceptions;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;
using Logging.Interfaces;

#endregion

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    /// <summary>
    /// AmsHartModemController : The object implements hart modem IHartCommunicator interface and allows the client to communicate
    /// with a hart modem.
    /// </summary>
    /// 
    public class AmsHartModemController : IHartCommunicator, IDisposable
    {
        #region Constants and Fields

        //Guid used to notify a HART device has been plugged in with the specificed Guid
        public static readonly Guid HartDeviceObjectGuid = new Guid("76F2EE18-E6E6-437e-A495-DDAD2DA743EA");

        //static object shared by all instances to lock,static readonly object is preferred over lock(this)
        private static readonly object _lockThis = new object();

        /// <summary>
        /// Replaced by a new instance in Connect and on every port arrival, and set to null on port
        /// removal and in Disconnect; the event accessors and the communication thread dereference
        /// it without a null check.
        /// </summary>
        private AmsHartModem _amsHartModem;

        /// <summary>
        /// Passed by reference to every Write; Dispose clears its event handle.
        /// </summary>
        private NativeOverlapped _writeOverlapped = new NativeOverlapped();
        private byte[] _packetData = new Byte[HART.MAX_PACKET_SIZE];

        // static object shared by all instances to lock,static  readonly object is preferred over lock(this)
        private static readonly object _queueLock = new object();

        // event fired when a HART message is received and is for us.
        private event Action<IHartMessage> OnReceiveHARTMessage;

        // event fired when Burst message is received
        private event Action<IHartMessage> OnReceiveBurstHARTMessage;

        // event fired when Modem is connected
        private event Action<ComPortState> OnConnectionChange;
        /// <summary>
        /// Size in bytes of the native block allocated for the read's overlapped structure.
        /// </summary>
        private const int OverlappedMaxSize = 64;


        /// <summary>
        /// FIFO of pending requests: SendMessage adds, the communication thread peeks, writes and
        /// removes, ClearQueue empties it. Each of these takes _queueLock, which is static and so
        /// shared by every controller instance.
        /// </summary>
        private Queue<HartMessage> _writeQueue;
        /// <summary>
        /// Last subscription mask the modem accepted: bit value 2 for responses, bit value 1 for
        /// bursts. Kept so a port arrival can subscribe the new modem instance with the same bits.
        /// </summary>
        private byte _readMask;
        private uint _byteCountRead;
        private Thread _reader;
        private InternalCOMPortManager _listener;
        private string _comPortName;
        private string _symbolicLinkName;
        private WaitHandle[] _waitHandles;
        /// <summary>
        /// Manual-reset, so the communication thread resets both itself; InternalReadHartMessage
        /// also resets the read event before posting a read.
        /// </summary>
        private ManualResetEvent _evtReadCompleted;
        private ManualResetEvent _evtRequestArrived;
        private AutoResetEvent _evtPortArrival;
        /// <summary>
        /// Auto-reset: a successful wait consumes the signal, which is why QueueProcessorThread
        /// sets _evtPortRemoval again after waking on it.
        /// </summary>
        private AutoResetEvent _evtPortRemoval;
        private AutoResetEvent _evtThreadExitRequested;
        /// <summary>
        /// Set by the communication thread on its last loop pass; Disconnect waits up to one second
        /// on it after joining that thread.
        /// </summary>
        private AutoResetEvent _evtThreadDone;
        /// <summary>
        /// Loop condition of CommunicationThread; it becomes true only in the exit case.
        /// </summary>
        private bool _stopped;
        /// <summary>
        /// True only after Configure succeeded for the current modem instance; cleared on port
        /// removal and required by IsConnected.
        /// </summary>
        private bool _modemConfigured;
        private Thread _queueProcessorThread;
        /// <summary>
        /// Loop condition of QueueProcessorThread; cleared on port removal and on exit so the
        /// current processor thread ends, and set again by InitializeQueueProcessorThread.
        /// </summary>
        private bool _queueProcessorRunning;
        /// <summary>
        /// Queue processor's wait set: index 0 is _currentrequestdone, index 1 the port-removal
        /// event it shares with the communication thread.
        /// </summary>
        private WaitHandle[] _qpwaithandles;
        /// <summary>
        /// Set when a type 6 response has been delivered, on exit, or when a peeked request is
        /// null; this releases the queue processor so it can signal the next request.
        /// </summary>
        private ManualResetEvent _currentrequestdone;
        private ILogger _logger;
        /// <summary>
        /// Native memory keeps the overlapped structure at a fixed address for the whole pending
        /// read; it is freed only in Dispose(true).
        /// </summary>
        private readonly IntPtr _overlappedRead;
        /// <summary>
        /// Native buffer of MAX_PACKET_SIZE bytes that the asynchronous read fills; OnReadComplete
        /// copies from it into _inbytes.
        /// </summary>
        private readonly IntPtr _inputBuffer;
        /// <summary>
        /// Keeping the delegate in a field keeps it reachable for as long as native code may call
        /// it after a posted read.
        /// </summary>
        private readonly Kernel32.FileIoCompletionRoutine _readCallback;
        /// <summary>
        /// Bytes of the last completed read, sized to the transferred count, or null when zero
        /// bytes arrived.
        /// </summary>
        private byte[] _inbytes;
        /// <summary>
        /// Read outcome set by OnReadComplete: ERROR_OPERATION_ABORTED for any nonzero error code,
        /// otherwise the thread's last Win32 error. ERROR_IO_PENDING is the value treated as
        /// success.
        /// </summary>
        private int _readstatus;
        #endregion

        #region IHartCommunicator implementation

        /// <summary>
        /// Configuration property to hold hart modem configuration information
        /// </summary>
        public IHartModemConfig Configuration { get; private set; }

        /// <summary>
        /// Subscribing ORs bit value 2 into the modem's current read mask and asks the modem to
        /// apply it. The handler is attached only when SubscribeForMessage returns 0; otherwise the
        /// failure is only logged and the caller gets no exception. Requires the modem instance
        /// that Connect creates.
        /// </summary>
        event Action<IHartMessage> IHartCommunicator.OnReceiveHARTMessage
        {
            add
            {
                // The static lock serializes this read-modify-write of the mask across all four
                // accessors and across every controller instance.
                lock (_lockThis)
                {
                    byte newReadMask = (byte)(_amsHartModem.GetReadMask() | 2);

                    if (_amsHartModem.SubscribeForMessage(newReadMask) == 0)
                    {
                        if (_logger != null)
                        {
                            Log("Attaching to ResponseMessageToUs.", TraceEventType.Information);
                        }

                        _readMask = newReadMask;
                        OnReceiveHARTMessage += value;
                    }
                    else
                    {
                        if (_logger != null)
                        {
                            Log("Failed to attach to ResponseMessagesToUs.", TraceEventType.Error);
                        }
                    }
                }
            }

            remove
            {
                lock (_lockThis)
                {
                    // 253 keeps every bit except value 2, so a mask of 3 becomes 1 and the burst
                    // subscription stays.
                    byte newReadMask = (byte)(_amsHartModem.GetReadMask() & 253);
                    if (_amsHartModem.SubscribeForMessage(newReadMask) == 0)
                    {
                        if (_logger != null)
                        {
                            Log("Detaching from ResponseMessageToUs.", TraceEventType.Information);
                        }

                        _readMask = newReadMask;
                        OnReceiveHARTMessage -= value;
                    }
                    else
                    {
                        if (_logger != null)
                        {
                            Log("Failed to detach from ResponseMessagesToUs.", TraceEventType.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as the response event with bit value 1; for example, mask 2 becomes 2 | 1 =
        /// 3.
        /// </summary>
        event Action<IHartMessage> IHartCommunicator.OnReceiveBurstHARTMessage
        {
            add
            {
                lock (_lockThis)
                {
                    byte newReadMask = (byte)(_amsHartModem.GetReadMask() | 1);

                    if (_amsHartModem.SubscribeForMessage(newReadMask) == 0)
                    {
                        if (_logger != null)
                        {
                            Log("Attaching to BurstMessageToUs.", TraceEventType.Information);
                        }

                        _readMask = newReadMask;
                        OnReceiveBurstHARTMessage += value;
                    }
                    else
                    {
                        if (_logger != null)
                        {
                            Log("Failed to attach to BurstMessageToUs.", TraceEventType.Error);
                        }
                    }
                }
            }
            remove
            {
                lock (_lockThis)
                {
                    // 254 clears only bit value 1: a mask of 3 becomes 2.
                    byte newReadMask = (byte)(_amsHartModem.GetReadMask() & 254);
                    if (_amsHartModem.SubscribeForMessage(newReadMask) == 0)
                    {                 
                        _readMask = newReadMask;
                        OnReceiveBurstHARTMessage -= value;
                        if (_logger != null)
                        {
                            Log("Detaching from BurstMessageToUs.", TraceEventType.Information);
                        }
                    }
                    else
                    {
                        if (_logger != null)
                        {
                            Log("Failed to detach from BurstMessageToUs.", TraceEventType.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only maintains the handler list. The event is raised from the communication thread on
        /// port arrival and removal, so handlers run on that thread.
        /// </summary>
        event Action<ComPortState> IHartCommunicator.OnConnectionChange
        {
            add
            {
                lock (_lockThis)
                {
                    if (_logger != null)
                    {
                        Log("Attaching to ModemConnectionActive.", TraceEventType.Information);
                    }

                    OnConnectionChange += value;
                }
            }

            remove
            {
                lock (_lockThis)
                {
                    if (_logger != null)
                    {
                        Log("Detaching from ModemConnectionActive.", TraceEventType.Information);
                    }

                    OnConnectionChange -= value;
                }
            }
        }

        #endregion

        #region Constructor/Destructor


        /// <summary>
        ///  Constructor
        /// </summary>
        public AmsHartModemController(ILogger logger)
        {
            _logger = logger;
            _symbolicLinkName = string.Empty;
            _writeQueue = new Queue<HartMessage>();
            _evtThreadExitRequested = new AutoResetEvent(false);
            _evtReadCompleted = new ManualResetEvent(false);
            _evtRequestArrived = new ManualResetEvent(false);
            _evtPortArrival = new AutoResetEvent(false);
            _evtPortRemoval = new AutoResetEvent(false);
            _evtThreadDone = new AutoResetEvent(false);
            // The order is fixed: the index WaitAny returns selects the case in
            // CommunicationThread's switch (0 read completed, 1 request arrived, 2 port arrival, 3
            // port removal, 4 exit).
            _waitHandles = new WaitHandle[] { _evtReadCompleted, _evtRequestArrived, _evtPortArrival, _evtPortRemoval, _evtThreadExitRequested };
            // Both native blocks live until Dispose(true); the overlapped block is zeroed by
            // copying a default NativeOverlapped into it.
            _inputBuffer = Marshal.AllocCoTaskMem(HART.MAX_PACKET_SIZE);
            _overlappedRead = Marshal.AllocCoTaskMem(OverlappedMaxSize);
            Marshal.StructureToPtr(new NativeOverlapped(), _overlappedRead, true);
            
            _readCallback = OnReadComplete;
       
            _listener = new InternalCOMPortManager(_logger);
            // The listener callbacks only set events, so the modem is reopened or closed on the
            // communication thread, not in the listener's callback.
            _listener.ModemConnect += ModemConnected;
            _listener.ModemDisconnect += ModemDisconnected;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AmsHartModemController()
            : this(null)
        {
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~AmsHartModemController()
        {
            // With false nothing is released, so the native buffers are freed only through an
            // explicit Dispose.
            Dispose(false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Called from Connect and on each port arrival, and also public. Each call creates a fresh
        /// _currentrequestdone and starts a new highest-priority thread. Any failure is logged and
        /// rethrown as ArgumentException, so the original exception type is not passed on.
        /// </summary>
        public void InitializeQueueProcessorThread()
        {
            try
            {
                _currentrequestdone = new ManualResetEvent(false);
                _qpwaithandles = new WaitHandle[] { _currentrequestdone, _evtPortRemoval };
                _queueProcessorRunning = true;
                _queueProcessorThread = new Thread(QueueProcessorThread);
                _queueProcessorThread.Name = "Queue Processor Thread";
                _queueProcessorThread.Priority = ThreadPriority.Highest;
                _queueProcessorThread.Start();
            }
            catch (Exception error)
            {
                if (_logger != null)
                {
                    Log(error.Message, TraceEventType.Error);
                }

                throw new ArgumentException("Cannot create processor thread", "QueueProcessorThread");
            }
        }

        /// <summary>
        /// Open connection to HART modem port
        /// </summary>
        /// <param name="comPortName">The name of the COM port the modem is connected to</param>
        public void Connect(string comPortName)
        {
            try
            {
                if (string.IsNullOrEmpty(comPortName))
                {
                    if (_logger != null)
                    {
                        Log("PortName is empty.", TraceEventType.Error);
                    }

                    throw new ArgumentException("PortName cannot be Empty or NULL.", "comPortName");
                }
                // Guid.ToString gives lowercase hyphenated digits without braces, so for COM3 the
                // name becomes {76f2ee18-e6e6-437e-a495-ddad2da743ea}_COM3.
                _symbolicLinkName = "{" + HartDeviceObjectGuid + "}_" + comPortName;
                _amsHartModem = new AmsHartModem(_logger);
                // The modem is opened before the threads start because CommunicationThread calls
                // IsOpen on it at once and posts the first read.
                _amsHartModem.Open(_symbolicLinkName);
                _comPortName = comPortName;
                _listener.SetComPortName(comPortName);
                InitializeQueueProcessorThread();

                // Initialize Reader
                _reader = new Thread(CommunicationThread);
                _reader.Name = "HART Communication Thread " + comPortName;
                _reader.Priority = ThreadPriority.Highest;
                _reader.Start();

                _stopped = false;
                _modemConfigured = false;

                // This check comes after the modem is opened and both threads are started. If
                // configuration is missing, the port stays open and the threads keep running, and
                // a later ConfigureHARTModem applies the settings because the modem reports open.
                if (Configuration == null)
                {
                    throw new NullConfigurationException("Hart Modem Configuration is null.", null);
                }

                ApplyConfiguration();
            }
            catch (NullConfigurationException)
            {
                // This more specific catch runs first, so _symbolicLinkName is kept in this case
                // and a later port arrival can reopen the modem with it.
                if (_logger != null)
                {
                    Log("Hart Modem Configuration is null.", TraceEventType.Warning);
                }

                // Throwing here allows us to attempt to connect to a modem before we are actually passed in configuration through ConfigureHARTModem.
                // This also allows us to notify clients of our error explicitly
                throw;
            }
            catch (Exception)
            {
                // Reset the name if we have failed for some reason
                _symbolicLinkName = string.Empty;

                if (_logger != null)
                {
                    Log("Unable to Connect to Hart Modem.", TraceEventType.Error);
                }

                throw;
            }
        }

        /// <summary>
        /// Apply all user configurations to the modem. Throws exception on failure.
        /// </summary>
        private void ApplyConfiguration()
        {
            try
            {
                // Configuration is cast to AMSHartConfig, so any other IHartModemConfig
                // implementation throws InvalidCastException and a null Configuration throws
                // NullReferenceException. Mode is not copied.
                CONFIG_DATA cfg = new CONFIG_DATA();
                cfg.baud_rate = ((AMSHartConfig)Configuration).BaudRate;
                cfg.master_type = ((AMSHartConfig)Configuration).MasterType;
                cfg.num_retries = ((AMSHartConfig)Configuration).RetryCount;
                cfg.num_preambles = ((AMSHartConfig)Configuration).PreambleCount;
                _amsHartModem.Configure(cfg);
                // Set only after Configure returns, so if Configure throws, IsConnected stays
                // false.
                _modemConfigured = true;
            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Configures HART modem
        /// </summary>
        /// <param name="configurationData">HART modem configuration</param>
        public void ConfigureHARTModem(IHartModemConfig configurationData)
        {
            try
            {
                // Stored first, so the settings are kept even if applying them throws. They are
                // applied again in Connect and on every port arrival.
                Configuration = configurationData;

                // If we are already connected we must configure the modem to our desires
                if (_amsHartModem != null && _amsHartModem.IsOpen())
                {
                    ApplyConfiguration();
                }
            }
            catch (Exception)
            {
                // propagate it up
                throw;
            }
        }

        /// <summary>
        /// Write message request to list
        /// </summary>
        /// <param name="message">Hart modem message request</param>
        public void SendMessage(IHartMessage message)
        {
            // Only enqueues; the write happens on the communication thread after
            // QueueProcessorThread sees a non-empty queue and sets _evtRequestArrived. Because of
            // the cast, any IHartMessage that is not a HartMessage throws InvalidCastException.
            lock (_queueLock)
            {
                _writeQueue.Enqueue((HartMessage)message);

                 BytesToString(((HartMessage)message).GetData());
            }
        }

        /// <summary>
        /// Completion routine of the asynchronous read.
        /// </summary>
        /// <param name="dwErrorCode">Error code of the read operation.</param>
        /// <param name="dwNumberofBytesTransferred">Number of bytes read.</param>
        /// <param name="lpOverlapped">Overlapped structure of the read.</param>
        private void OnReadComplete(UInt32 dwErrorCode, UInt32 dwNumberofBytesTransferred, IntPtr lpOverlapped)
        {
            // Runs as the completion routine of the read posted by InternalReadHartMessage.
            // Example: error 0 with 8 bytes gives an 8-byte _inbytes, filled from _inputBuffer
            // only if the last Win32 error equals ERROR_IO_PENDING. InternalRetrieveReadHartMsg
            // uses the same test to decide between success and failure.
            if (dwErrorCode != 0)
            {
                _readstatus = Kernel32.ERROR_OPERATION_ABORTED;
            }
            else
            {
                if (dwNumberofBytesTransferred > 0)
                {
                    _inbytes = new byte[dwNumberofBytesTransferred];
                }
                else
                {
                    _inbytes = null;
                }
                _readstatus = Marshal.GetLastWin32Error();

                if (_readstatus == Kernel32.ERROR_IO_PENDING)
                {
                    Marshal.Copy(_inputBuffer, _inbytes, 0, (int)dwNumberofBytesTransferred);
                }
            }
            // Signalled on success and on error alike, which wakes the communication thread in
            // case 0.
            _evtReadCompleted.Set();
        }


        /// <summary>
        /// Close the HART modem connection
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // Requires a prior Connect, since _reader and _queueProcessorThread are used
                // without null checks. The reader's exit case stops the queue processor and sets
                // _currentrequestdone, which is what lets the second Join return.
                _evtThreadExitRequested.Set();
                _reader.Join();
                _queueProcessorThread.Join();
                _listener.Dispose();
                // The reader normally set _evtThreadDone on its last pass, so this usually returns
                // at once; the one-second timeout bounds the wait otherwise.
                WaitHandle[] waithandles = new WaitHandle[] { _evtThreadDone };
                WaitHandle.WaitAny(waithandles, 1000);

                if (_logger != null)
                {
                    Log("AmsHartModemController::Disconnect Info: Thread exited.", TraceEventType.Information);
                }

                // Throws when the modem is already closed, for example after a port removal, even
                // though by then the threads have stopped and the listener has been disposed.
                if ((_amsHartModem != null) && (_amsHartModem.IsOpen()))
                {
                    _amsHartModem.Close();
                    _amsHartModem = null;
                }
                else
                {
                    if (_logger != null)
                    {
                        Log("AmsHartModemController::Disconnect Info: Disconnect was called but Modem is currently disconnected.", TraceEventType.Error);
                    }

                    throw new Exception("Modem is currently disconnected.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks to see if the HART modem has been opened.
        /// </summary>
        /// <returns>bool True if the HART modem has been configured otherwise False.</returns>
        public bool IsConnected()
        {
            // An open modem is not enough; configuration must also have been applied to this modem
            // instance.
            if (_amsHartModem == null)
            {
                return false;
            }

            return (_amsHartModem.IsOpen()) && _modemConfigured == true;
        }

        #endregion

        #region Communication Thread

        /// <summary>
        /// This is the Thread of this class , the heart of this library ,it runs as long as 
        /// It polls the list of messages to be transmitted , and waits for new messages until 
        /// it stops
        /// </summary>
        private void CommunicationThread()
        {
            try
            {
                HartMessage writeMsg = new HartMessage();
                HartMessage reqMesg = null;
                HartMessage readMessage = new HartMessage();
                int status = -1;
                bool handleReceivedMesg = false;

                if (_logger != null)
                {
                    Log("AmsHartModemController::CommunicationThread started.", TraceEventType.Information);
                }

                if (_amsHartModem.IsOpen())
                {
                    InternalReadHartMessage();
                }

                //Start the loop, the so useful reader loop.
                while (!_stopped)
                {
                    handleReceivedMesg = false;
                    bool checkWriteQueue = false;

                    int signalledIndex = -1;

                    //Wait for event, 5 events to check 
                    signalledIndex = WaitHandle.WaitAny(_waitHandles, Timeout.Infinite);   //notice: evtReadCompleted handle has to be the first

                    // When several events are signalled, WaitAny returns the lowest index, so a
                    // completed read is handled before a new request or a port change.
                    switch (signalledIndex)
                    {
                        case 0:                 // evtReadCompleted
                            if (_logger != null)
                            {
                                Log("AmsHartModemController::CommunicationThread EventReadComplete.", TraceEventType.Information);
                            }

                            // Manual-reset, so it must be reset here or WaitAny would return 0
                            // again at once.
                            _evtReadCompleted.Reset();

                            status = InternalRetrieveReadHartMsg(ref readMessage);
                            if (status == Kernel32.ERROR_OPERATION_ABORTED)
                            {
                                status = -3;
                                break;
                            }

                            // A type 6 response takes the Id of the last written request, which is
                            // how responses are matched to requests. Only one request is
                            // outstanding at a time because the queue processor waits for each
                            // response.
                            if (readMessage.Type == 6)
                            {
                                readMessage.Id = writeMsg.Id;
                            }

                            handleReceivedMesg = true;

                            //Post next read 
                            status = (int)InternalReadHartMessage();
                            // The queue is checked after every read completion, so the next
                            // request goes out once a response arrives.
                            checkWriteQueue = true;

                            break;

                        case 1:                 //evtRequestArrived
                            _evtRequestArrived.Reset();
                            checkWriteQueue = true;
                            break;

                        case 2:                 //evtPortArrival : COM port connected

                            if (_logger != null)
                            {
                                Log("AmsHartModemController::CommunicationThread COM port detected.", TraceEventType.Information);
                            }

                            // Raised before the modem is reopened, so handlers see Connected even
                            // if reopening then throws.
                            if (OnConnectionChange != null)
                            {
                                OnConnectionChange(ComPortState.Connected);
                            }
                            // Rebuilds the modem from scratch: open it, apply the stored
                            // configuration, restore the stored subscription mask, post a read,
                            // restart the queue processor and set _evtRequestArrived so queued
                            // requests are sent. If Configuration is null or any step throws, the
                            // outer catch logs it and the thread ends.
                            _amsHartModem = new AmsHartModem(_logger);
                            _amsHartModem.UpdateComPortState(_comPortName);
                            _amsHartModem.Open(_symbolicLinkName);
                            ApplyConfiguration();
                            _amsHartModem.SubscribeForMessage(_readMask);

                            //Post next read
                            if (_amsHartModem.IsOpen())
                            {
                                InternalReadHartMessage();
                            }

                            InitializeQueueProcessorThread();
                            _evtRequestArrived.Set();
                            break;

                        case 3:                 //evtPortRemoval : COM port disconnected

                            if (_logger != null)
                            {
                                Log("AmsHartModemController::CommunicationThread Info: COM port removed.", TraceEventType.Information);
                            }



                            // Requires a modem instance; if it is null, this throws and the thread
                            // ends through the outer catch.
                            _amsHartModem.Close();
                            _amsHartModem = null;
                            _modemConfigured = false;
                            // With the queue processor stopped and the request event reset, no
                            // write is attempted until the next arrival restarts both.
                            _queueProcessorRunning = false;
                            _evtRequestArrived.Reset();

                            // Pending requests fail with Status -5 through OnReceiveHARTMessage.
                            // ClearQueue takes _queueLock again; Monitor locks are reentrant, so
                            // nesting on the same thread does not block.
                            lock (_queueLock)
                            {
                                if (_writeQueue.Count > 0)
                                {
                                    ClearQueue();
                                }
                            }

                            if (OnConnectionChange != null)
                            {
                                OnConnectionChange(ComPortState.Removed);
                            }

                            break;

                        case 4:             //evtThreadExitRequested  : handle thread exit notification
                            if (_logger != null)
                            {
                                Log("AmsHartModemController::CommunicationThread Info: EvtThreadExitRequested Event Signalled.", TraceEventType.Information);
                            }

                            // Setting _currentrequestdone releases the queue processor if it is
                            // waiting, so it sees _queueProcessorRunning false and exits;
                            // Disconnect's Join depends on this.
                            _queueProcessorRunning = false;
                            _currentrequestdone.Set();
                            _stopped = true;
                            lock (_queueLock)
                            {
                                ClearQueue();
                            }
                            break;

                        default:
                            break;
                    }

                    if (checkWriteQueue)
                    {
                        //Check to send messages
                        lock (_queueLock)
                        {
                            reqMesg = null;
                            if (_writeQueue.Count > 0)
                            {
                                // The request is peeked, written and then dequeued whatever the
                                // result, so a failed write is never retried.
                                reqMesg = _writeQueue.Peek();
                                if (reqMesg != null)
                                {
                                    // With a null modem the write still runs: the Write call
                                    // inside InternalWriteHartMsg throws, is caught and returns
                                    // -9, so the request fails with Status -5. A modem that exists
                                    // but is closed gives -3 and Status -1.
                                    if ((_amsHartModem == null) || (_amsHartModem.IsOpen()))
                                    {
                                        status = InternalWriteHartMsg(ref reqMesg);
                                    }
                                    else
                                    {
                                        status = -3;
                                    }
                                    // Remembered so that the next type 6 response, or a failure
                                    // built for it, carries this request's Id.
                                    writeMsg = reqMesg;

                                    _writeQueue.Dequeue();
                                    // A failed write produces a type 6 response with Size 0,
                                    // reported like a real reply: -9 from an exception maps to
                                    // Status -5, and any other nonzero code maps to -1.
                                    if (status != 0)
                                    {
                                        readMessage.Type = 6;
                                        readMessage.Id = writeMsg.Id;
                                        readMessage.Size = 0;
                                        if (status == -9)
                                        {
                                            readMessage.Status = -5;
                                        }
                                        else
                                        {
                                            readMessage.Status = -1;
                                        }

                                        handleReceivedMesg = true;
                                    }
                                }
                                else
                                {
                                    _currentrequestdone.Set();
                                }
                            }
                        }

                        // Here status is the write result if a request was sent, otherwise the
                        // result of re-posting the read. For example, a re-post that returns -1
                        // turns the received message into a failed type 6 response, and a write
                        // that returned -9 ends with Status -1 instead of the -5 set above.
                        if ((signalledIndex == 0) && (status != 0))
                        {
                            readMessage.Type = 6;
                            readMessage.Id = writeMsg.Id;
                            readMessage.Size = 0;
                            readMessage.Status = -1;
                            handleReceivedMesg = true;
                        }
                    }

                    if (handleReceivedMesg == true)
                    {
                        // Only types 6 and 1 are dispatched; any other computed type is dropped
                        // and readMessage is reused.
                        switch (readMessage.Type)
                        {
                            case 6:

                                // With no subscriber, readMessage is kept for the next read and
                                // _currentrequestdone is not set, so the queue processor stays
                                // blocked. With a subscriber, the message is disposed after the
                                // handler returns, so handlers must copy what they need first.
                                if (OnReceiveHARTMessage != null)
                                {
                                    OnReceiveHARTMessage(readMessage);
                                    readMessage.Dispose();
                                    readMessage = null;
                                    readMessage = new HartMessage();
                                    _currentrequestdone.Set();
                                }
                                break;

                            case 1:

                                if (OnReceiveBurstHARTMessage != null)
                                {
                                    OnReceiveBurstHARTMessage(readMessage);
                                    readMessage.Dispose();
                                    readMessage = null;
                                    readMessage = new HartMessage();
                                }
                                break;
                        }
                    }
                    // Signalled on the pass that handled the exit case; the loop condition then
                    // ends the thread.
                    if (_stopped == true)
                    {
                        _evtThreadDone.Set();
                    }
                }

                if (_logger != null)
                {
                    Log("AmsHartModemController::CommunicationThread Info: Thread Exited.", TraceEventType.Information);
                }
            }

            // Reader Thread cannot afford any unhandled exception, will cause Client to crash.
            catch (Exception exception)
            {
                exception.ToString();
                // Once this is reached, this instance processes no more reads, writes or port
                // events.
                if (_logger != null)
                {
                    Log(exception.Message, TraceEventType.Critical);
                }
            }
        }

        /// <summary>
        ///  Queue Processor Thread , keeps track of queued messages to be transmitted
        /// </summary>
        private void QueueProcessorThread()
        {
            // Sends one request at a time. While the queue is non-empty, it wakes the
            // communication thread and then blocks until that response is delivered or the port is
            // removed. It reads Count without taking _queueLock.
            while (_queueProcessorRunning)
            {
                if (_writeQueue.Count > 0)
                {
                    _evtRequestArrived.Set();

                    int signalledIndex = -1;
                    signalledIndex = WaitHandle.WaitAny(_qpwaithandles, Timeout.Infinite);
                    if (signalledIndex == 0)
                    {
                        // Manual-reset, so it is reset before the next request is signalled.
                        _currentrequestdone.Reset();
                    }
                    else
                    {
                        // Waking on the auto-reset removal event consumed its signal; setting it
                        // again leaves it for the communication thread, whose case 3 does the
                        // removal work.
                        _evtPortRemoval.Reset();
                        _evtPortRemoval.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the write queue.
        /// </summary>
        private void ClearQueue()
        {

            // Fails every pending request in queue order: each is delivered as a type 6 response
            // with Status -5 and Size 0, then disposed. With no response subscriber, requests are
            // dequeued and dropped undisposed. A SendMessage called from inside the handler
            // re-enters the lock on this thread, and the same loop fails its request too.
            HartMessage reqMesg = null;
            lock (_queueLock)
            {
                while (_writeQueue.Count != 0)
                {
                    reqMesg = null;

                    reqMesg = _writeQueue.Dequeue();
                    reqMesg.Status = -5;
                    reqMesg.Type = 6;
                    reqMesg.Size = 0;
                    if (OnReceiveHARTMessage != null)
                    {
                        OnReceiveHARTMessage(reqMesg);
                        reqMesg.Dispose();
                        reqMesg = null;
                    }
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Posts an asynchronous read from the port into the input buffer.
        /// </summary>
        /// <returns>long 0 if the read was posted, -1 if it failed.</returns>
        private long InternalReadHartMessage()
        {
            long status = -1;
            bool readResult = false;
            // Cleared before posting so a stale completion signal is not mistaken for this read.
            _evtReadCompleted.Reset();
            _packetData = new Byte[HART.MAX_PACKET_SIZE];

            // The whole MAX_PACKET_SIZE buffer is offered, so one completion delivers at most that
            // many bytes.
            readResult = _amsHartModem.AsynchronousRead(_inputBuffer, (uint)HART.MAX_PACKET_SIZE, _overlappedRead, _readCallback);

            if (readResult == true)
            {
                status = 0;
            }

            return status;
        }

        /// <summary>
        ///  Puts the bytes of the completed read into the given message and sets its
        ///  type, status, size and id.
        /// </summary>
        /// <param name="readHartMessage"></param>
        /// <returns></returns>
        private int InternalRetrieveReadHartMsg(ref HartMessage readHartMessage)
        {
            // Returns -4 for a null message and -1 in every other case; the communication thread
            // overwrites this result with the status of re-posting the read.
            int retVal = -1;
            int type = 0;

            if (readHartMessage == null)
            {
                return -4;
            }

            if (_amsHartModem.IsOpen() == false)
            {
                return -1;
            }

            #region Validate read results


            // A read counts as successful only when _readstatus equals ERROR_IO_PENDING. Otherwise
            // the message becomes a type 6 failure with Id 0 and Size 0: Status -5 for an aborted
            // read, -2 for any other code.
            if (_readstatus != Kernel32.ERROR_IO_PENDING)
            {
                if (_readstatus == Kernel32.ERROR_OPERATION_ABORTED)
                {
                    readHartMessage.Status = -5;
                    if (_logger != null)
                    {
                        Log("AmsHartModemController::InternalRetrieveReadHartMsg Error: Operation aborted.", TraceEventType.Error);
                    }
                }
                else
                {
                    readHartMessage.Status = -2;
                }

                _byteCountRead = 0;
                type = 6;
                readHartMessage.Size = (ushort)_byteCountRead;
                readHartMessage.Id = 0;
            }
            else
            {
                readHartMessage.Id = 0;
                readHartMessage.Status = 0;
                readHartMessage.Size = (ushort)_byteCountRead;
                // C# binds ^ tighter than |, so type = (byte0 & 7) | ((byte1 & 128) ^ (MasterType
                // & 128)). Example: byte0 0x06, byte1 0x80 and MasterType 0x80 give 6 | 0 = 6,
                // which is dispatched as a response; with MasterType 0 the result is 6 | 128 =
                // 134, which neither dispatch case handles. At least two received bytes are
                // needed.
                type = System.Convert.ToByte(_inbytes[0] & 7) | System.Convert.ToByte(_inbytes[1] & 128)
                    ^ System.Convert.ToByte(Configuration.MasterType & 128);
            }
            #endregion

            if (_inbytes != null)
            {
                // Data is set only when bytes were received.
                readHartMessage.SetData(_inbytes, (uint)_inbytes.Length);
            }
            readHartMessage.Type = System.Convert.ToUInt16(type);

            string hartByteLogString = string.Format("Received({0} bytes): ", (uint)(_inbytes == null ? 0 : _inbytes.Length));
            if (_logger != null)
            {
                Log(hartByteLogString + BytesToString(readHartMessage.GetData()), TraceEventType.Information);
            }
            BytesToString(readHartMessage.GetData());

            //Hint to Garbage collector to release the buffer
            GC.Collect(2);
            return retVal;        
        }

        /// <summary>
        /// Writes a single message to the hart modem.
        /// </summary>
        /// <param name="writeHartMessage"></param>
        /// <returns></returns>
        private int InternalWriteHartMsg(ref HartMessage writeHartMessage)
        {
            // Return codes: -4 for a null message, -9 when Write throws (which also covers a null
            // modem), -1 when zero bytes were transferred, 0 otherwise. The communication thread
            // maps -9 to Status -5 and every other nonzero code to -1.
            uint bytes_transferred = 0;
            if (writeHartMessage == null)
            {
                return -4;
            }

            try
            {
                // Writes Size bytes of the message data using the shared _writeOverlapped.
                _amsHartModem.Write(writeHartMessage.GetData(), writeHartMessage.Size, out bytes_transferred, ref _writeOverlapped);

                string hartByteLogString = string.Format("Send ({0} bytes):", bytes_transferred);
                if (_logger != null)
                {
                    Log(hartByteLogString + BytesToString((writeHartMessage).GetData()), TraceEventType.Information);
                }
            }
            catch (Exception)
            {
                return -9;
            }

            // bytes_transferred is unsigned, so <= 0 matches only exactly zero.
            if (bytes_transferred <= 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Stops the reader thread from waiting for a response and End the reader thread
        /// </summary>
        private void StopThread()
        {
            // Only signals the exit event; unlike Disconnect, it neither joins the threads nor
            // closes the modem.
            _evtThreadExitRequested.Set();
        }

        private void ModemConnected()
        {
            // Runs on the listener's thread; the reopening work happens in case 2 of the
            // communication loop.
            _evtPortArrival.Set();
        }

        private void ModemDisconnected()
        {
            // Runs on the listener's thread; the close and queue-clearing work happens in case 3
            // of the communication loop.
            _evtPortRemoval.Set();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Common Dispose method for both managed and unmanaged objects
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected Dispose for disposing all the objects when Dispose() is called
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path frees the native read buffers. It neither signals the
            // threads nor closes the modem; Disconnect does those.
            if (disposing)
            {
                //Freeup the resources
                _packetData = null;
                _writeQueue = null;
                _waitHandles = null;
                _writeOverlapped.EventHandle = IntPtr.Zero;

                if (_inbytes != null)
                {
                    _inbytes = null;
                }

                // Free the allocated memory.
                Marshal.FreeCoTaskMem(_inputBuffer);

                //Free the allocated memory for the overlapped structure
                Marshal.FreeCoTaskMem(_overlappedRead);
            }
        }
        #endregion

        #region Misc Methods

        private string BytesToString(byte[] input)
        {
            // Writes two lowercase hex digits per byte and then uppercases them: {0x0A, 0xFF}
            // gives 0AFF, and null or empty input gives an empty string.
            StringBuilder result = new StringBuilder();
            if (input != null)
            {
                for (uint i = 0; i < input.Length; i++)
                {
                    result.AppendFormat("{0:x2}", input[i]);
                }
            }

            return result.ToString().ToUpper().TrimEnd();
        }

        /// <summary>
        /// Writes a message to the log
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="traceEventType">The log level of the message</param>
        private void Log(string message, TraceEventType traceEventType)
        {
            // Dereferences _logger directly, so every caller checks it for null first. ShouldLog
            // filters the entry by level before it is written.
            LogEntry logEntry = new LogEntry(message, traceEventType);
            if (_logger.ShouldLog(logEntry))
            {
                _logger.Log(logEntry);
            }
        }
        #endregion
    }
}
