/*
 * Wraps a native HART modem driver behind IHartCommunicator. The constructor starts a background
 * thread that creates a MessagePump and publishes its window handle, and Connect blocks until that
 * handle exists before it opens, configures, subscribes and registers the port with it.
 * ConfigureHARTModem must be called before Connect, because Connect reads the configuration
 * values. The MessagePump is given StartMessagePump as a callback, and each call starts a thread
 * that does one hart_read, converts the native message into a HartMessage and raises
 * OnReceiveHARTMessage. SendMessage and Disconnect need an open port, tracked by _port, which is
 * -1 whenever no port is open.
 */
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriver;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

public class HartCommunicator : IHartCommunicator
{
    private readonly ILogger _logger;
    /// <summary>
    /// Notify signals this once, after _handle is set, and Connect waits on it while the pump is
    /// not yet primed. As an AutoResetEvent it stays signalled until one waiter consumes it.
    /// </summary>
    private readonly AutoResetEvent _messagePumpReady = new AutoResetEvent(false);

    /// <summary>
    /// Window handle of the MessagePump, assigned on the notifier thread and passed to
    /// hart_register as ChannelHandle. It stays IntPtr.Zero until Notify runs.
    /// </summary>
    private IntPtr _handle;
    /// <summary>
    /// Native port handle from hart_open. The value -1 means no open port, and IsConnected,
    /// SendMessage, PumpResponses and Disconnect all check for it.
    /// </summary>
    private short _port = -1;

    /// <summary>
    /// Notify sets this just before signalling, so once the handle is known Connect can skip the
    /// wait.
    /// </summary>
    private bool _pumpPrimed;
    private IHartModemConfig _configuration;

    private Action<IHartMessage> _responseReceivedEvent;
    private Action<IHartMessage> _burstReceivedEvent;
    private Action<ComPortState> _connectionStateChangeEvent;

    public HartCommunicator(ILogger logger)
    {
        _logger = logger;

        // The notifier thread is a background thread, so it does not keep the process alive. It is
        // started with no argument, so Notify receives a null state.
        var thread = new Thread(Notify)
        {
            Name = "MessageEvents",
            IsBackground = true
        };
        thread.Start();
    }

    public void Connect(string portName)
    {
        short portHandle;

        // hart_register below needs _handle, so the port is not opened until Notify has created
        // the pump. If the flag reads false just before Notify sets it, WaitOne still returns,
        // because the event stays signalled until it is consumed.
        if (!_pumpPrimed)
        {
            _logger.Log(new LogEntry($"message pump not primed - waiting", new List<string>() { "HartModem" }, TraceEventType.Information));
            _messagePumpReady.WaitOne();
            _logger.Log(new LogEntry($"message pump primed", new List<string>() { "HartModem" }, TraceEventType.Information));
        }

        _logger.Log(new LogEntry($"hart_open - port ({portName})", new List<string>() { "HartModem" }, TraceEventType.Information));
        // The port name is first rewritten from COM to HART. A return code of zero means success
        // and also supplies the native port handle.
        int returnCode = HartDriverInterop.hart_open(FormatNativePortName(portName), out portHandle);
        switch (returnCode)
        {
            case 0:
                // _port is stored before the remaining steps. If configure, subscribe or register
                // then throws, the port is still recorded as open, so IsConnected reports true and
                // Disconnect can close it.
                _port = portHandle;

                // Copies the four configuration values into the native struct field by field, and
                // the log line below labels each struct field with the value it carries. A null
                // Configuration throws here, so ConfigureHARTModem must come first.
                HartDriverInterop.HartConfiguration config = new HartDriverInterop.HartConfiguration
                {
                    DeviceType = Configuration.BaudRate,
                    ProtocolId = Configuration.MasterType,
                    DeviceId = Configuration.PreambleCount,
                    ManufacturerId = Configuration.RetryCount
                };
                _logger.Log(new LogEntry(
                    $"hart_configure - baud_rate({config.DeviceType}), master_type({config.ProtocolId}), num_preambles({config.DeviceId}), num_retries({config.ManufacturerId})",
                    new List<string>() { "HartModem" }, TraceEventType.Information));

                returnCode = HartDriverInterop.hart_configure(_port, ref config);
                switch (returnCode)
                {
                    case 0:
                        break;

                    default:
                        _logger.Log(new LogEntry(
                            $"hart_configure failed with status [{(HartDriverInterop.HartDeviceDriverApiReturnCodes)returnCode}]",
                            new List<string>() { "HartModem" }, TraceEventType.Error));
                        throw new InvalidOperationException("hart_configure failed");
                }

                _logger.Log(new LogEntry($"hart_subscribe - response to us", new List<string>() { "HartModem" }, TraceEventType.Information));
                returnCode = HartDriverInterop.hart_subscribe(_port, 1);
                switch (returnCode)
                {
                    case 0:
                        break;

                    default:
                        _logger.Log(new LogEntry(
                            $"hart_subscribe failed with status [{(HartDriverInterop.HartDeviceDriverApiReturnCodes)returnCode}]",
                            new List<string>() { "HartModem" }, TraceEventType.Error));
                        throw new InvalidOperationException("hart_subscribe failed");
                }

                // Hands the pump's window handle to the driver as ChannelHandle, with Mask and
                // Options left at zero.
                HartDriverInterop.HartRegistration regMsg = new HartDriverInterop.HartRegistration()
                {
                    Mask = 0u,
                    Options = 0u,
                    Address = 1027u,
                    ChannelHandle = this._handle
                };

                _logger.Log(new LogEntry(
                    $"hart_register - handle({this._handle})",
                    new List<string>() { "HartModem" }, TraceEventType.Information));
                returnCode = HartDriverInterop.hart_register(_port, ref regMsg);
                switch (returnCode)
                {
                    case 0:
                        break;

                    default:
                        _logger.Log(new LogEntry(
                            $"hart_register failed with status [{(HartDriverInterop.HartDeviceDriverApiReturnCodes)returnCode}]",
                            new List<string>() { "HartModem" }, TraceEventType.Error));
                        throw new InvalidOperationException("hart_register failed");
                }

                break;

            // A non-zero open status is logged as the driver's return-code enum and then thrown as
            // an exception, and _port stays -1.
            default:
                _logger.Log(new LogEntry(
                    $"hart_open failed with status [{(HartDriverInterop.HartDeviceDriverApiReturnCodes)returnCode}]",
                    new List<string>() { "HartModem" }, TraceEventType.Error));
                throw new InvalidOperationException("hart_open failed");
        }
    }

