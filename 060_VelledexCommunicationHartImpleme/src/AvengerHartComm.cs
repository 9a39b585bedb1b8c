/*
 * Sends HART frames to a field device through a native driver and republishes send, reply,
 * timeout, burst and shutdown activity as .NET events. Send copies the frame into unmanaged
 * memory, records the command number it expects back, hands the frame to the driver on a thread
 * pool thread, and then blocks. It waits until the driver callback signals one of four reset
 * events or the configured timeout passes. The callback copies each reply into a shared buffer
 * under a lock and checks that its command byte matches the command in progress. Most flags,
 * events and callback handles are static and shared by every instance, so Initialize must run
 * before Send. Shutdown stops the driver, frees the callback handles and ends the publisher
 * thread; when configured, a mock sender replaces the driver.
 */
namespace Velledex.Communication.HartImplementation.AvengerXP
{
    #region Using
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Common.DotNet.Interfaces;
    using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.Communication.CommonImplementation.XP;
    using Velledex.Communication.CommonImplementationXP;
    using Velledex.Communication.HartInterfaces.AvengerXP;
    using Velledex.CdbServices.CdbHrdwInterfaces;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;

    #endregion

    public class AvengerHartComm : IAvengerHartComm
    {
        /// <summary>
        /// Passed to the logging formatter and mock sender, and used to find the first non-preamble
        /// byte of a frame.
        /// </summary>
        private readonly IDotNetWrapper _dotNetWrapper;
        private readonly ILogger _logger;

        // line holding the only instance of the callback delegate - it must be static so it doesn't get garbage collected and then give problems when trying to call C/C++ callback from unmanaged driver
        private static IntPtr _eventCallback;
        /// <summary>
        /// Keeps the event callback delegate reachable until Shutdown frees it, so the pointer
        /// handed to the driver stays valid.
        /// </summary>
        private static GCHandle _gchEventCallback;

        // line holding the only instance of the callback delegate - it must be static so it doesn't get garbage collected and then give problems when trying to call C/C++ callback from unmanaged driver
        private static IntPtr _loggingCallback;
        /// <summary>
        /// Same role as the event handle, for the driver's logging callback.
        /// </summary>
        private static GCHandle _gchLoggingCallback;

        /// <summary>
        /// Set by the driver callback when a reply carries the command that Send is waiting for.
        /// </summary>
        private static readonly ManualResetEvent ResponseToUsEvent = new ManualResetEvent(false);
        private static readonly ManualResetEvent WrongResponseEvent = new ManualResetEvent(false);
        private static readonly ManualResetEvent CommandMismatchEvent = new ManualResetEvent(false);
        private static readonly ManualResetEvent FatalResponseErrorEvent = new ManualResetEvent(false);
        /// <summary>
        /// The order here must match the ResponseToUs..FatalResponseError constants, because Send
        /// switches on the index that WaitAny returns.
        /// </summary>
        private static readonly WaitHandle[] ResponseEvents = { ResponseToUsEvent, WrongResponseEvent, CommandMismatchEvent, FatalResponseErrorEvent };

        private const int ResponseToUs = 0;
        private const int WrongResponse = 1;
        private const int CommandMismatch = 2;
        private const int FatalResponseError = 3;
        /// <summary>
        /// Flags are ints rather than bools so they can be updated with Interlocked.Exchange.
        /// </summary>
        private const int False = 0;
        private const int True = 1;
        /// <summary>
        /// Marks that no command is awaited; GetHartCommand also returns it for an unrecognised
        /// delimiter byte.
        /// </summary>
        private const int NoCommandInProgress = -1;

        /// <summary>
        /// Last frame received for this host, written by the driver callback under _syncRxComplete
        /// and read by Send and the publisher thread.
        /// </summary>
        private byte[] _rxHartFrame;
        /// <summary>
        /// Retry count and overall wait in milliseconds, read once by Initialize and shared by all
        /// instances.
        /// </summary>
        private static int _retries = 0;
        private static int _overallResponseTimeout = 0;
        private string _spiDevice;
        private byte _spiChannelSelect;

        // simulation 
        private static bool _useMockSender;
        /// <summary>
        /// Source of canned replies that the mock sender reads when simulation is enabled.
        /// </summary>
        private static Stream _mockMsgStream;
        private MockHartSender _mockHartSender;

