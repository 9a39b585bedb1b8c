using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers;
using Velledex.CCS.Communication.Hsi.Interfaces;

/// <summary>
/// The host communication of this HSI over a HART modem device of the .NET modem driver: Initialize opens
/// the modem on CommPortAddress with the configured master type, baud rate (default 96, the 1200 bit/s
/// divisor) and retry count (default 2); Send writes one request frame and waits up to Timeout ms for the
/// device's reply. A request that gets no reply in time, or that the modem reports as failed, keeps no
/// reply and is marked InternalError; a reply arriving after that is dropped.
/// </summary>
public class HartDeviceHsiModemFacade : IHostComm, IHartResponseCallback
{
    private const uint c_RetryDelayMs = 10;

    private readonly IHartModemDevice _modemDevice;
    private readonly ILogger _logger;
    private string _commPort;
    private uint _timeout;

    /// <param name="modemDevice">The modem device, not yet initialized.</param>
    /// <param name="logger">The logger failed requests are written to.</param>
    public HartDeviceHsiModemFacade(IHartModemDevice modemDevice, ILogger logger)
    {
        _modemDevice = modemDevice ?? throw new ArgumentNullException(nameof(modemDevice));
        _logger = logger;
    }

    /// <summary>
    /// Raised with the COM port when the modem is opened (true) and closed (false).
    /// </summary>
    public event Action<string, bool> HostConnectionEvent;

    public bool Initialized { get; private set; }

    public uint RetryDelayMs
    {
        get { return c_RetryDelayMs; }
    }

    public void Initialize(IHsiConfiguration configuration)
    {
        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        _commPort = configuration.Get<string>(ConfigKeys.CommPortAddress, null);
        _timeout = (uint)configuration.HsiConfigurationData[ConfigKeys.Timeout];
        var modemConfiguration = new ModemConfiguration
        {
            MasterType = (MasterType)configuration.Get<ushort>(ConfigKeys.MasterType, (ushort)MasterType.Primary),
            BaudRate = (BaudRate)configuration.Get<ushort>(ConfigKeys.BaudRate, (ushort)BaudRate.BPS1200),
            RetryCount = configuration.Get<ushort>(ConfigKeys.RetryCount, 2)
        };

        _modemDevice.Initialize(_commPort, modemConfiguration);
        Initialized = _modemDevice.IsDeviceConnected;
        HostConnectionEvent?.Invoke(_commPort, Initialized);
    }

    public void Send(HostSpecifierBase hostspec)
    {
        var request = (HartHostSpecifier)hostspec;
        request.HartMessageFromDevice = null;
        var reply = new StrongBox<byte[]>();

        IAsyncResult pending = _modemDevice.BeginSendCommand(
            new SendCommandSpecifier(new HartMessageCommand(request.HartMessageToDevice), _timeout, this, reply), result => { }, null);

        if (!pending.AsyncWaitHandle.WaitOne(Convert.ToInt32(_timeout)))
        {
            request.HartCompletionState = HartCompletion.InternalError;
            Log(string.Format("No reply from the HART modem on {0} within {1} ms.", _commPort, _timeout));
            return;
        }

        Status status = _modemDevice.EndSendCommand(pending);
        if (!status.IsSuccessful)
        {
            request.HartCompletionState = HartCompletion.InternalError;
            Log(string.Format("The HART modem on {0} failed the request: {1}.", _commPort, status.StatusData));
            return;
        }

        request.HartMessageFromDevice = reply.Value;
    }

    /// <summary>
    /// Keeps the reply of a request in the holder Send gave the modem as the response state.
    /// </summary>
    public void OnReceivedResponse(HartMessageResponse response, object state)
    {
        ((StrongBox<byte[]>)state).Value = response.Data;
    }

    public void Shutdown()
    {
        if (!Initialized)
        {
            return;
        }

        Initialized = false;
        _modemDevice.Close();
        HostConnectionEvent?.Invoke(_commPort, false);
    }

    private void Log(string message)
    {
        _logger?.Log(new LogEntry(message, new List<string> { "HartModem" }, TraceEventType.Error));
    }

    private sealed class ModemConfiguration : IHartModemDeviceConfiguration
    {
        public MasterType MasterType { get; set; }

        public BaudRate BaudRate { get; set; }

        public uint RetryCount { get; set; }
    }
}