    /// <summary>
    /// Replaces every case-sensitive occurrence of COM, so COM3 becomes HART3, while com3 is passed
    /// on unchanged.
    /// </summary>
    private string FormatNativePortName(string portName)
    {
        return portName.Replace("COM", "HART");
    }

    /// <summary>
    /// True from a successful hart_open until Disconnect resets the handle to -1.
    /// </summary>
    public bool IsConnected()
    {
        return _port != -1;
    }

    public void ConfigureHARTModem(IHartModemConfig config)
    {
        Configuration = config;
    }

    /// <summary>
    /// Passed to MessagePump as a callback. Each call starts a new foreground thread that performs
    /// a single read.
    /// </summary>
    private void StartMessagePump()
    {
        var thread = new Thread(PumpResponses);
        thread.Start(null);
    }

    /// <summary>
    /// Does one hart_read and publishes the result only through the response event. On a closed
    /// port or a non-zero read status it only logs and returns, so nothing is raised.
    /// </summary>
    private void PumpResponses(object state)
    {
        if (_port == -1)
        {
            _logger.Log(new LogEntry($"Invalid port handle", new List<string>() { "HartModem" }, TraceEventType.Error));
            return;
        }

        HartDriverInterop.HartMessage readMsg = new HartDriverInterop.HartMessage();
        var returnCode = HartDriverInterop.hart_read(_port, ref readMsg);
        if (returnCode != 0)
        {
            _logger.Log(new LogEntry(
                $"hart_read failed with status [{(HartDriverInterop.HartDeviceDriverApiReturnCodes)returnCode}]",
                new List<string>() { "HartModem" }, TraceEventType.Error));
            return;
        }
        // The log hex-dumps only the first Length bytes of the payload.
        _logger.Log(new LogEntry($"hart_read returned [{returnCode}], message Id[{readMsg.Command}], Size[{readMsg.Length}], Status[{readMsg.ErrorCode}], Type[{readMsg.Status}], Packet[{BitConverter.ToString(ConvertPacketToBytes(readMsg.Payload, readMsg.Length))}]", new List<string>() { "HartModem" }, TraceEventType.Information));

        // The native fields are renamed on the way in: Status becomes Type, Command becomes Id and
        // ErrorCode becomes Status. SendMessage maps them back the same way.
        HartMessage receivedMessage = new HartMessage();
        receivedMessage.SetData(readMsg.Payload);
        receivedMessage.Size = (uint)readMsg.Length;
        receivedMessage.Type = (uint)readMsg.Status;
        receivedMessage.Id = (uint)readMsg.Command;
        receivedMessage.Status = readMsg.ErrorCode;

        RaiseReceiveHartMessage(receivedMessage);
    }