        private static bool _shoutDefEnabled = false;
        /// <summary>
        /// True until a long master-to-slave frame is sent and set back by a short one; the first
        /// long frame after that turns shout def off.
        /// </summary>
        private static bool _firstLfMasterToSlave = true;
        /// <summary>
        /// Command number of the exchange in progress, compared against each reply in the callback;
        /// -1 between exchanges.
        /// </summary>
        private static int _hartCommandInProgress = NoCommandInProgress;
        /// <summary>
        /// True only while Send is inside its wait, so the callback ignores replies and errors that
        /// arrive at any other time.
        /// </summary>
        private static int _expectedResponseToUs = False;
        /// <summary>
        /// Updated from bit 0x40 of each received frame's second byte and forced to True by a burst
        /// message.
        /// </summary>
        private static int _burstingDevicePresent = False;
        private static int _duplicateSecondaryMasterPresent = False;
        private static int _duplicateSecondaryMasterTime = 0;
        private static int _primaryMasterPresent = False;

        /// <summary>
        /// These decide whether Error and Warning messages from the driver's logging callback reach
        /// the logger; Critical messages are always logged.
        /// </summary>
        private static bool _logHartDriverErrors = false;
        private static bool _logHartDriverWarnings = false;

        private const int DefaultRetries = 2;
        /// <summary>
        /// With the default of 2 retries, Send blocks for at most 4500 ms before treating the
        /// exchange as a timeout.
        /// </summary>
        private const int DefaultHartOverallResponseTimeout = 4500; // This timeout value should be greater than sum of all possible HART minimum response delays for device transmit
        private const byte DefaultChannelSelect = 0;
        private static readonly string DefaultSpiDevice = "/dev/spidev1.0";
        /// <summary>
        /// Guards _rxHartFrame so Send never copies a half-written reply from the callback.
        /// </summary>
        private readonly object _syncRxComplete = new object();

        private static Thread _publisherThread;
        private static readonly ManualResetEvent HartMessageSentEvent = new ManualResetEvent(false);
        private static readonly ManualResetEvent HartMessageReceivedEvent = new ManualResetEvent(false);
        private static readonly ManualResetEvent HartMessageTimeoutEvent = new ManualResetEvent(false);
        private static readonly ManualResetEvent HartBurstMessageReceivedEvent = new ManualResetEvent(false);
        private static readonly ManualResetEvent ShutdownCompletedEvent = new ManualResetEvent(false);
        /// <summary>
        /// WaitAny returns the lowest index among signalled handles, so a pending sent notice is
        /// handled before a pending receive or timeout.
        /// </summary>
        public static readonly WaitHandle[] PublisherEvents = { HartMessageSentEvent, HartMessageReceivedEvent, HartMessageTimeoutEvent, HartBurstMessageReceivedEvent, ShutdownCompletedEvent };
        private const int HartMessageSentIdx = 0;
        private const int HartMessageReceivedIdx = 1;
        private const int HartMessageTimeoutIdx = 2;
        private const int HartBurstMessageReceivedIdx = 3;
        private const int ShutdownCompletedIdx = 4;

        /// <summary>
        /// Signatures the native driver calls back through; the delegates built in Initialize are
        /// converted to these function pointers.
        /// </summary>
        public delegate void EventCallbackDelegate(byte type, IntPtr hartResponse, ushort length);
        public delegate void LoggingDelegate(byte type, string logMessage);

        /// <summary>
        /// The argument is the shout-def state when the frame was sent.
        /// </summary>
        public event Action<bool> HartMessageSent;
        public event Action<HartActivity> HartMessageReceived;
        public event Action HartMessageTimeout;
        public event Action<HartBurstMessage> HartBurstMessageReceived;
        public event Action ShutdownCompleted;

        /// <summary>
        /// Static, so once any instance initializes, every instance sees the driver as ready.
        /// </summary>
        public static bool Initialized { get; private set; }

        /// <summary>
        /// Set first in Shutdown; while true, Send returns an error and the callback and publisher
        /// methods drop their work.
        /// </summary>
        public static bool PrepareForShutdown { get; private set; }

