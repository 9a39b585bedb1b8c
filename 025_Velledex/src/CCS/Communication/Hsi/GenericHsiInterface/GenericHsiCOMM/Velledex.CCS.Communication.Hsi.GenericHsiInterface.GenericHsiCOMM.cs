/*
 * Connects an HSI layer to a GPE communication path through three cooperating types.
 * GpeHsiHierarchy opens a CommunicationBridge when it is built and answers hierarchy requests with
 * a blocking scan. GpeHsiProvider builds one chain per configuration: a GpeCommServerComm host
 * comm, a request processor over it, and a named dispatcher that uses a diagnostic collector
 * shared by everything that provider creates. That chain is wrapped in TaskBasedGpeHsiComm, which
 * must be initialized before sends are queued. It also relays the host comm's connection events to
 * its own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Hsi.Async;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.GenericHsiCOMM
{
    /// <summary>
    /// Supplies the device hierarchy by scanning over the bridge. The initalized flag is cleared by
    /// Shutdown, so the next GetHierarchy starts the connection again before it scans.
    /// </summary>
    public class GpeHsiHierarchy : IHostHierarchy
    {
        private readonly ILogger logger;
        private readonly CommunicationBridge commBridge;
        private bool initalized;

        public GpeHsiHierarchy(ILogger logger, IHsiConfiguration configuration)
        {
            this.logger = logger;
            this.commBridge = new CommunicationBridge(this.logger, configuration);
            this.commBridge.ConnectAsync().ConfigureAwait(false);
            this.initalized = true;
        }

        /// <summary>
        /// Blocks the caller until ScanAsync finishes, then reads both the status and the items
        /// from the specifier that the scan filled in. Only Successful returns the scanned items.
        /// ScanAgainRequired, ChannelNotActivated and any other status are logged and return a new
        /// IdentifiedDeviceHierarchyItem instead.
        /// </summary>
        public HierarchyItem GetHierarchy()
        {
            if (!this.initalized)
            {
                this.commBridge.ConnectAsync().ConfigureAwait(false);
                this.initalized = true;
            }

            this.logger?.Log(new LogEntry("GpeHsiHierarchy::GetHierarchy(): (+)", TraceEventType.Information));

            // The specifier starts with null, 0 and an empty string and serves as the output of
            // the scan; nothing in it is read before ScanAsync returns.
            GpeScanSpecifier result = new GpeScanSpecifier(null, 0u, string.Empty);
            // GetAwaiter().GetResult() waits on the calling thread and rethrows a scan exception
            // as itself rather than wrapped in an AggregateException.
            this.commBridge.ScanAsync(result).ConfigureAwait(false).GetAwaiter().GetResult();
            switch (result.GpeCompletionStatus)
            {
                case ScanServiceErrorCode.Successful:
                {
                    break;
                }
                case ScanServiceErrorCode.ScanAgainRequired:
                {
                    this.logger?.Log(new LogEntry("GpeHsiHierarchy::GetHierarchy(): Max Retry count reached to ScanAgain result.", TraceEventType.Information));
                    return new IdentifiedDeviceHierarchyItem();
                }
                case ScanServiceErrorCode.ChannelNotActivated:
                {
                    this.logger?.Log(new LogEntry("GpeHsiHierarchy::GetHierarchy(): (-) - Please check if OPC UA channel is activated", TraceEventType.Warning));
                    return new IdentifiedDeviceHierarchyItem();
                }
                default:
                {
                    this.logger?.Log(new LogEntry("GpeHsiHierarchy::GetHierarchy(): (-) - Scanning device failed", TraceEventType.Error));
                    return new IdentifiedDeviceHierarchyItem();
                }
            }
            this.logger?.Log(new LogEntry("GpeHsiHierarchy::GetHierarchy(): (-)", TraceEventType.Information));
            return result.GpeItems;
        }

        /// <summary>
        /// Clearing the flag means a later GetHierarchy call starts ConnectAsync again instead of
        /// scanning over a bridge that was shut down.
        /// </summary>
        public void Shutdown()
        {
            this.logger?.Log(new LogEntry("GpeHsiHierarchy::Shutdown(): (+)", TraceEventType.Information));
            this.commBridge.ShutdownAsync().ConfigureAwait(false);
            this.initalized = false;
            this.logger?.Log(new LogEntry("GpeHsiHierarchy::Shutdown(): (-)", TraceEventType.Information));
        }
    }

    /// <summary>
    /// Factory for TaskBasedGpeHsiComm instances; each call to Create builds a new host comm and
    /// dispatcher chain.
    /// </summary>
    public class GpeHsiProvider : IHsiProvider
    {
        private readonly IDevicesCommSettings devicesCommSettings;
        private readonly ILogger logger;
        private readonly object diagnosticCollectorLock = new object();
        /// <summary>
        /// Created on the first Create call and reused by every later one, so all comms from this
        /// provider report into the same collector.
        /// </summary>
        private IDiagnosticCollector diagnosticCollector;

        public GpeHsiProvider(IDevicesCommSettings devicesCommSettings, ILogger logger)
        {
            this.devicesCommSettings = devicesCommSettings;
            this.logger = logger;
        }

        /// <summary>
        /// The Name setting, empty when absent, names the dispatcher. The same hostComm instance
        /// goes to both the processor and the comm, so the comm can subscribe to that object's
        /// connection events. Any exception is rethrown as a StatusException with
        /// CommunicationManagerSpecificFailure, keeping the message and the inner exception.
        /// </summary>
        public IHsiComm Create(IHsiConfiguration hsiConfig)
        {
            IHsiComm result;

            try
            {
                string name = hsiConfig.Get("Name", string.Empty);
                // The lock stops two concurrent Create calls from each seeing null and building
                // separate collectors.
                lock (this.diagnosticCollectorLock)
                {
                    if (this.diagnosticCollector == null)
                    {
                        this.diagnosticCollector = new DiagnosticCollector();
                    }
                }

                ITaskBasedHostComm hostComm = new GpeCommServerComm(this.logger);
                ITaskBasedHsiRequestProcessor requestProcessor = new TaskBasedGpeHsiRequestProcessor(hostComm, this.logger);
                result = new TaskBasedGpeHsiComm(new TaskBasedHsiRequestDispatcher(name, requestProcessor, this.logger, this.diagnosticCollector), hsiConfig, hostComm, this.logger);
            }
            catch (Exception exception)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerSpecificFailure, StatusType.Error, false), exception.Message, exception);
            }

            return result;
        }
    }

    /// <summary>
    /// Front end for one HSI channel; sends pass through the incoming queue only while Initialized
    /// is true.
    /// </summary>
    public sealed class TaskBasedGpeHsiComm : IHsiComm
    {
        private readonly ITaskBasedHsiIncomingRequestQueue incomingQueue;
        private readonly IHsiConfiguration hsiConfiguration;
        private readonly ILogger logger;
        private bool initialized;

        public bool Initialized
        {
            get
            {
                return this.initialized;
            }

            private set
            {
                this.initialized = value;
            }
        }

        /// <summary>
        /// Backing delegate for HostConnectionEvent; add and remove change it with a
        /// compare-exchange loop instead of a lock.
        /// </summary>
        private Action<string, bool> hostConnectionEvent;

        public event Action<string, bool> HostConnectionEvent
        {
            add
            {
                Action<string, bool> handler;
                Action<string, bool> desiredHandler;
                do
                {
                    handler = this.hostConnectionEvent;
                    // If another thread changed the field after it was read, CompareExchange
                    // returns that newer value and the loop retries. For example, two threads both
                    // read null; the first stores A, the second's exchange fails, and its retry
                    // stores A plus B.
                    desiredHandler = (Action<string, bool>)Delegate.Combine(handler, value);
                }
                while (Interlocked.CompareExchange(ref this.hostConnectionEvent, desiredHandler, handler) != handler);
            }
            remove
            {
                Action<string, bool> handler;
                Action<string, bool> desiredHandler;
                do
                {
                    handler = this.hostConnectionEvent;
                    // Delegate.Remove yields null once the last handler is gone, which the
                    // null-conditional invoke in HostComm_HostConnectionEvent then skips.
                    desiredHandler = (Action<string, bool>)Delegate.Remove(handler, value);
                }
                while (Interlocked.CompareExchange(ref this.hostConnectionEvent, desiredHandler, handler) != handler);
            }
        }

        private string name;

        public TaskBasedGpeHsiComm(ITaskBasedHsiIncomingRequestQueue incomingQueue, IHsiConfiguration hsiConfiguration, ITaskBasedHostComm hostComm, ILogger logger)
        {
            this.incomingQueue = incomingQueue;
            this.hsiConfiguration = hsiConfiguration;
            this.logger = logger;
            // Subscribing in the constructor lets connection events reach subscribers even before
            // Initialize.
            hostComm.HostConnectionEvent += this.HostComm_HostConnectionEvent;
        }

        /// <summary>
        /// For an initialized comm given a specifier that is not a SendRequestSpecifier, only an
        /// error is logged; the async result is completed only in the not-initialized case.
        /// </summary>
        public void QueueSendRequest(SpecifierBase sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult)
        {
            this.logger?.Log(new FdiCommLogEntry(sendSpec.Device, "TaskBasedGpeHsiComm::QueueSendRequest(): (+)", TraceEventType.Information));

            // Requests arriving before Initialize or after Shutdown complete at once with
            // CommNotInitialized, so a caller waiting on the async result is released.
            if (!this.Initialized || !(sendSpec is SendRequestSpecifier sendRequestSpecifier))
            {
                this.logger?.Log(new FdiCommLogEntry(sendSpec.Device, "TaskBasedGpeHsiComm::QueueSendRequest(): (-) ERROR - wrong input type", TraceEventType.Error));
                if (!this.Initialized)
                {
                    sendRequestAsyncResult.SetAsCompleted(new SendRequestResult(sendSpec.Device, new Status(StatusCodes.CommunicationManagerStatus.CommNotInitialized, StatusType.Failure), null), null, false);
                }

                return;
            }

            // A TimeoutMs of 0 is treated as unset and becomes 180000 ms (three minutes). The
            // specifier is changed in place, so the caller's object holds the new value.
            if (sendRequestSpecifier.RequestData.TimeoutMs == 0)
            {
                sendRequestSpecifier.RequestData.TimeoutMs = 180000;
            }

            GpeHsiRequest gpeHsiRequest = new GpeHsiRequest(sendRequestSpecifier, sendRequestAsyncResult);
            // The queue task is handed to FireAndForget, not awaited, so this returns at once; the
            // outcome arrives through sendRequestAsyncResult.
            this.incomingQueue.AddRequestAsync(gpeHsiRequest).FireAndForget();
            this.logger?.Log(new FdiCommLogEntry(sendSpec.Device, "TaskBasedGpeHsiComm::QueueSendRequest(): (-)", TraceEventType.Information));
        }

        /// <summary>
        /// Only logs a warning; identifyRequestAsyncResult is not completed by this method.
        /// </summary>
        public void QueueIdentifyRequest(IdentifyDeviceSpecifier identifyDeviceSpecifier, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult)
        {
            this.logger?.Log(new FdiCommLogEntry(new SystemId(identifyDeviceSpecifier.HostPath), "TaskBasedGpeHsiComm::QueueIdentifyRequest(): shouldn't be called", TraceEventType.Warning));
        }

        /// <summary>
        /// Only the first call after a successful Initialize shuts the queue down. Clearing the
        /// flag first makes later sends complete with CommNotInitialized; the queue shutdown is not
        /// waited on.
        /// </summary>
        public void Shutdown()
        {
            this.logger?.Log(new LogEntry("TaskBasedGpeHsiComm::Shutdown(): (+)", TraceEventType.Information));
            if (this.Initialized)
            {
                this.Initialized = false;
                this.incomingQueue.ShutdownAsync().ConfigureAwait(false);
            }

            this.logger?.Log(new LogEntry("TaskBasedGpeHsiComm::Shutdown(): (-)", TraceEventType.Information));
        }

        /// <summary>
        /// A second call returns at once. Name is stored before the queue is set up, and the comm
        /// becomes initialized only if the queue reports Initialized after InitializeAsync
        /// completes, so a failed setup can be retried.
        /// </summary>
        public void Initialize()
        {
            this.logger?.Log(new LogEntry("TaskBasedGpeHsiComm::Initialize(): (+)", TraceEventType.Information));

            if (this.Initialized)
            {
                this.logger?.Log(new LogEntry("TaskBasedGpeHsiComm::Initialize(): (-)", TraceEventType.Information));
                return;
            }

            this.Name = this.hsiConfiguration.Get("Name", string.Empty);
            this.incomingQueue.InitializeAsync(this.hsiConfiguration).Wait();
            if (this.incomingQueue.Initialized)
            {
                this.Initialized = true;
            }

            this.logger?.Log(new LogEntry("TaskBasedGpeHsiComm::Initialize(): (-)", TraceEventType.Information));
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            private set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Blocks until the queue's CancelRequestAsync task completes; Wait wraps any failure in an
        /// AggregateException. The cancel outcome is reported through cancelRequestAsyncResult.
        /// </summary>
        public void CancelRequest(CancelRequestSpecifier spec, AsyncResult<CancelRequestResult> cancelRequestAsyncResult)
        {
            this.incomingQueue.CancelRequestAsync(new CancelRequest(spec, cancelRequestAsyncResult)).Wait();
        }

        /// <summary>
        /// The null-conditional reads the delegate field once, so a handler removed concurrently
        /// cannot leave a null delegate being invoked.
        /// </summary>
        private void HostComm_HostConnectionEvent(string path, bool status)
        {
            this.hostConnectionEvent?.Invoke(path, status);
        }
    }
}