    /// <summary>
    /// Copies the first size bytes for logging, so BitConverter.ToString gives, for example,
    /// 01-02-0A for size 3. A size larger than the input throws IndexOutOfRangeException, and a
    /// negative size throws OverflowException.
    /// </summary>
    private byte[] ConvertPacketToBytes(byte[] input, short size)
    {
        var returnArray = new byte[size];
        for (var i = 0; i < size; i++)
        {
            returnArray[i] = input[i];
        }

        return returnArray;
    }

    /// <summary>
    /// Throws if no port is open. A non-zero hart_write status is logged and thrown as
    /// InvalidOperationException.
    /// </summary>
    public void SendMessage(IHartMessage message)
    {
        if (_port == -1)
        {
            _logger.Log(new LogEntry($"Invalid port handle", new List<string>() { "HartModem" }, TraceEventType.Error));
            throw new InvalidOperationException("Invalid port handle");
        }

        HartDriverInterop.HartMessage writeMsg = new HartDriverInterop.HartMessage();

        message.GetData(out var buffer);

        // The native payload is a fixed 284-byte buffer, and bytes past the message data stay
        // zero. A buffer longer than 284 bytes throws IndexOutOfRangeException during the copy.
        writeMsg.Payload = new byte[284];

        for (var i = 0; i < buffer.Length; i++)
        {
            writeMsg.Payload[i] = buffer[i];
        }

        // Length comes from message.Size, not from buffer.Length. Each value is cast to short, so
        // values above 32767 wrap to negative numbers.
        writeMsg.Length = (short)message.Size;
        writeMsg.Status = (short)message.Type;
        // Outgoing messages always carry a zero error code.
        writeMsg.ErrorCode = 0;
        writeMsg.Command = (short)message.Id;

        _logger.Log(new LogEntry($"hart_write - size({writeMsg.Length}), type({writeMsg.Status}), id({writeMsg.Command}), packet({BitConverter.ToString(ConvertPacketToBytes(writeMsg.Payload, writeMsg.Length))})", new List<string>() { "HartModem" }, TraceEventType.Information));
        var returnCode = HartDriverInterop.hart_write(_port, ref writeMsg);
        switch (returnCode)
        {
            case 0:
                break;

            default:
                _logger.Log(new LogEntry(
                    $"hart_write failed [{(HartDriverInterop.HartDeviceDriverApiReturnCodes)returnCode}]",
                    new List<string>() { "HartModem" }, TraceEventType.Error));
                throw new InvalidOperationException("hart_write failed");
        }
    }

    /// <summary>
    /// Throws if no port is open. The hart_close status is not checked, and _port is reset to -1
    /// either way, so IsConnected then returns false.
    /// </summary>
    public void Disconnect()
    {
        if (_port == -1)
        {
            _logger.Log(new LogEntry($"Invalid port handle", new List<string>() { "HartModem" }, TraceEventType.Error));
            throw new InvalidOperationException("Invalid port handle");
        }

        _logger.Log(new LogEntry($"hart_close", new List<string>() { "HartModem" }, TraceEventType.Information));
        HartDriverInterop.hart_close(_port);
        _port = -1;
    }

    /// <summary>
    /// Can only be set through ConfigureHARTModem and is null until then.
    /// </summary>
    public IHartModemConfig Configuration
    {
        get
        {
            return _configuration;
        }
        private set
        {
            _configuration = value;
        }
    }

    public event Action<IHartMessage> OnReceiveHARTMessage
    {
        add
        {
            // Lock-free subscribe. It combines against a snapshot and publishes with
            // CompareExchange only if the field still holds that snapshot. If another thread
            // changed the field meanwhile, it retries with the value CompareExchange returned. The
            // remove accessor and the other two events use the same loop.
            var eventHandler = _responseReceivedEvent;
            Action<IHartMessage> expectedEventHandler;
            do
            {
                expectedEventHandler = eventHandler;
                Action<IHartMessage> newEventHandler = (Action<IHartMessage>)Delegate.Combine(expectedEventHandler, value);
                eventHandler = Interlocked.CompareExchange(ref _responseReceivedEvent, newEventHandler, expectedEventHandler);
            }
            while (expectedEventHandler != eventHandler);
        }
        remove
        {
            var eventHandler = _responseReceivedEvent;
            Action<IHartMessage> expectedEventHandler;
            do
            {
                expectedEventHandler = eventHandler;
                Action<IHartMessage> newEventHandler = (Action<IHartMessage>)Delegate.Remove(expectedEventHandler, value);
                eventHandler = Interlocked.CompareExchange(ref _responseReceivedEvent, newEventHandler, expectedEventHandler);
            }
            while (expectedEventHandler != eventHandler);
        }
    }

