using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Common.Status;

/// <summary>
/// HartModemHostComm provides a specialized communication channel for 
/// the detection of devices through the use of the Hart Modem DLL.
/// </summary>
public class HartModemHostComm : HostCommunicationBase, IHostComm
{
    private uint m_LastRequestMsgId;
    private const uint c_RetryDelayMs = 10;
    private readonly IHartCommunicator HARTModem;
    private readonly ManualResetEvent m_KillReceiveThreadEvent;
    private readonly Dictionary<uint, Tuple<HartHostSpecifier, AutoResetEvent>> m_MsgTrackByRequest;
    private readonly object m_MsgLock = new object();
    private readonly object m_SyncLock = new object();
    private readonly object m_CommLock = new object();

    #region IHostComm Interface Members

    /// <summary>
    /// Gets the timeout in milliseconds used while waiting for a response.
    /// </summary>
    private uint _Timeout;
    public uint Timeout
    {
        get { return _Timeout; }
        private set { _Timeout = value; }
    }

    /// <summary>
    /// Gets the ComPort the HostComm is configured to use for 
    /// communication with the Hart Modem.
    /// </summary>
    private string _ComPortAddress;
    public string CommPort
    {
        get { return _ComPortAddress; }
        private set { _ComPortAddress = value; }
    }

    /// <summary>
    /// Event that will notify Subscribers of change to the status of 
    /// the Host Connection.
    /// </summary>
    private Action<string, bool> m_HostConnectionEvent;
    public event Action<string, bool> HostConnectionEvent
    {
        add
        {
            Action<string, bool> oldValue;

            // This is a compare-and-swap loop. If another thread changed the delegate between the
            // read and the exchange, the combine is retried against the new value, so no
            // subscription is lost.
            while(true)
            {
                oldValue = m_HostConnectionEvent;
                Action<string, bool> newValue = (Action<string, bool>)Delegate.Combine(oldValue, value);

                if(Interlocked.CompareExchange(ref m_HostConnectionEvent, newValue, oldValue) == oldValue)
                {
                    break;
                }

            }
        }
        remove
        {
            Action<string, bool> oldValue;

            // This is the same retry loop for removal. Delegate.Remove of a handler that is not
            // subscribed leaves the list as it was.
            while(true)
            {
                oldValue =  m_HostConnectionEvent;
                Action<string, bool> newValue = (Action<string,bool>)Delegate.Remove(oldValue, value);

                if(Interlocked.CompareExchange(ref m_HostConnectionEvent, newValue, oldValue) == oldValue)
                {
                    break;
                }
                
            }
        }
    }

    /// <summary>
    /// Gets the modem settings (baud rate, master type and retry count).
    /// </summary>
    private TripleValue _ModemSettings;
    public TripleValue ModemSettings
    {
        get { return _ModemSettings; }
        private set { _ModemSettings = value; }
    }

    /// <summary>
    /// Notifies Subscribers of changes to the status of the Comm connection.
    /// </summary>
    /// <param name="port">The port.</param>
    /// <param name="connected">if set to <c>true</c> [connected].</param>
    protected virtual void RaiseHostConnection(string port, bool connected)
    {
        // The delegate is copied to a local so that an unsubscribe between the null check and the
        // call cannot leave a null to invoke.
        Action<string, bool> hostConnectionEvent = m_HostConnectionEvent;

        if (hostConnectionEvent != null)
        {
            hostConnectionEvent(port, connected);
        }
    }

