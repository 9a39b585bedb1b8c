/*
 * Manages one session with a HART modem reached through a kernel driver. It opens the port device
 * exclusively, programs its read mask and protocol settings with DeviceIoControl, and then hands
 * the handle to a HartModemReader for incoming frames and to a RequestSender for queued commands.
 * Initialize must run before BeginSendCommand, which otherwise finds no handle and completes with
 * failure. Incoming frames arrive in OnNotifyHartMessageReceived, which routes burst frames to the
 * OnBurstMessageReceived event and parks replies in two fields that OnReceivedResponse reads when
 * the sender reports the matching request done. A plug-and-play subscription lets a port removal
 * tear the session down, and Close or Dispose release the subscription, sender, reader and handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// The BackgroundWorkerLauncher base supplies StartBackgroundWorker, which Dispose uses to run
/// Cleanup off the caller's thread. The IPlugNPlayNotitificationCallback methods are called by the
/// kernel driver subscription that Initialize registers.
/// </summary>
internal class HartModemSession : BackgroundWorkerLauncher, IHartModemDevice, IDisposable, IPlugNPlayNotitificationCallback
{
    #region Fields Region
    /// <summary>
    /// The IOCTL codes passed to DeviceIoControl. The set and get calls for the read mask must use
    /// matching codes on the same handle.
    /// </summary>
    private const uint IoctlHartSetProtocolConfig = 0x9C400E44;
    private const uint IoctlHartGetReadMask = 0x9C400E4C;
    private const uint IoctlHartSetReadMask = 0x9C400E50;

    /// <summary>
    /// The one device handle shared by the reader, the sender and every IOCTL here. It is closed
    /// but never set to null, so later checks test IsClosed and IsInvalid as well as null.
    /// </summary>
    private SafeFileHandle _hartModemFilehandle;
    private readonly ILogger _logger;
    private string _formatedCommPortName;
    private HartModemReader _syncFileReadWriteServices;
    private IHartModemDeviceConfiguration _hartModemConfiguration;
    private SubscriptionId _plugAndPlayNotificationSubscriptionId;
    /// <summary>
    /// Hand-off slot between threads: the reader callback stores a non-burst reply here, and
    /// OnReceivedResponse consumes it and resets both fields to null.
    /// </summary>
    private HartMessage _receivedHartMessage;
    private Status _receivedStatus;
    private RequestSender _modemWinService;
    private string _portName;
    private bool _isDeviceConnected;
    /// <summary>
    /// Guards opening and closing the handle, the IOCTL calls, and the creation and shutdown of the
    /// reader and sender.
    /// </summary>
    private readonly object _objHwModemLock = new object();
    /// <summary>
    /// A manual-reset event that starts unsignaled. Close and Cleanup set it and nothing here
    /// resets it, so once set it stays signaled.
    /// </summary>
    private ManualResetEvent _workerRequestInterval = new ManualResetEvent(false);
    #endregion

    #region Properties Region
    #region PortName declaration
    /// <summary>
    /// Holds the port name given to Initialize. It is used for the symbolic link, the sender and
    /// log text.
    /// </summary>
    public string PortName
    {
        get { return _portName; }
        private set { _portName = value; }
    }
    #endregion

    #region isDeviceConnected declaration
    /// <summary>
    /// Becomes true only after OpenHardWareModem gets a usable handle, and goes back to false only
    /// in OnComPortRemoval; Close leaves it as it is.
    /// </summary>
    public bool IsDeviceConnected
    {
        get { return _isDeviceConnected; }
        private set { _isDeviceConnected = value; }
    }
    #endregion

    #region OnBurstMessageReceived declaration
    private event Action<IHartMessage> OnBurstMessageReceivedInternal;

    /// <summary>
    /// The public event forwards to a private backing event so that RaiseBurstMessage can invoke
    /// the delegate list directly.
    /// </summary>
    public event Action<IHartMessage> OnBurstMessageReceived
    {
        add { OnBurstMessageReceivedInternal += value; }
        remove { OnBurstMessageReceivedInternal -= value; }
    }
    #endregion
    #endregion

    #region Constructor Region
    public HartModemSession(ILogger logger)
    {
        // The logger is required because every failure path below logs through it.
        if (null == logger) throw new ArgumentNullException("logger");
        _logger = logger;
        // Passes the same logger to HartKernelDriver's static SetLogger before this class makes
        // any driver call.
        HartKernelDriver.SetLogger(logger);
    }
    #endregion

    #region Open HardWare Modem
    /// <summary>
    /// Opens the HardWare Modem using the Kernel32 create file and throws with the specified message if the hardware modem open failed.
    /// </summary>
    private void OpenHardWareModem()
    {
        // If the handle is still usable, the method does nothing, so calling Initialize again
        // reuses the open handle. A handle left closed by Close or OnComPortRemoval makes the
        // method open a new one.
        lock (_objHwModemLock)
        {
            if (_hartModemFilehandle == null || _hartModemFilehandle.IsInvalid || _hartModemFilehandle.IsClosed)
            {
                // The symbolic link for the port is registered before CreateFile, which opens the
                // path that Initialize got from GetHartPortPath.
                HartKernelDriver.Instance.RegisterSymbolicLink(PortName);
                // FileShare.None asks for exclusive access, so a second open of the same port
                // fails. FILE_FLAG_OVERLAPPED opens the handle for overlapped I/O.
                _hartModemFilehandle = NativeMethods.CreateFile(_formatedCommPortName,
                    NativeMethods.FileAccess.GENERIC_READ | NativeMethods.FileAccess.GENERIC_WRITE,
                    NativeMethods.FileShare.None,
                    IntPtr.Zero,
                    NativeMethods.FileMode.OpenExisting,
                    NativeMethods.FileFlags.FILE_ATTRIBUTE_NORMAL | NativeMethods.FileFlags.FILE_FLAG_OVERLAPPED,
                    IntPtr.Zero);

                _logger.Log(new LogEntry(string.Format("Kernel32.CreateFile() was called to open port {0} on thread {1}", PortName, Thread.CurrentThread.ManagedThreadId), new List<string> { "HartModem" }, TraceEventType.Information));

                // A missing, invalid or closed handle reaches this branch, so IsDeviceConnected
                // is set to true only for a usable handle.
                if (_hartModemFilehandle == null || _hartModemFilehandle.IsInvalid || _hartModemFilehandle.IsClosed)
                {
                    // The Win32 error text comes from Marshal.GetLastWin32Error, read right after
                    // CreateFile and the log call.
                    var message = string.Format("Error in Opening the Hart Modem device object: {0}! Error: {1}", _formatedCommPortName, new Win32Exception(Marshal.GetLastWin32Error()).Message);
                    _logger.Log(new LogEntry(message, new List<string> { "HartModem" }, null,
                         TraceEventType.Error));
                    throw new HartModemInvalidHandleException(message, null);
                }

                IsDeviceConnected = true;
            }
        }
    }
    #endregion

    #region Set Protocol Configurations
    private void SetProtocolConfiguration()
    {
        var protocolConfigData = new ProtocolConfig();

        // The enum value is cast to int and then to char, so only its numeric value reaches the
        // ProtocolConfig structure. RetryCount is narrowed to char in the same way.
        protocolConfigData.Master = (char)(int)_hartModemConfiguration.MasterType;
        protocolConfigData.RetryCount = (char)_hartModemConfiguration.RetryCount;
        // Backoff is always sent as zero, whatever the configuration holds.
        protocolConfigData.Backoffsecs = 0;

        lock (_objHwModemLock)
        {
            // Unlike the read-mask methods, a missing or closed handle here throws instead of
            // returning quietly, so Initialize stops before it builds the reader.
            if (_hartModemFilehandle == null || _hartModemFilehandle.IsClosed)
            {
                throw new HartModemInvalidHandleException("deviceObjectHandle is Invalid!");
            }

            int bytesTransferred = 0;

            // The same structure is both input and output buffer, so the driver may overwrite
            // protocolConfigData. The contents after the call are not used.
            bool isPropertyApplied = NativeMethods.DeviceIoControl(
               _hartModemFilehandle,
               IoctlHartSetProtocolConfig,
               ref protocolConfigData,
               Marshal.SizeOf(protocolConfigData),
               ref protocolConfigData,
               Marshal.SizeOf(protocolConfigData),
               ref bytesTransferred,
               IntPtr.Zero);

            if (!isPropertyApplied)
            {
                var message = string.Format("Failed to set Protocol Configuration. Win32Error: {0}",
                                             new Win32Exception(Marshal.GetLastWin32Error()).Message);
                _logger.Log(new LogEntry(message, new List<string> { "HartModem" }, null, TraceEventType.Error));
                throw new AmsHartModemDriverException(message);
            }
        }
    }
    #endregion

    #region Set Read Mask
    /// <summary>
    /// Sets the read mask of the modem with the message callback bit enabled.
    /// </summary>
    private void SetReadMask()
    {
        var readMaskData = new ReadMaskData();
        // The current mask is read first and bit 0x02 is ORed in, so other bits the driver already
        // has are kept. For example, 0x04 becomes 0x06, and 0x06 stays 0x06.
        readMaskData.RcvMask = (byte)(GetReadMask() | 0x02);

        lock (_objHwModemLock)
        {
            if (_hartModemFilehandle == null || _hartModemFilehandle.IsInvalid || _hartModemFilehandle.IsClosed)
            {
                // An unusable handle makes this a silent no-op. The GetReadMask call above may
                // already have thrown for a closed handle.
                return;
            }

            int bytesTransferred = 0;

            bool isPropertyApplied = NativeMethods.DeviceIoControl(
                _hartModemFilehandle,
                IoctlHartSetReadMask,
                ref readMaskData,
                Marshal.SizeOf(readMaskData),
                ref readMaskData,
                Marshal.SizeOf(readMaskData),
                ref bytesTransferred,
                IntPtr.Zero);

            if (!isPropertyApplied)
            {
                var message = string.Format("Failed to set Read Mask. Win32Error: {0}",
                                             new Win32Exception(Marshal.GetLastWin32Error()).Message);
                _logger.Log(new LogEntry(message, new List<string> { "HartModem" }, null, TraceEventType.Error));
                throw new AmsHartModemDriverException(message);
            }
        }
    }
    #endregion

    #region Get Read Mask
    /// <summary>
    /// GetReadMask IOCTL indicates the current Character/Asynchronous/Frame/Message Callback settings of Modem.
    /// </summary>
    private byte GetReadMask()
    {
        var readMaskData = new ReadMaskData();

        var bytesTransferred = 0;

        lock (_objHwModemLock)
        {
            // Only a non-null closed handle throws here; a null or invalid handle falls through to
            // DeviceIoControl.
            if (_hartModemFilehandle != null && _hartModemFilehandle.IsClosed)
            {
                _logger.Log(new LogEntry("GetReadMask Error: Invalid filehandle for HART Modem.", new List<string> { "HartModem" }, null, TraceEventType.Error));
                throw new HartModemInvalidHandleException("Invalid filehandle for HART Modem.", null);
            }

            var isPropertyReceivedSuccessfully = NativeMethods.DeviceIoControl(
                _hartModemFilehandle,
                IoctlHartGetReadMask,
                ref readMaskData,
                Marshal.SizeOf(readMaskData),
                ref readMaskData,
                Marshal.SizeOf(readMaskData),
                ref bytesTransferred,
                IntPtr.Zero);

            // A failed read is logged but not thrown. The method then returns the RcvMask of the
            // freshly built structure, and callers OR or AND their bit into that value.
            if ((!isPropertyReceivedSuccessfully))
            {
                var message = string.Format("DeviceIoControl IOCTL_HART_GET_READ_MASK Error. Error: {0}",
                                             new Win32Exception(Marshal.GetLastWin32Error()).Message);
                _logger.Log(new LogEntry(message, new List<string> { "HartModem" }, null, TraceEventType.Error));
            }
            else
            {
                // {0:x2} logs the mask as two lowercase hex digits, for example 0x03 as "03".
                _logger.Log(new LogEntry(string.Format("ReadMaskData.RcvMask: {0:x2} ",
                                                        (int)readMaskData.RcvMask), new List<string> { "HartModem" }, null, TraceEventType.Information));
            }
        }

        return readMaskData.RcvMask;
    }
    #endregion

    #region Enable Burst to Us Read Mask
    /// <summary>
    /// This is to enable the message delivery after Burst mode is ON.
    /// </summary>
    private void EnableBurstToUsReadMask()
    {
        // Sets bit 0x01 on the current mask. For example, 0x02 becomes 0x03. Initialize calls this
        // after SetReadMask, so both bits end up set.
        byte readMask = (byte)(GetReadMask() | 0x01);

        SetReadMaskInternal(readMask);
    }
    #endregion

    #region DisableBurstToUsReadMask
    /// <summary>
    /// The counterpart of EnableBurstToUsReadMask: masking with 0xFE clears only bit 0x01, so 0x03
    /// becomes 0x02. Errors are logged and swallowed.
    /// </summary>
    private void DisableBurstToUsReadMask()
    {
        try
        {
            // Get current settings.
            byte readMask = (byte)(GetReadMask() & 0xFE);

            // Disable request
            SetReadMaskInternal(readMask);
        }
        catch (System.Exception exception)
        {
            var logEntry = new LogEntry("An exception occurred while processing the DisableBurstToUsReadMask.", new List<string> { "HartModem" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }
    }
    #endregion

    #region Methods Region
    /// <summary>
    /// Runs the setup in a fixed order. It subscribes to plug-and-play once, records the port and
    /// configuration, opens the handle, programs the two read-mask bits, and applies the protocol
    /// configuration. Only then does it build the reader and sender. Any exception from the open or
    /// IOCTL steps leaves the reader and sender unbuilt.
    /// </summary>
    public void Initialize(string targetComPortName, IHartModemDeviceConfiguration configuration)
    {
        if (string.IsNullOrEmpty(targetComPortName))
        {
            throw new ArgumentException("Invalid name", targetComPortName);
        }

        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        // The subscription is made only once per session. Close and Cleanup set the id back to
        // null, so a later Initialize subscribes again.
        if (_plugAndPlayNotificationSubscriptionId == null)
        {
            var subscribeToPnPEventNotificationSpecifier = new SubscribeToPnPEventNotificationSpecifier(this, targetComPortName);
            _plugAndPlayNotificationSubscriptionId = HartKernelDriver.Instance.Driver.Subscribe(subscribeToPnPEventNotificationSpecifier, NotificationOptions.Default);
        }

        PortName = targetComPortName;
        _hartModemConfiguration = configuration;
        _formatedCommPortName = HartKernelDriver.Instance.GetHartPortPath(PortName);

        OpenHardWareModem();
        SetReadMask();
        EnableBurstToUsReadMask();
        SetProtocolConfiguration();

        // A reader from an earlier Initialize is kept. In that case the call only reopens and
        // reconfigures the device, and the reader and sender keep their old handle.
        if (_syncFileReadWriteServices != null)
        {
            return;
        }

        lock (_objHwModemLock)
        {
            if (_hartModemFilehandle == null)
            {
                return;
            }

            // The reader subscribes before the sender is built, so replies to the sender's
            // requests can reach OnNotifyHartMessageReceived.
            _syncFileReadWriteServices = new HartModemReader(targetComPortName, _hartModemFilehandle, _logger);
            _syncFileReadWriteServices.SubscribeMessageReceived(OnNotifyHartMessageReceived);

            // The sender gets the same handle and the reader. It is created only when none exists;
            // Close and OnComPortRemoval set it back to null.
            if (_modemWinService == null) _modemWinService = new RequestSender(_hartModemFilehandle, PortName, _logger, _syncFileReadWriteServices);
        }
    }

    #region OnNotifyHartMessageReceived
    /// <summary>
    /// Runs for every frame the reader reports. Failed statuses and frames whose computed type is
    /// neither 1 nor 6 are dropped. Any exception, such as one from a frame shorter than two bytes,
    /// is logged and not rethrown to the reader.
    /// </summary>
    private void OnNotifyHartMessageReceived(HartMessage hartMessage, Status resultantStatus)
    {
        try
        {
            if (resultantStatus.IsSuccessful)
            {
                var runTimeMasterType = GetRunTimeMasterType(hartMessage.Data);

                if (runTimeMasterType == 1)
                {
                    // Get Burst Message
                    var burstMessage = new HartMessageBurst(hartMessage.Data);

                    // notify to the caller by calling the delegate.
                    RaiseBurstMessage(burstMessage);
                }
                else if (runTimeMasterType == 6)
                {
                    // Stores the reply for OnReceivedResponse to pick up. It overwrites any reply
                    // that has not been consumed yet.
                    SetSyncReceivedMessage(hartMessage, resultantStatus);
                }
            }
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("An exception occurred while processing the OnNotifyHartMessageReceived callback.", new List<string> { "HartModem" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }
    }
    #endregion

    #region SetSyncReceivedMessage
    /// <summary>
    /// Sets the SyncReceived Message
    /// </summary>
    /// <param name="message">Hart Message</param>
    /// <param name="status">status of the message</param>
    private void SetSyncReceivedMessage(HartMessage message, Status status)
    {
        _receivedHartMessage = message;
        _receivedStatus = status;
    }
    #endregion
    #region RaiseBurstMessage
    /// <summary>
    /// Calls the delegate to notify to the caller.
    /// If delegate is empty just return.
    /// </summary>
    /// <param name="hartMessage">The hart message.</param>
    protected virtual void RaiseBurstMessage(IHartMessage hartMessage)
    {
        // With no subscribers the burst frame is simply dropped.
        if (null != OnBurstMessageReceivedInternal)
        {
            OnBurstMessageReceivedInternal(hartMessage);
        }
    }
    #endregion
    #region Get Master Type from Message
    /// <summary>
    /// Operator precedence makes this (data[0] &amp; 0x07) | ((data[1] &amp; 0x80) ^ (MasterType
    /// &amp; 0x80)). For data[0]=0x01, data[1]=0x80 and a MasterType with bit 0x80 set, the result
    /// is 0x01 | 0x00 = 1. When data[1] bit 0x80 and the MasterType bit 0x80 differ, the result is
    /// at least 0x80, so it can match neither 1 nor 6.
    /// </summary>
    private short GetRunTimeMasterType(byte[] data)
    {
        var address = (data[0] & 0x07)
                      | (data[1] & 0x80)
                      ^ ((ushort)_hartModemConfiguration.MasterType & 0x80);
        return Convert.ToInt16(address);

    }
    #endregion

    #region BeginSendCommand
    /// <summary>
    /// Only a null argument throws. Every other failure is reported by completing the returned
    /// AsyncResult with a Failure status, so callers must still call EndSendCommand.
    /// </summary>
    public IAsyncResult BeginSendCommand(SendCommandSpecifier sendCommandSpecifier, AsyncCallback callback, object state)
    {
        if (sendCommandSpecifier == null)
        {
            throw new ArgumentNullException("sendCommandSpecifier");
        }

        if (callback == null)
        {
            throw new ArgumentNullException("callback");
        }

        var asynchrResultOfStatus = new AsyncResult<Status>(callback, state);

        try
        {
            // The request carries the AsyncResult, which OnReceivedResponse later completes
            // through GetAsyncResult.
            var modemCommand = new CommandRequest(sendCommandSpecifier, asynchrResultOfStatus);

            lock (_objHwModemLock)
            {
                // With no handle the command is not queued and the result completes with failure. If
                // the handle exists but the sender is null, the call throws and the catch below
                // reports failure.
                if (_hartModemFilehandle != null)
                {
                    // Invoke the Modem service to add the commands to the Queue.
                    _modemWinService.SendRequest(modemCommand, OnReceivedResponse);
                }
                else
                {
                    asynchrResultOfStatus.SetAsCompleted(new Status(null, StatusType.Failure, false), null, true);
                }
            }
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("An exception occurred while processing the BeginSendCommand method.", new List<string> { "HartModem" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);

            // The check prevents completing the result a second time when the exception was thrown
            // after it had already completed.
            if (!asynchrResultOfStatus.IsCompleted)
            {
                asynchrResultOfStatus.SetAsCompleted(new Status(null, StatusType.Failure, false), null, true);
            }
        }

        return asynchrResultOfStatus;
    }

    #endregion

    #region OnReceivedResponse
    /// <summary>
    /// OnReceivedResponse callback will be called from ModemService when any response received.
    /// </summary>
    /// <param name="modemCommand">object of CommandRequest.</param>
    private void OnReceivedResponse(CommandRequest modemCommand, Status resultantStatus)
    {
        // The sender's callback is ignored if the request was already completed elsewhere, so the
        // AsyncResult is completed at most once by this path.
        if (modemCommand == null || modemCommand.GetAsyncResult().IsCompleted)
        {
            return;
        }

        Status status;

        if (resultantStatus.IsSuccessful)
        {
            // A successful send with no stored reply is reported as HART_MODEM_FAILED, and the
            // response callback is not invoked.
            if (_receivedHartMessage == null)
            {
                status = new Status(HARTMessageReturnCodes.HART_MODEM_FAILED, StatusType.Error, false);
            }
            else
            {
                _logger.Log(new LogEntry(string.Format("Called OnReceivedResponse with response message on thread {0}",
                                                  Thread.CurrentThread.ManagedThreadId), new List<string> { "HartModem" }, TraceEventType.Information));

                // The response takes the Id from the original request message and the status and
                // data from the stored reply. The cast assumes HartCommandMessage is a
                // HartMessage.
                var resultantHartResponseMessage = new HartMessageResponse(((HartMessage)modemCommand.GetCommandSpecifier().HartCommandMessage).Id, _receivedStatus, _receivedHartMessage.Data);

                //The callback needs to invoke based on callback it has
                modemCommand.GetCommandSpecifier().ResponseCallback.OnReceivedResponse(resultantHartResponseMessage, modemCommand.GetCommandSpecifier().ResponseState);

                // The slot is cleared after delivery so the next request cannot reuse this reply.
                _receivedHartMessage = null;
                _receivedStatus = null;

                status = resultantStatus;
            }
        }
        else
        {
            // StatusData is cast to HARTMessageReturnCodes. COMM_FATAL_FAILURE and
            // COMM_CHECKSUM_ERR pass through unchanged, and every other failure code is turned
            // into HART_MODEM_FAILED.
            var errorCode = (HARTMessageReturnCodes)resultantStatus.StatusData;

            if (errorCode == HARTMessageReturnCodes.COMM_FATAL_FAILURE || errorCode == HARTMessageReturnCodes.COMM_CHECKSUM_ERR)
                status = new Status(resultantStatus.StatusData, StatusType.Error, false);
            else
                status = new Status(HARTMessageReturnCodes.HART_MODEM_FAILED, StatusType.Error, false);
        }

        var logEntry = new LogEntry(string.Format("Called SetAsCompleted with response message on thread {0}",
                                          Thread.CurrentThread.ManagedThreadId), new List<string> { "HartModem" }, TraceEventType.Information);
        logEntry.ExtendedProperties.Add("Status", status);
        _logger.Log(logEntry);

        // This completes the caller's AsyncResult, which triggers the callback given to
        // BeginSendCommand and unblocks EndSendCommand.
        modemCommand.GetAsyncResult().SetAsCompleted(status, null, false);
    }
    #endregion

    #region SetReadMaskInternal

    /// <summary>
    /// Overloaded SetReadMask
    /// </summary>
    /// <param name="readMaskSetByte"></param>
    private void SetReadMaskInternal(byte readMaskSetByte)
    {
        // Writes the given byte as the whole mask, unlike SetReadMask, which ORs a bit into the
        // current value. Callers read the mask first so they change only their own bit.
        var readMaskData = new ReadMaskData();

        readMaskData.RcvMask = readMaskSetByte;

        lock (_objHwModemLock)
        {
            // An unusable handle makes this return without error, so enabling or disabling burst
            // on a dead port does nothing.
            if (_hartModemFilehandle == null || _hartModemFilehandle.IsInvalid || _hartModemFilehandle.IsClosed)
            {
                return;
            }

            int bytesTransferred = 0;

            bool isPropertyApplied = NativeMethods.DeviceIoControl(
                _hartModemFilehandle,
                IoctlHartSetReadMask,
                ref readMaskData,
                Marshal.SizeOf(readMaskData),
                ref readMaskData,
                Marshal.SizeOf(readMaskData),
                ref bytesTransferred,
                IntPtr.Zero);

            if (!isPropertyApplied)
            {
                var message = String.Format("Failed to set Read Mask. Win32Error: {0}",
                                             new Win32Exception(Marshal.GetLastWin32Error()).Message);
                _logger.Log(new LogEntry(message, new List<string> { "HartModem" }, null, TraceEventType.Error));
                throw new AmsHartModemDriverException(message);
            }
        }
    }
    #endregion

    #region EndSendCommand
    /// <summary>
    /// Any exception from EndInvoke, or from casting an IAsyncResult that BeginSendCommand did not
    /// create, is turned into a Failure status. The call therefore always returns a Status.
    /// </summary>
    public Status EndSendCommand(IAsyncResult ar)
    {
        Status status;

        try
        {
            status = ((AsyncResult<Status>)ar).EndInvoke();
        }
        catch (Exception)
        {
            status = new Status(null, StatusType.Failure, false);
        }

        return status;
    }

    #endregion

    #region Close
    /// <summary>
    /// Teardown runs in this order: unsubscribe plug-and-play, shut down the sender, signal the
    /// event, detach and dispose the reader, then close the handle. All exceptions are logged and
    /// swallowed.
    /// </summary>
    public void Close()
    {
        try
        {
            if (_plugAndPlayNotificationSubscriptionId != null)
            {
                HartKernelDriver.Instance.Driver.Unsubscribe(_plugAndPlayNotificationSubscriptionId);
                _plugAndPlayNotificationSubscriptionId = null;
            }

            lock (_objHwModemLock)
            {
                if (_modemWinService != null)
                {
                    _modemWinService.Shutdown();
                    _modemWinService = null;
                }

                if (_workerRequestInterval != null)
                {
                    _workerRequestInterval.Set();
                }

                if (_syncFileReadWriteServices != null)
                {
                    // The reader is unsubscribed before disposal so no late frame reaches this
                    // session.
                    _syncFileReadWriteServices.UnsubscribeMessageReceived(OnNotifyHartMessageReceived);
                    _syncFileReadWriteServices.Dispose();
                    _syncFileReadWriteServices = null;
                }

                //get the form hartModemFile Handle object from safeHandle
                if (_hartModemFilehandle != null)
                {
                    // The handle is closed but not set to null. A later Initialize sees IsClosed
                    // and reopens the port.
                    _hartModemFilehandle.Close();
                    _hartModemFilehandle.Dispose();
                }
            }
         }
        catch (Exception exception)
        {
            var logEntry = new LogEntry("An exception occurred while processing the Close() method.", new List<string> { "HartModem" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }
    }
    #endregion
    #region OnComPortArrival
    public void OnComPortArrival(string name)
    {
        ///When a USB Modem is hot-plungged to the Com Port, this event is reported.
        ///Not hadling this event since No open connection will be present before the Modem is hot-plugged to the Com Port.
    }
    #endregion

    #region OnComPortRemoval

    /// <summary>
    /// When the HART-USB modem is opened after the modem is discovered,
    /// its COM port can no longer be discovered and therefore it will not be able to be physically removed unless the 
    /// Close Communication API is called.
    /// </summary>
    /// <param name="name">Contains the comm port which has been removed.</param>
    public void OnComPortRemoval(string name)
    {
        try
        {
            // HART-USB modem communication was not closed gracefully, but communication was already opened with the entity 
            // and if the the user removes the Modem from the Com Port, the open connection should not be valid.
            IsDeviceConnected = false;

            if (_syncFileReadWriteServices != null)
            {
                _syncFileReadWriteServices.UnsubscribeMessageReceived(OnNotifyHartMessageReceived);
                _syncFileReadWriteServices.Dispose();
                _syncFileReadWriteServices = null;
            }

            if (_modemWinService != null)
            {
                _modemWinService.Shutdown();
                _modemWinService = null;
            }

            lock (_objHwModemLock)
            {
                // Else close the file, catch the exception and cleanly exit. We do this here instead of in the Cleanup routine so that other ports are unaffected
                if (_hartModemFilehandle != null)
                {
                    try
                    {
                        // The handle stays referenced but closed, so BeginSendCommand still finds
                        // it non-null, and the null sender makes it fail through its catch.
                        _hartModemFilehandle.Dispose();
                    }
                    catch (Exception ex)
                    {
                        var logEntry = new LogEntry(string.Format("An exception occurred while Cancelling the request to {0}.", name), new List<string> { "HartModem" }, null, TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Exception", ex);
                        _logger.Log(logEntry);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            var logEntry = new LogEntry(string.Format("An exception occurred while processing the Com Port Removal of {0}.", name), new List<string> { "HartModem" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }
    }
    #endregion

    #region IDisposable Members
    public void Dispose()
    {
        // Dispose(true) is the only way Dispose(bool) is reached here.
        Dispose(true);
    }
    #endregion

    #region Cleanup
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Close releases the port, reader and sender; Cleanup then runs on a background
            // worker, so Dispose returns before it finishes.
            Close();
            // The completion delegate does nothing, so errors inside Cleanup are seen only through
            // its own logging.
            StartBackgroundWorker(null, Cleanup_DoWork, workerCompletedArgs => { });
        }
    }

    /// <summary>
    /// Runs on the background worker after Close. Close normally has already cleared the
    /// subscription id, so the unsubscribe here runs only when Close failed before clearing it.
    /// Setting the already signaled event again has no further effect.
    /// </summary>
    private void Cleanup()
    {
        try
        {
            // Invoke to unsubscribe for Plug and Play Event Notification
            if (_plugAndPlayNotificationSubscriptionId != null)
            {
                HartKernelDriver.Instance.Driver.Unsubscribe(_plugAndPlayNotificationSubscriptionId);
                _plugAndPlayNotificationSubscriptionId = null;
            }

            if (_workerRequestInterval != null)
            {
                _workerRequestInterval.Set();
            }
        }
        catch (Exception ex)
        {
            LogEntry logEntry = new LogEntry("An exception occurred while processing the Cleanup() method.", new List<string> { "HartModem" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }

    }

    /// <summary>
    /// Adapts Cleanup to the worker's DoWork signature; the event arguments are ignored.
    /// </summary>
    private void Cleanup_DoWork(DoWorkEventArgs e)
    {
        Cleanup();
    }
    #endregion
    #endregion
}