    /// <summary>
    /// Copies the field to a local first, so a concurrent unsubscribe that sets it to null cannot
    /// cause a null invocation between the check and the call. Handlers run on the caller's thread,
    /// which for reads is the PumpResponses thread.
    /// </summary>
    protected virtual void RaiseReceiveHartMessage(IHartMessage e)
    {
        Action<IHartMessage> handler = _responseReceivedEvent;

        handler?.Invoke(e);
    }

    /// <summary>
    /// Same lock-free accessors as OnReceiveHARTMessage, working on _burstReceivedEvent.
    /// </summary>
    public event Action<IHartMessage> OnReceiveBurstHARTMessage
    {
        add
        {
            var eventHandler = _burstReceivedEvent;
            Action<IHartMessage> expectedEventHandler;
            do
            {
                expectedEventHandler = eventHandler;
                Action<IHartMessage> newEventHandler = (Action<IHartMessage>)Delegate.Combine(expectedEventHandler, value);
                eventHandler = Interlocked.CompareExchange(ref _burstReceivedEvent, newEventHandler, expectedEventHandler);
            }
            while (expectedEventHandler != eventHandler);
        }
        remove
        {
            var eventHandler = _burstReceivedEvent;
            Action<IHartMessage> expectedEventHandler;
            do
            {
                expectedEventHandler = eventHandler;
                Action<IHartMessage> newEventHandler = (Action<IHartMessage>)Delegate.Remove(expectedEventHandler, value);
                eventHandler = Interlocked.CompareExchange(ref _burstReceivedEvent, newEventHandler, expectedEventHandler);
            }
            while (expectedEventHandler != eventHandler);
        }
    }

    protected virtual void RaiseReceiveBurstHartMessage(IHartMessage e)
    {
        Action<IHartMessage> handler = _burstReceivedEvent;

        handler?.Invoke(e);
    }

    /// <summary>
    /// Same compare-and-swap accessors, working on _connectionStateChangeEvent, and the handlers
    /// receive a ComPortState.
    /// </summary>
    public event Action<ComPortState> OnConnectionChange
    {
        add
        {
            Action<ComPortState> eventHandler = _connectionStateChangeEvent;
            Action<ComPortState> expectedEventHandler;
            do
            {
                expectedEventHandler = eventHandler;
                Action<ComPortState> newEventHandler = (Action<ComPortState>)Delegate.Combine(expectedEventHandler, value);
                eventHandler = Interlocked.CompareExchange(ref _connectionStateChangeEvent, newEventHandler, expectedEventHandler);
            }
            while (expectedEventHandler != eventHandler);
        }
        remove
        {
            Action<ComPortState> eventHandler = _connectionStateChangeEvent;
            Action<ComPortState> expectedEventHandler;
            do
            {
                expectedEventHandler = eventHandler;
                Action<ComPortState> newEventHandler = (Action<ComPortState>)Delegate.Remove(expectedEventHandler, value);
                eventHandler = Interlocked.CompareExchange(ref _connectionStateChangeEvent, newEventHandler, expectedEventHandler);
            }
            while (expectedEventHandler != eventHandler);
        }
    }

    /// <summary>
    /// Same snapshot-then-invoke pattern as the other raise methods.
    /// </summary>
    protected virtual void RaiseConnectionChange(ComPortState e)
    {
        Action<ComPortState> handler = _connectionStateChangeEvent;

        handler?.Invoke(e);
    }

    /// <summary>
    /// Runs on the background thread started by the constructor, with a null state.
    /// </summary>
    private void Notify(object state)
    {
        // The pump is built on this thread and given StartMessagePump as its callback. Its Handle
        // is published to _handle before _pumpPrimed is set and the event is signalled, which is
        // the order Connect relies on.
        var comPortStateNotifier = new MessagePump(StartMessagePump, this._logger);
        var messageReceiver = (MessagePump)state;

        this._handle = comPortStateNotifier.Handle;
        _pumpPrimed = true;

        _messagePumpReady.Set();

        // Application.Run blocks here, so this thread stays alive for as long as its message loop
        // runs.
        System.Windows.Forms.Application.Run(messageReceiver);
    }
}