    /// <summary>
    /// Initializes the necessary dependencies for the HostComm to operate
    /// propperly.
    /// </summary>
    /// <param name="configuration">Contains the necessary configuration data
    /// for the the HostComm.</param>
    /// <exception cref="System.ArgumentNullException"></exception>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    public void Initialize(IHsiConfiguration configuration)
    {
        if (configuration == null)
            throw new ArgumentNullException("configuration");

        // This returns NoKeys unless both CommPortAddress and MasterType are present, matched
        // without regard to case. Either one missing stops initialization here.
        if ( this.ConfigurationKeysExist(configuration) == ConfigValidation.NoKeys )
        {
            throw new StatusException(new Status(ModemCommand.Reset,
                                                 StatusType.Error, false));
        }

        // Add default values for the keys that are not present.
        this.DefaultConfiguration(configuration);

        // Load new configuration from the passed Hsi configuration 
        // interface.
        this.LoadHsiConfiguration(configuration);

        // Make sure that The Modem is programmed with the appropriate
        // baud rate, type and others.
        this.ConfigureModem();

        // Open the comm port.
        this.OpenCommPort();

        // Register for the modem notifications (message receive and
        // connection change).
        this.EnableCommPortNotification();

        // Register for configuration changes.
        this.RegisterConfigurationNotification(configuration);

        // Notify waiting threads
        //
        lock (m_SyncLock)
        {
            this.m_KillReceiveThreadEvent.Reset();

            // This is set last and under m_SyncLock, so Send accepts requests only after every
            // step above has succeeded.
            this._Initialized = true;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="HartModemHostComm"/> is initialized.
    /// </summary>
    /// <value>
    ///   <c>true</c> if initialized; otherwise, <c>false</c>.
    /// </value>
    private bool _Initialized = false;
    public bool Initialized
    {
        get { return _Initialized; }
        set { _Initialized = value; }
    }

    /// <summary>
    /// Gets the retry delay ms.
    /// </summary>
    /// <value>
    /// The retry delay ms.
    /// </value>
    public uint RetryDelayMs
    {
        get { return HartModemHostComm.c_RetryDelayMs; }
    }

    /// <summary>
    /// Sends the specified hostspec.
    /// </summary>
    /// <param name="hostspec">The hostspec.</param>
    /// <exception cref="System.ArgumentNullException"></exception>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    public void Send(HostSpecifierBase hostspec)
    {
        if (hostspec == null)
        {
            throw new ArgumentNullException("hostspec");
        }

        // Make sure the HostComm object is in a ready to receive a send 
        // request.
        lock (m_SyncLock)
        {
            // The locks are taken in the order m_SyncLock then m_CommLock, the same order used by
            // Shutdown. Keeping that order avoids a lock-order deadlock between the two.
            lock (m_CommLock)
            {
                if (!this.HARTModem.IsConnected() || !this.Initialized)
                {
                    throw new StatusException(new Status(ModemCommand.Connect, StatusType.Error, false));
                }
            }
        }

        // Cast to SDM HostSpecifier
        HartHostSpecifier hartSpecifier = hostspec as HartHostSpecifier;
        // Only HartHostSpecifier requests can be carried. Any other specifier type is rejected
        // before anything is registered or sent.
        if (hartSpecifier == null)
        {
            throw new StatusException(new Status(ModemCommand.Disconnect, StatusType.Error, false));
        }

        hartSpecifier.HartMessageFromDevice = null;
        IHartMessage msg = new HartMessage();
        Tuple<HartHostSpecifier, AutoResetEvent> operationalState =
            new Tuple<HartHostSpecifier, AutoResetEvent>(hartSpecifier, new AutoResetEvent(false));

        msg.SetData(hartSpecifier.HartMessageToDevice);
        msg.Size = (uint)hartSpecifier.HartMessageToDevice.Length;

        // Send the message.
        lock (m_MsgLock)
        {
            // The id is assigned and the entry registered under m_MsgLock before SendMessage. This
            // lets a reply that arrives at once find its entry.
            msg.Id = this.GetNextMessageId();
            m_MsgTrackByRequest.Add(msg.Id, operationalState);
        }

        try
        {
            HARTModem.SendMessage(msg);
        }
        catch (Exception e)
        {
            throw new StatusException(new Status(ModemCommand.Read, StatusType.Error, false), e.Message, e.InnerException);
        }
        
        // Wait to receive a response from the modem, or a Kill request.
        System.Diagnostics.Debug.Assert(operationalState != null);
        // Index 0 is the kill event and index 1 is this request's reply event, so a Shutdown wakes
        // every waiting sender. Convert.ToInt32 throws OverflowException if Timeout is above
        // int.MaxValue.
        int result = AutoResetEvent.WaitAny(
                new WaitHandle[] { m_KillReceiveThreadEvent, operationalState.Item2 },
                Convert.ToInt32(this.Timeout)
            );

        switch(result)
        {
            // On timeout the request is marked InternalError and its entry is removed, so a reply
            // arriving later is not found by HartMsgReceived and is dropped.
            case WaitHandle.WaitTimeout:
                {
                    lock (m_MsgLock)
                    {
                        operationalState.Item1.HartCompletionState = HartCompletion.InternalError;

                        if (m_MsgTrackByRequest.ContainsKey(msg.Id))
                        {
                            m_MsgTrackByRequest.Remove(msg.Id);
                        }
                    }
                }
                break;
            // Index 0 (kill) and index 1 (reply) need no further work. On kill,
            // SignalPendingMessageOps has already set InternalError; on reply, HartMsgReceived has
            // filled in the specifier and removed the entry.
            default:
                break;

        }
    }

    /// <summary>
    /// Performs necessary cleanup/releasing of resources not 
    /// covered by Finalizers.
    /// </summary>
    public void Shutdown()
    {
        // Acquire lock 1st; applications may call send.
        lock(this.m_SyncLock)
        {
            lock(this.m_CommLock)
            {
                // When the modem is already disconnected, no disconnect or signalling happens
                // here; only Initialized is cleared.
                if (HARTModem.IsConnected())
                {
                    // The handlers must be unhooked before Disconnect, because
                    // DisableCommPortNotification only unhooks while the modem still reports
                    // connected.
                    this.DisableCommPortNotification();

                    try
                    {
                        HARTModem.Disconnect();
                    }
                    catch (Exception e)
                    {
                        throw new StatusException(new Status(ModemCommand.Status, StatusType.Error, false), e.Message, e.InnerException);
                    }

                    // Pending requests are marked InternalError first; setting the kill event then
                    // releases every Send blocked in WaitAny.
                    this.SignalPendingMessageOps();
                    this.m_KillReceiveThreadEvent.Set();
                }
            }

            // This is cleared under m_SyncLock, so a Send that is checking Initialized sees either
            // the old or the new state as a whole.
            Initialized = false;
        }
    }
    #endregion IHostComm Interface Members

    #region Class CTOR / DTOR Etc
    /// <summary>
    /// Initializes a new instance of the <see cref="HartModemHostComm"/> class.
    /// </summary>
    /// <param name="modem">The modem.</param>
    /// <exception cref="System.ArgumentNullException"></exception>
    public HartModemHostComm(IHartCommunicator modem)
    {
        // Validate incoming modem value.
        // Setup hardware control object reference.
        if (modem == null)
        {
            // The reported parameter name is "communicator", not "modem".
            throw new ArgumentNullException("communicator");
        }
        // Initialize kill event for Hart Modem receive thread processing.
        m_KillReceiveThreadEvent = new ManualResetEvent(false);
        // Initialize dictionary containing HartHostSpecifier-AutoReset 
        // event(signaled with response) containing messages that have 
        // been sent to the device on the HostComm PORT. Removal of the
        // map occurrs when a response is received from the device.
        m_MsgTrackByRequest = new Dictionary<uint, Tuple<HartHostSpecifier, AutoResetEvent>>();

        // Primary holds the baud rate, secondary the master type and tertiary the retry count, as
        // read by LoadHsiConfiguration and ConfigureModem.
        this.ModemSettings = new TripleValue();

        // Initialize modem access to the passed modem.
        this.HARTModem = modem;
    }
    #endregion Class CTOR / DTOR

    #region HostComm Implmentation

    #region HostComm Implementation Support Methods

    #region Config Methods
    /// <summary>
    /// Checks the configuration keys.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    /// <returns></returns>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    private ConfigValidation ConfigurationKeysExist(IHsiConfiguration configuration)
    {
        ConfigValidation state = ConfigValidation.NoKeys;

        try
        {
            if (configuration.HsiConfigurationData.Keys.Any(s => string.Compare(s, "CommPortAddress", StringComparison.OrdinalIgnoreCase) == 0) &&
                configuration.HsiConfigurationData.Keys.Any(s => string.Compare(s, "MasterType", StringComparison.OrdinalIgnoreCase) == 0))
            {
                state = ConfigValidation.Invalid;
            }
        }
        catch (Exception e)
        {
            throw new StatusException(new Status(ModemCommand.Identify, StatusType.Error, false),
                                      e.Message,
                                      e.InnerException);
        }

        return state;
    }

    /// <summary>
    /// Validates the configuration.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    /// <returns></returns>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    private ConfigChanges ValidateConfiguration(IHsiConfiguration configuration)
    {
        // The CommPort bit is always set. Callers test only the flags they care about, such as
        // NeedsReinitialize.
        ConfigChanges changes = ConfigChanges.CommPort;

        try
        {
            // A change is flagged only when the key is present and differs from the current value.
            // An absent key never counts as a change.
            if (configuration.HsiConfigurationData.Keys.Any(s => string.Compare(s, "CommPortAddress", StringComparison.OrdinalIgnoreCase) == 0) &&
                string.Compare(CommPort, 
                    configuration.HsiConfigurationData["CommPortAddress"].ToString(), 
                    StringComparison.OrdinalIgnoreCase) != 0)
            {
                changes |= ConfigChanges.NeedsReinitialize;
            }

            // Convert.ToUInt32 accepts the boxed ushort values from DefaultConfiguration. A value
            // that cannot be converted is rethrown as a StatusException.
            if (configuration.HsiConfigurationData.Keys.Any(s => string.Compare(s, "BaudRate", StringComparison.OrdinalIgnoreCase) == 0) &&
                ModemSettings.GetPrimary() != 
                    Convert.ToUInt32(configuration.HsiConfigurationData["BaudRate"]))
            {
                changes |= ConfigChanges.BaudRate;
            }

            if (configuration.HsiConfigurationData.Keys.Any(s => string.Compare(s, "MasterType", StringComparison.OrdinalIgnoreCase) == 0) &&
                ModemSettings.GetSecondary() != 
                    Convert.ToUInt32(configuration.HsiConfigurationData["MasterType"]))
            {
                changes |= ConfigChanges.MasterType;
            }

            if (configuration.HsiConfigurationData.Keys.Any(s => string.Compare(s, "RetryCount", StringComparison.OrdinalIgnoreCase) == 0) &&
                ModemSettings.GetTertiary() != 
                    Convert.ToUInt32(configuration.HsiConfigurationData["RetryCount"]))
            {
                changes |= ConfigChanges.RetryCount;
            }
        }
        catch(Exception e)
        {
            throw new StatusException(new Status(ModemCommand.Identify, StatusType.Error, false),
                                      e.Message,
                                      e.InnerException);
        }

        return changes;
    }

    /// <summary>
    /// Defaults the configuration.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    private void DefaultConfiguration(IHsiConfiguration configuration)
    {
        try
        {
            if (configuration.HsiConfigurationData.Keys.All(s => string.Compare(s, "BaudRate", StringComparison.OrdinalIgnoreCase) != 0))
            {
                configuration.HsiConfigurationData.Add("BaudRate", (ushort)BaudRate.BPS1200);
            }

            if (configuration.HsiConfigurationData.Keys.All(s => string.Compare(s, "RetryCount", StringComparison.OrdinalIgnoreCase) != 0))
            {
                configuration.HsiConfigurationData.Add("RetryCount", (ushort)2);
            }
        }
        catch (Exception e)
        {
            throw new StatusException(new Status(ModemCommand.Identify, StatusType.Error, false),
                                      e.Message,
                                      e.InnerException);
        }
    }

    /// <summary>
    /// Opens the com port.
    /// </summary>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    private void OpenCommPort()
    {
        try
        {
            lock (this.m_CommLock)
            {
                // Connect is skipped when the modem is already connected. This makes repeated
                // Initialize calls on a live port harmless.
                if (!this.HARTModem.IsConnected())
                {
                    this.HARTModem.Connect(this.CommPort);
                }
            }
        }
        catch (Exception e)
        {
            throw new StatusException(new Status(ModemCommand.Write, StatusType.Error, false),
                                      string.Format("Exception trying to Connect to Hart Modem on ComPort [{0}]",
                                                    CommPort), e);
        }
    }
    /// <summary>
    /// Configures the with data from the passed HsiConfiguration.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    private void LoadHsiConfiguration(IHsiConfiguration configuration)
    {
        try
        {
            this.ModemSettings.SetPrimary((ushort)configuration.HsiConfigurationData["BaudRate"]);
            this.ModemSettings.SetSecondary((ushort)configuration.HsiConfigurationData["MasterType"]);
            this.ModemSettings.SetTertiary((ushort)configuration.HsiConfigurationData["RetryCount"]);

            this.CommPort = (string)configuration.HsiConfigurationData["CommPortAddress"];
            // Timeout gets no default, so a configuration without it fails here and the error is
            // wrapped in a StatusException.
            this.Timeout = (uint)configuration.HsiConfigurationData["Timeout"];
        }
        catch (Exception e)
        {
            throw new StatusException(new Status(ModemCommand.Identify, StatusType.Error, false),
                                      e.Message,
                                      e.InnerException);
        }
    }

    /// <summary>
    /// Configures the hart modem.
    /// </summary>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    private void ConfigureModem()
    {
        // The body runs exactly once. A fresh config object carries the current ModemSettings to
        // the modem on every call.
        do
        {
            IHartModemConfig config = new AMSHartConfig();

            // Update the configuration
            config.BaudRate = this.ModemSettings.GetPrimary();
            config.MasterType = this.ModemSettings.GetSecondary();
            config.RetryCount = this.ModemSettings.GetTertiary();

            // Send the configuration to the device.
            try
            {
                // This will automatically write out the modem configuration.
                this.HARTModem.ConfigureHARTModem(config);
            }
            catch (Exception e)
            {
                throw new StatusException(new Status(ModemCommand.Configure, StatusType.Error, false),
                                          e.Message, 
                                          e.InnerException);
            }

        } while (false);
    }

    /// <summary>
    /// Enables the comm port notification.
    /// </summary>
    private void EnableCommPortNotification()
    {
        // This is guarded by m_CommLock so it cannot interleave with Shutdown's disconnect or
        // Send's connection check.
        lock(this.m_CommLock)
        {
            // Is the modem connected do we need to register for notifications?
            if (HARTModem.IsConnected())
            {
                // We have to hook into the Modems OnReceiveHARTMessage 
                // and OnConnectionChage notification.
                HARTModem.OnReceiveHARTMessage += this.HartMsgReceived;
                HARTModem.OnConnectionChange += this.ModemDeviceComPortStatusChanged;
            }
        }
    }

    /// <summary>
    /// Disables the comm port notification.
    /// </summary>
    private void DisableCommPortNotification()
    {
        // We have to unhook from the Modems OnReceiveHARTMessage 
        // and OnConnectionChage notification.
        if (this.HARTModem.IsConnected())
        {
            HARTModem.OnReceiveHARTMessage -= this.HartMsgReceived;
            HARTModem.OnConnectionChange -= this.ModemDeviceComPortStatusChanged;
        }
    }

    /// <summary>
    /// Registers for changes of the passed Hsi configuration.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    private void RegisterConfigurationNotification(IHsiConfiguration configuration)
    {
        // Each Initialize adds one more subscription. A reinitialize triggered from
        // OnHsiConfigurationChanged therefore subscribes again.
        configuration.HsiConfigurationChanged += this.OnHsiConfigurationChanged;
    }
    #endregion Config Methods

    #region Communication Methods

    /// <summary>
    /// Gets the next message id.
    /// </summary>
    /// <returns></returns>
    private uint GetNextMessageId()
    {
        // Ids wrap from uint.MaxValue back to 1, so 0 is never handed out; for example MaxValue
        // becomes 1, not 0. Callers must hold m_MsgLock, since the counter is not otherwise
        // protected.
        if (m_LastRequestMsgId == uint.MaxValue)
        {
            m_LastRequestMsgId = 1;
        }
        else
        {
            m_LastRequestMsgId++;
        }

        return m_LastRequestMsgId;
    }

    /// <summary>
    /// Processes the signal pending message ops.
    /// </summary>
    private void SignalPendingMessageOps()
    {
        lock (m_MsgLock)
        {
            foreach (Tuple<HartHostSpecifier, AutoResetEvent> operationalState in
                     this.m_MsgTrackByRequest.Values)
            {
                operationalState.Item1.HartCompletionState = HartCompletion.InternalError;
            }

            m_MsgTrackByRequest.Clear();
        }
    }
    #endregion Communication Methods

    #region Notifications

    /// <summary>
    /// Handles the HARTMessageReceived event.
    /// </summary>
    /// <param name="message">The sent Hart Request.</param>
    private void HartMsgReceived(IHartMessage message)
    {
        // A status of -1 from the modem means the device did not answer. The request is still
        // completed with whatever data came back, and then its waiter is released.
        bool isTimedOut = (message.Status == -1);
        byte[] messageFromDevice;
        message.GetData(out messageFromDevice);

        // Lock Access to Message Sync request/response map.
        lock (m_MsgLock)
        {
            // Does this Id belong to this objects request?
            if (m_MsgTrackByRequest.ContainsKey(message.Id))
            {
                // Only requests still in the map are completed. Replies for ids removed by a
                // timeout or by SignalPendingMessageOps are ignored.
                var op = m_MsgTrackByRequest[message.Id];

                if (isTimedOut)
                {
                    // Timed out set the HartCompletionState.
                    op.Item1.HartCompletionState = HartCompletion.InternalError;
                }

                op.Item1.HartMessageFromDevice = messageFromDevice;

                // Remove Message From Message Map.
                m_MsgTrackByRequest.Remove(message.Id);

                // Notify waiting threads.
                op.Item2.Set();
            }
        }
    }

    /// <summary>
    /// Changes in state of Modem Detected Event.
    /// </summary>
    /// <param name="status">The status.</param>
    private void ModemDeviceComPortStatusChanged(ComPortState status)
    {
        // Pending requests are failed and dropped here, but their events are not set. Their Send
        // calls return when their own timeout expires.
        if (status == ComPortState.ComPortDisconnected)
        {
            lock (m_SyncLock)
            {
                this._Initialized = false;

                this.SignalPendingMessageOps();
            }

            this.RaiseHostConnection(this.CommPort, false);
        }
        else if (status == ComPortState.ComPortConnected)
        {
            lock(m_SyncLock)
            {
                this._Initialized = true;
            }

            this.RaiseHostConnection(this.CommPort, true);
        }
    }

    /// <summary>
    /// Hsi Config has been updated.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="Velledex.CCS.Communication.Hsi.Interfaces.EventArgs{Velledex.CCS.Communication.Hsi.Interfaces.IHsiConfiguration}"/> instance containing the event data.</param>
    private void OnHsiConfigurationChanged(object sender, EventArgs<IHsiConfiguration> e)
    {
        // If the comm port has changed then we need to reconnect.

        if ((ValidateConfiguration(e.Value) & ConfigChanges.NeedsReinitialize) == ConfigChanges.NeedsReinitialize)
        {
            // A new comm port needs a full restart: disconnect, fail pending requests, then
            // reload, reconfigure and reconnect with the new configuration.
            this.Shutdown();
            this.Initialize(e.Value);
        }
        else
        {
            // Possibily a configuration setting has been changed that can be
            // handled without introducing a Shutdown/Initialize
            this.LoadHsiConfiguration(e.Value);
            // Baud rate, master type and retry count are rewritten to the modem without closing
            // the port.
            this.ConfigureModem();
        }

    }

    #endregion Notifications

    #endregion

    #endregion

    private enum ConfigValidation : int
    {
        NoKeys = 0,
        Invalid = 1,
    }

    /// <summary>
    /// These are flags, so ValidateConfiguration can report several changes in one value; for
    /// example a baud rate change alone gives CommPort | BaudRate = 5.
    /// </summary>
    [Flags]
    private enum ConfigChanges : int
    {
        CommPort = 1,
        NeedsReinitialize = 2,
        BaudRate = 4,
        MasterType = 8,
        RetryCount = 16,
    }
}