        /// <summary>
        /// Clears both static flags, so building a new instance marks the shared driver as not
        /// initialized until Initialize runs again.
        /// </summary>
        public AvengerHartComm(IDotNetWrapper dotNetWrapper, ILogger logger)
        {
            if (dotNetWrapper == null)
            {
                throw new ArgumentNullException("dotNetWrapper");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _dotNetWrapper = dotNetWrapper;
            _logger = logger;
            Initialized = false;
            PrepareForShutdown = false;
        }

        public void Send(AvengerHartHostSpecifier hostspec)
        {
            // Start time in masked milliseconds, used for the overall elapsed time logged at the
            // end.
            var beginTicks = Ticks();

            _logger.Log(new LogEntry(string.Format("Begin Send at {0}", beginTicks), new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Information));

            if (hostspec == null)
            {
                throw new ArgumentNullException("hostspec");
            }

            // No frame is sent before Initialize or during shutdown; the caller only sees
            // HartError.
            if (!Initialized || PrepareForShutdown)
            {
                hostspec.HartCompletionState = HartCompletion.HartError;
                return;
            }

            // The mock sender fills in the reply itself, so none of the native buffer, event and
            // wait steps are needed.
            if (_useMockSender)
            {
                _mockHartSender.SendHartMessage(hostspec);
                EvaluateResponse(hostspec);
                return;
            }

            // Copied into a local so the queued lambda passes the value read at this point to the
            // driver.
            var retries = _retries;

            // Cleared so that a wait ending in error or timeout leaves null, which
            // EvaluateResponse treats as no response.
            hostspec.HartMessageFromDevice = null;

            // The driver takes a raw pointer, so the frame is copied to unmanaged memory and freed
            // only after the wait ends.
            IntPtr pMsgToDevice = Marshal.AllocHGlobal(hostspec.HartMessageToDevice.Length);
            Marshal.Copy(hostspec.HartMessageToDevice, 0, pMsgToDevice, hostspec.HartMessageToDevice.Length);

            // Recorded before the frame goes out so the callback can compare the reply's command
            // number with it.
            Interlocked.Exchange(ref _hartCommandInProgress, GetHartCommand(hostspec.HartMessageToDevice));

            // Turning shout def on here also makes HartMessageSent report true for this exchange.
            if (hostspec.ForceShoutDef)
            {
                EnableHartShoutDef(true);
            }

            // Reset events 
            ResponseToUsEvent.Reset();
            // All four events are cleared before sending so a signal left from an earlier exchange
            // cannot end this wait at once.
            WrongResponseEvent.Reset();
            CommandMismatchEvent.Reset();
            FatalResponseErrorEvent.Reset();

            FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.HART, HartLoggingFormatter.FormatRequest(hostspec.HartMessageToDevice, _dotNetWrapper), true);

            _logger.Log(new LogEntry(string.Format("Sending HART message at {0}.", Ticks()), new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Information));

            var sendTicks = Ticks();

            // The driver call runs on a pool thread so this thread can reach WaitAny; a failed
            // call is only logged, and the wait then ends by timeout.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                if (!AvengerDriver.SendHartMsg(pMsgToDevice, (ushort)hostspec.HartMessageToDevice.Length, (byte)retries))
                {
                    var errorEntry = new LogEntry(string.Format("HART Driver failed from call to SendHartMsg API. HART driver Error: {0} at {1}.", (AvengerDriver.AvengerErrorCodes)AvengerDriver.GetLastAvengerError(), Ticks()), new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error);
                    _logger.Log(errorEntry);
                }
            });

            // Wakes the publisher thread, which raises HartMessageSent with the current shout-def
            // state.
            HartMessageSentEvent.Set();

            // From here on the callback accepts a reply or error for this exchange; the callback
            // clears the flag again when it signals.
            Interlocked.Exchange(ref _expectedResponseToUs, True);

            // Returns 0 to 3 for the first signalled event in ResponseEvents order, or
            // WaitHandle.WaitTimeout (258) when _overallResponseTimeout milliseconds pass.
            var index = WaitHandle.WaitAny(ResponseEvents, _overallResponseTimeout);

            switch (index)
            {
                case ResponseToUs:
                    // The caller gets its own copy, so a later callback that replaces _rxHartFrame
                    // does not change this response.
                    lock (_syncRxComplete)
                    {
                        hostspec.HartMessageFromDevice = new byte[_rxHartFrame.Length];
                        _rxHartFrame.CopyTo(hostspec.HartMessageFromDevice, 0);
                    }
                    _logger.Log(new LogEntry(string.Format("Received HART message response. ET: {0}", (Ticks() - sendTicks)), new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Information));
                    break;
                case WrongResponse:
                    _logger.Log(new LogEntry("Wrong message type received by HART driver.", new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error));
                    break;
                case CommandMismatch:
                    _logger.Log(new LogEntry("HART command mismatch received by HART driver.", new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error));
                    break;
                case FatalResponseError:
                    _logger.Log(new LogEntry("Fatal response error reported by HART driver.", new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error));
                    break;
                case WaitHandle.WaitTimeout:
                    _logger.Log(new LogEntry(string.Format("Timeout waiting for callback response from HART driver at {0}  ET: {1}", Ticks(), (Ticks() - sendTicks)), new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error));
                    break;
            }

