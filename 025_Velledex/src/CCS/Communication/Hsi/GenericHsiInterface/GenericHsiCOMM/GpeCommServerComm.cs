/*
 * Adapts a CommunicationBridge to the task-based host communication contract. InitializeAsync
 * stores the configuration and connects once, SendAsync forwards host specifiers through the
 * bridge, and ShutdownAsync detaches from the bridge, shuts it down and drops it. Bridge
 * connection changes are relayed to HostConnectionEvent subscribers. After shutdown, a new
 * InitializeAsync call builds a fresh bridge.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Hsi.Async;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.GenericHsiCOMM
{
    public class GpeCommServerComm : ITaskBasedHostComm
    {
        public GpeCommServerComm(ILogger logger)
        {
            this.logger = logger;
        }

        public event Action<string, bool> HostConnectionEvent;

        public bool Initialized { 
            get
            {
                return this.initialized;
            }
            set
            {
                this.initialized = value;
            }
        }

        public async Task<bool> InitializeAsync(IHsiConfiguration configuration)
        {
            // A second call after success returns true without reconnecting or replacing the
            // stored configuration.
            if (this.Initialized)
            {
                return true;
            }
            this.configuration = configuration;
            await this.ConnectToCommServerAsync();
            // If connecting throws, the flag stays false, so a later call tries again.
            this.Initialized = true;
            return true;
        }

        public async Task<bool> SendAsync(HostSpecifierBase hostSpec)
        {
            if (hostSpec == null)
                throw new ArgumentNullException("hostSpec");
            // Returns false rather than throwing when not initialized or after shutdown has
            // cleared the bridge.
            if (!this.Initialized || this.bridge == null)
            {
                return false;
            }
            return await this.bridge.TransferAsync(hostSpec);
        }

        public async Task<bool> ShutdownAsync()
        {
            this.logger?.Log(new FdiCommLogEntry("GpeCommServerComm::ShutdownAsync(): (+)", TraceEventType.Information));
            try
            {
                // Cleared first so SendAsync rejects new sends while the bridge is shutting down.
                this.Initialized = false;
                if (this.bridge != null)
                {
                    // Unsubscribing before shutdown keeps connection changes raised during
                    // shutdown from reaching HostConnectionEvent.
                    this.bridge.ConnectionChanged -= this.OnConnectionChanged;
                    await this.bridge.ShutdownAsync();
                    this.bridge = null;
                }
            }
            catch (Exception ex)
            {
                Status status = new Status(StatusCodes.CommunicationManagerStatus.Unknown, StatusType.Error, false);
                this.logger?.Log(new FdiCommLogEntry("GpeCommServerComm::ShutdownAsync(): (-) ERROR - Failed", TraceEventType.Information));
                // Rethrows as a StatusException with the Unknown communication status, carrying
                // the caught exception's message.
                throw new StatusException(status, ex.Message, ex.InnerException);
            }
            this.logger?.Log(new FdiCommLogEntry("GpeCommServerComm::ShutdownAsync(): (-)", TraceEventType.Information));
            return true;
        }

        private async Task ConnectToCommServerAsync()
        {
            this.logger?.Log(new FdiCommLogEntry("GpeCommServerComm::ConnectToCommServerAsync(): (+): - Connecting OPC-UA Server", TraceEventType.Information));
            lock (this.bridgeLock)
            {
                if (this.bridge == null)
                {
                    this.bridge = new CommunicationBridge(this.logger, this.configuration);
                }
                // Removing before adding keeps a reused bridge from holding two subscriptions, so
                // each change raises HostConnectionEvent once.
                this.bridge.ConnectionChanged -= this.OnConnectionChanged;
                this.bridge.ConnectionChanged += this.OnConnectionChanged;
            }
            await Task.WhenAll(this.bridge.ConnectAsync());
            this.logger?.Log(new FdiCommLogEntry("GpeCommServerComm::ConnectToCommServerAsync(): (-)", TraceEventType.Information));
        }

        private void OnConnectionChanged(string hostName, bool connected)
        {
            // Copying the delegate to a local keeps a subscriber that detaches between the null
            // check and the call from causing a null invocation.
            Action<string, bool> action = this.HostConnectionEvent;
            if (action != null)
            {
                action(hostName, connected);
            }
        }

        private IHsiConfiguration configuration;
        private bool initialized;
        private readonly ILogger logger;
        private CommunicationBridge bridge;
        /// <summary>
        /// Guards creation of the bridge and its event subscription in ConnectToCommServerAsync.
        /// </summary>
        private readonly object bridgeLock = new object();
    }
}