            // Both are cleared after the wait, so a reply arriving late finds no exchange open and
            // is ignored by the callback.
            Interlocked.Exchange(ref _expectedResponseToUs, False);
            Interlocked.Exchange(ref _hartCommandInProgress, NoCommandInProgress);

            Marshal.FreeHGlobal(pMsgToDevice);

            // Runs for every outcome; only the ResponseToUs case leaves a non-null response.
            EvaluateResponse(hostspec);

            _logger.Log(new LogEntry(string.Format("End Send. Overall ET: {0}", (Ticks() - beginTicks)), new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Information));
        }

        /// <summary>
        /// Turns the outcome of an exchange into a publisher signal: a present reply sets the
        /// received event, a missing one marks HartError.
        /// </summary>
        private void EvaluateResponse(AvengerHartHostSpecifier hostspec)
        {
            if (hostspec == null)
            {
                throw new ArgumentNullException("hostspec");
            }

            // Repeated here because the mock path in Send reaches this method too.
            if (!Initialized || PrepareForShutdown)
            {
                hostspec.HartCompletionState = HartCompletion.HartError;
                return;
            }

            _logger.Log(new LogEntry("Evaluating response.", new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Information));

            FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.HART, HartLoggingFormatter.FormatResponse(hostspec.HartMessageFromDevice, _dotNetWrapper), true);

            // The publisher thread then reports the shared _rxHartFrame, not the copy held by
            // hostspec.
            if (hostspec.HartMessageFromDevice != null)
            {
                HartMessageReceivedEvent.Set();
                return;
            }

            System.Diagnostics.Trace.WriteLine(string.Format("\n !!!! NO RESPONSE !!!!! at {0}\n", Ticks()));
            hostspec.HartCompletionState = HartCompletion.HartError;

            // The timeout event is set only when RetriesOverride equals -1; with any other value
            // the caller just gets HartError.
            if (hostspec.RetriesOverride == NoCommandInProgress)
            {
                HartMessageTimeoutEvent.Set();
            }
        }

        /// <summary>
        /// Returns the command byte of a HART frame for either direction, and also tracks short and
        /// long master-to-slave frames to switch shout def off.
        /// </summary>
        private int GetHartCommand(byte[] hartMessage)
        {
            if (hartMessage == null)
            {
                throw new ArgumentNullException("hartMessage");
            }

            // skip the preamble 
            int idx = _dotNetWrapper.ArrayFindIndex(hartMessage, b => b != HartConstData.Preamble);
            // Short frames have one address byte after the delimiter, so the command sits at idx +
            // 2; with five preamble bytes idx is 5 and the command is at index 7.
            if (hartMessage[idx] == HartConstData.SfSlaveToMaster || hartMessage[idx] == HartConstData.SfMasterToSlave)
            {
                // A short master-to-slave frame re-arms the flag so that the next long
                // master-to-slave frame turns shout def off again.
                if (!_firstLfMasterToSlave && hartMessage[idx] == HartConstData.SfMasterToSlave)
                {
                    _firstLfMasterToSlave = true;
                }

                return hartMessage[idx + 2];
            }

            // Long frames carry a five-byte address, so the command sits at idx + 6; with five
            // preamble bytes that is index 11.
            if (hartMessage[idx] == HartConstData.LfSlaveToMaster || hartMessage[idx] == HartConstData.LfMasterToSlave)
            {
                // Only the first long master-to-slave frame after a short one changes state;
                // replies from the device never touch the flag.
                if (_firstLfMasterToSlave && hartMessage[idx] == HartConstData.LfMasterToSlave)
                {
                    _firstLfMasterToSlave = false;
                    if (_shoutDefEnabled)
                    {
                        EnableHartShoutDef(false);
                    }
                }

                return hartMessage[idx + 6];
            }

            // Any other delimiter gives -1, which matches no command recorded by Send.
            return NoCommandInProgress;
        }

        /// <summary>
        /// Asks the hardware configuration service to switch shout def, and changes
        /// _shoutDefEnabled only when the request returns NoError.
        /// </summary>
        private void EnableHartShoutDef(bool enable)
        {
            var status = ((ICdbApi)new Velledex.CdbServices.CdbHrdwImplementation.CdbApiManager.HrdwCfg.EnableHartShoutDef(enable)).Send(null);
            if (status == EStatus.NoError)
            {
                _shoutDefEnabled = enable;
                return;
            }

            // On failure the old flag is kept, so the next sent notice still reports the previous
            // shout-def state.
            var errorEntry = new LogEntry(string.Format("Failed to {0} HART Shout Def at {1}. CDB Error: {2}", enable ? "enable" : "disable", Ticks(), status), new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error);
            _logger.Log(errorEntry);
        }

        /// <summary>
        /// Builds the activity published for a received frame from its burst bit and, for short
        /// replies, a value taken from the byte after the delimiter.
        /// </summary>
        private HartActivity CreateHartActivity(byte[] hartMessageFromDevice)
        {
            if (hartMessageFromDevice == null)
            {
                throw new ArgumentNullException("hartMessageFromDevice");
            }

            int command = NoCommandInProgress;

            // skip the preamble 
            var idx = _dotNetWrapper.ArrayFindIndex(hartMessageFromDevice, b => b != HartConstData.Preamble);
            // The length check keeps idx + 1 inside the array; frames that fail either test leave
            // the burst flag and command as they were.
            if ((hartMessageFromDevice[idx] == HartConstData.SfSlaveToMaster || hartMessageFromDevice[idx] == HartConstData.LfSlaveToMaster) && hartMessageFromDevice.Length > idx + 1)
            {
                // Bit 0x40 of the byte after the delimiter decides the flag; for example 0x45 sets
                // it to True and 0x05 clears it.
                _burstingDevicePresent = ((hartMessageFromDevice[idx + 1] & 0x40) == (byte)False) ? False : True;

                if (hartMessageFromDevice[idx] == HartConstData.SfSlaveToMaster)
                {
                    // Only the low four bits of that same byte are kept, so 0x45 gives 5; long
                    // frames keep -1.
                    command = hartMessageFromDevice[idx + 1] & 0x0F;
                }
            }

            // The burst flag is static, so it also reflects a burst message received earlier.
            return new HartActivity(_burstingDevicePresent == True, command);
        }

        /// <summary>
        /// Clears the sign bit so tick values stay non-negative; for example a TickCount of -1
        /// (0xFFFFFFFF) becomes 2147483647.
        /// </summary>
        protected static uint Ticks()
        {
            return (uint)Environment.TickCount & 0x7fffffff;
        }

        /// <summary>
        /// Reads settings, registers the driver callbacks, starts the publisher thread and opens
        /// either the native driver or the mock sender; later calls do nothing once Initialized is
        /// true.
        /// </summary>
        public void Initialize(IHsiConfiguration hsiConfiguration)
        {
            if (hsiConfiguration == null)
            {
                throw new ArgumentNullException("hsiConfiguration");
            }

            if (!Initialized)
            {
                PrepareForShutdown = false;

                // Each value falls back to the matching default when the configuration does not
                // supply it.
                _retries = hsiConfiguration.Get(AvengerHartHostComm.Retries, DefaultRetries);
                _overallResponseTimeout = hsiConfiguration.Get(AvengerHartHostComm.HartCommResponseTimeoutMs, DefaultHartOverallResponseTimeout);
                _spiDevice = hsiConfiguration.Get<String>(AvengerHartHostComm.SpiDevice, DefaultSpiDevice);
                _spiChannelSelect = hsiConfiguration.Get<byte>(AvengerHartHostComm.SpiChannelSelect, DefaultChannelSelect);
                _useMockSender = hsiConfiguration.Get(AvengerHartHostComm.UseMockSender, false);
                _mockMsgStream = hsiConfiguration.Get(AvengerHartHostComm.MockMsgStream, Stream.Null);
                _logHartDriverErrors = hsiConfiguration.Get(AvengerHartHostComm.LogHartDriverErrors, false);
                _logHartDriverWarnings = hsiConfiguration.Get(AvengerHartHostComm.LogHartDriverWarnings, false);

                // create and store reference to callback delegate to avoid GC collecting it
                var callback = new EventCallbackDelegate(AvengerCallbackEvent);
                // The handle keeps the delegate from being collected while the driver holds the
                // pointer made from it on the next line.
                _gchEventCallback = GCHandle.Alloc(callback);
                _eventCallback = Marshal.GetFunctionPointerForDelegate(callback);

                var logCallback = new LoggingDelegate(AvengerLoggingCallback);
                _gchLoggingCallback = GCHandle.Alloc(logCallback);
                _loggingCallback = Marshal.GetFunctionPointerForDelegate(logCallback);

                // The publisher thread starts before the driver is opened; as a background thread
                // it does not keep the process alive.
                _publisherThread = new Thread(this.PublisherThread);
                _publisherThread.IsBackground = true;
                _publisherThread.Start();

                FieldDeviceDiagnosticLogging.CommLoggingEnabled = hsiConfiguration.Get(AvengerHartHostComm.CommLoggingEnabled, false);
                FieldDeviceDiagnosticLogging.DiagnosticLoggingFolder = hsiConfiguration.Get(AvengerHartHostComm.DiagnosticLoggingFolder, string.Empty);
                FieldDeviceDiagnosticLogging.Initialize(FieldDeviceDiagnosticLogging.LoggingProtocol.HART);

                if (!_useMockSender)
                {
                    // The driver receives both callback pointers and the SPI device and channel; a
                    // false result throws StatusException and leaves Initialized false.
                    Initialized = AvengerDriver.InitializeAvenger(_eventCallback, _spiDevice, _spiChannelSelect, _loggingCallback);

                    if (!Initialized)
                    {
                        var errorEntry = new LogEntry("Failure initializing HART driver. InitializeAvenger returned false.", new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error);
                        _logger.Log(errorEntry);
                        throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.FieldCommunicationFailure, StatusType.Error, false), "Error initializing HART driver.", null);
                    }

                    _logger.Log(new LogEntry("HART HSI Initialized successfully for live communications.", new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Information));
                    return;
                }

                // In mock mode no driver call is made and replies come from the configured stream.
                _mockHartSender = new MockHartSender(_mockMsgStream, _logger, _dotNetWrapper);
                Initialized = true;

                _logger.Log(new LogEntry("HART HSI Initialized successfully for mock communications.", new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Information));
            }
        }

        /// <summary>
        /// Only the diagnostic logging settings are applied again; retries, timeout, SPI and mock
        /// settings keep the values read by Initialize.
        /// </summary>
        public void UpdateHsiConfig(IHsiConfiguration hsiConfiguration)
        {
            if (Initialized)
            {
                FieldDeviceDiagnosticLogging.CommLoggingEnabled = hsiConfiguration.Get(AvengerHartHostComm.CommLoggingEnabled, false);
                FieldDeviceDiagnosticLogging.DiagnosticLoggingFolder = hsiConfiguration.Get(AvengerHartHostComm.DiagnosticLoggingFolder, string.Empty);
                FieldDeviceDiagnosticLogging.Initialize(FieldDeviceDiagnosticLogging.LoggingProtocol.HART);
            }
            else
            {
                _logger.Log(new LogEntry("HART HSI UpdateHsiConfig called when HSI not initialized.", new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Warning));
            }
        }

        /// <summary>
        /// Runs until shutdown, raising each event on this thread and resetting its handle
        /// afterwards; without the reset, WaitAny would return the same index again at once.
        /// </summary>
        private void PublisherThread()
        {
            System.Diagnostics.Trace.WriteLine("AvengerHartComm PublisherThread started.");
            var keepRunning = true;

            while (keepRunning)
            {
                try
                {
                    // No timeout is given, so the thread sleeps until some event is set.
                    switch (WaitHandle.WaitAny(PublisherEvents))
                    {
                        case HartMessageSentIdx:
                            OnHartMessageSent(_shoutDefEnabled);
                            HartMessageSentEvent.Reset();
                            break;
                        case HartMessageReceivedIdx:
                            // Uses the shared buffer last written by the driver callback, and
                            // skips publishing while no frame has arrived.
                            if (_rxHartFrame != null)
                            {
                                OnHartMessageReceived(_rxHartFrame);
                            }
                            HartMessageReceivedEvent.Reset();
                            break;
                        case HartMessageTimeoutIdx:
                            OnHartMessageTimeout();
                            HartMessageTimeoutEvent.Reset();
                            break;
                        case HartBurstMessageReceivedIdx:
                            if (_rxHartFrame != null)
                            {
                                OnHartBurstMessageReceived(new HartBurstMessage(_rxHartFrame));
                            }

                            HartBurstMessageReceivedEvent.Reset();
                            break;
                        // The only case that ends the loop; the handle is reset so a later
                        // Initialize starts with it clear.
                        case ShutdownCompletedIdx:
                            OnShutdownCompleted();
                            keepRunning = false;
                            ShutdownCompletedEvent.Reset();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    var errorEntry = new LogEntry(string.Format("Exception error in AvengerHartComm publisher. {0}", ex.Message), new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error);
                    _logger.Log(errorEntry);
                }
            }
        }

        /// <summary>
        /// Order matters: the shutdown flag blocks new work, the driver stops before the callback
        /// handles are freed, and only then is the publisher told to finish.
        /// </summary>
        public void Shutdown()
        {
            if (!Initialized)
            {
                return;
            }

            try
            {
                System.Diagnostics.Trace.WriteLine("AvengerHartComm is preparing for shutdown");

                PrepareForShutdown = true;

                // The driver is stopped before its callback handles are freed below.
                AvengerDriver.ShutdownAvenger();

                _eventCallback = IntPtr.Zero;
                _gchEventCallback.Free();

                _loggingCallback = IntPtr.Zero;
                _gchLoggingCallback.Free();

                ShutdownCompletedEvent.Set();

                // Waits at most three seconds for the publisher to raise ShutdownCompleted and
                // leave its loop.
                _publisherThread.Join(3000);

                System.Diagnostics.Trace.WriteLine("Trex HART communications shutdown completed successfully");

                FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.HART, "Trex HART Comm Shutdown Completed", true);

                Initialized = false;
            }
            catch (Exception e)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.FieldCommunicationFailure, StatusType.Error, false), "Exception error during shutdown of Avenger driver.", e);
            }
        }

        /// <summary>
        /// Called on the publisher thread, so subscribers run there synchronously and delay the
        /// next published event until they return.
        /// </summary>
        public void OnHartMessageReceived(byte[] hartMessageFromDevice)
        {
            if (hartMessageFromDevice == null)
            {
                throw new ArgumentNullException("hartMessageFromDevice");
            }

            if (PrepareForShutdown)
            {
                return;
            }

            // Copied into a local so a subscriber removed between the check and the call cannot
            // cause a null call.
            var hartMessageReceived = HartMessageReceived;
            if (hartMessageReceived != null)
            {
                hartMessageReceived(CreateHartActivity(hartMessageFromDevice));
            }
        }

        protected virtual void OnHartMessageSent(bool shoutModeEnabled)
        {
            if (PrepareForShutdown)
            {
                return;
            }

            var hartMessageSent = HartMessageSent;
            if (hartMessageSent != null)
            {
                hartMessageSent(shoutModeEnabled);
            }
        }

        /// <summary>
        /// Unlike sent and received notices, the timeout is raised on a pool thread, so the
        /// publisher loop does not wait for its handlers.
        /// </summary>
        protected virtual void OnHartMessageTimeout()
        {
            if (PrepareForShutdown)
            {
                return;
            }

            var handler = HartMessageTimeout;
            if (handler != null)
            {
                // publish asynchronously on a background thread since event being published might not be ready to process it yet 
                ThreadPool.QueueUserWorkItem(obj => { handler(); });
            }
        }

        public void OnHartBurstMessageReceived(HartBurstMessage burstMsg)
        {
            if (burstMsg == null)
            {
                throw new ArgumentNullException("burstMsg");
            }

            if (PrepareForShutdown)
            {
                return;
            }

            // Marks a bursting device as present before subscribers run; CreateHartActivity
            // reports this flag with later replies.
            Interlocked.Exchange(ref _burstingDevicePresent, True);

            var hartBurstMessageReceived = HartBurstMessageReceived;
            if (hartBurstMessageReceived != null)
            {
                hartBurstMessageReceived(burstMsg);
            }
        }

        /// <summary>
        /// No shutdown check here, because this event is raised while PrepareForShutdown is already
        /// true.
        /// </summary>
        public void OnShutdownCompleted()
        {
            var handler = ShutdownCompleted;
            if (handler != null)
            {
                // publish asynchronously on a background thread since event being published might not be ready to process it yet 
                ThreadPool.QueueUserWorkItem(obj => { handler(); });
            }
        }

        /// <summary>
        /// Runs on the driver's thread; every exception is caught here so none leaves the managed
        /// callback into the native caller.
        /// </summary>
        private void AvengerCallbackEvent(byte eventType, IntPtr data, ushort length)
        {
            try
            {
                if (PrepareForShutdown)
                {
                    return;
                }

                // Only replies to this host and the two error types signal Send; the master cases
                // are just detected and logged.
                switch ((AvengerDriver.HartMessageTypes)eventType)
                {
                    case AvengerDriver.HartMessageTypes.SlaveToSecondaryMaster:
                        // A reply counts only while Send is waiting, and the flag is cleared first
                        // so a second reply for the same exchange is ignored.
                        if (_expectedResponseToUs == True)
                        {
                            Interlocked.Exchange(ref _expectedResponseToUs, False);

                            // The same lock is taken in Send, so the copy there sees either the
                            // old frame or the whole new one.
                            lock (_syncRxComplete)
                            {
                                _rxHartFrame = null;
                                _rxHartFrame = new byte[length];
                                Marshal.Copy(data, _rxHartFrame, 0, length);
                            }

                            // For example, if Send sent command 3 and the reply carries 3,
                            // ResponseToUsEvent ends the wait; a reply with 48 ends it as a
                            // mismatch.
                            int hartCmd = GetHartCommand(_rxHartFrame);
                            if (hartCmd == _hartCommandInProgress)
                            {
                                ResponseToUsEvent.Set();
                            }
                            else
                            {
                                CommandMismatchEvent.Set();
                                var trace = string.Format("Trex received a HART message with mismatched command in response. Received <{0}> Expected <{1}> at {2}", hartCmd, _hartCommandInProgress, Ticks());
                                System.Diagnostics.Trace.WriteLine(trace);
                                var errorEntry = new LogEntry(trace, new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error);
                                _logger.Log(errorEntry);
                            }
                        }
                        break;
                    case AvengerDriver.HartMessageTypes.SecondaryMasterToSlave:
                        // Nothing in this class clears the flag, so the duplicate master is logged
                        // only on the first frame seen.
                        if (_duplicateSecondaryMasterPresent == False)
                        {
                            Interlocked.Exchange(ref _duplicateSecondaryMasterPresent, True);
                            // The time is stored as an int from the masked tick count.
                            Interlocked.Exchange(ref _duplicateSecondaryMasterTime, (int)Ticks());
                            
                            var trace = "Duplicate HART secondary master present.";
                            System.Diagnostics.Trace.WriteLine(trace);

                            var logEntry = new LogEntry(trace, new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error);
                            _logger.Log(logEntry);
                        }
                        break;
                    case AvengerDriver.HartMessageTypes.PrimaryMasterToSlave:
                        // Logged only once, as with the duplicate secondary master.
                        if (_primaryMasterPresent == False)
                        {
                            Interlocked.Exchange(ref _primaryMasterPresent, True);

                            var trace = "Primary master present.";
                            System.Diagnostics.Trace.WriteLine(trace);

                            var logEntry = new LogEntry(trace, new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Information);
                            _logger.Log(logEntry);
                        }
                        break;
                    // Both error types only end the wait of an exchange in progress; when none is
                    // open they are dropped.
                    case AvengerDriver.HartMessageTypes.WrongExpectedResponse:
                        if (_expectedResponseToUs == True)
                        {
                            Interlocked.Exchange(ref _expectedResponseToUs, False);
                            WrongResponseEvent.Set();
                        }
                        break;
                    case AvengerDriver.HartMessageTypes.FatalResponseError:
                        if (_expectedResponseToUs == True)
                        {
                            Interlocked.Exchange(ref _expectedResponseToUs, False);
                            FatalResponseErrorEvent.Set();
                        }
                        break;
                    default:
                        // Unknown types are only traced and never signal Send.
                        System.Diagnostics.Trace.WriteLine(string.Format("Unknown event type received <{0}>", eventType));
                        break;
                }
            }
            catch (Exception ex)
            {
                var trace = string.Format("Exception error during callback from Avenger driver. {0}", ex.Message);
                System.Diagnostics.Trace.WriteLine(trace);
                var errorEntry = new LogEntry(trace, new List<String> { "Trex", "Hart Host" }, null, System.Diagnostics.TraceEventType.Error);
                _logger.Log(errorEntry);
            }
        }

        /// <summary>
        /// Turns the driver's byte into a TraceEventType: 1 (Critical) is always logged, 2 (Error)
        /// only with LogHartDriverErrors, 4 (Warning) only with LogHartDriverWarnings, and any
        /// other value is dropped.
        /// </summary>
        private void AvengerLoggingCallback(byte type, string logMessage)
        {
            var logType = (System.Diagnostics.TraceEventType)type;
            if (logType == System.Diagnostics.TraceEventType.Critical || (
                (logType == System.Diagnostics.TraceEventType.Error && _logHartDriverErrors ||
                logType == System.Diagnostics.TraceEventType.Warning && _logHartDriverWarnings)))
            {
                var errorEntry = new LogEntry(logMessage, new List<String> { "Trex", "HART Driver" }, null, logType);
                _logger.Log(errorEntry);
            }
        }
    }
}
