/*
 * Adapts HSI requests to an ITaskBasedCommServerComm host. Send requests become a
 * TransferSpecifier carrying the request's timeout and the device's configured host path. Identify
 * requests run a full scan, then search the returned hierarchy depth-first for a device whose host
 * path matches the request. In SendAsync and IdentifyAsync, failures after the null check are
 * logged and used to complete the request with a failure status, and the method returns false.
 * InitializeAsync must succeed before either call, since both check hostComm.Initialized first.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.CCS.Hsi.Async;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using CommunicationManagerStatus = Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.CommServer
{
    /// <summary>
    /// Represents the class for async scheduling, processing net work and device request.
    /// </summary>
    public class TaskBasedCommServerHsiRequestProcessor : ITaskBasedHsiRequestProcessor
    {
        /// <summary>
        /// private member CommServer object.
        /// </summary>
        private readonly ITaskBasedCommServerComm hostComm;

        /// <summary>
        /// logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// setting
        /// </summary>
        private readonly IDevicesCommSettings settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskBasedCommServerHsiRequestProcessor"/> class. 
        /// </summary>
        public TaskBasedCommServerHsiRequestProcessor(
            ITaskBasedCommServerComm hostComm,
            IDevicesCommSettings settings,
            ILogger logger)
        {
            this.hostComm = hostComm;
            this.logger = logger;
            this.settings = settings;
        }

        #region ITaskBasedHsiRequestProcessor

        /// <summary>
        /// Sends a request and waits for the transfer to complete before returning.
        /// </summary>
        /// <param name="request">send request object</param>
        /// <returns>if async send request successfully.</returns>
        public async Task<bool> SendAsync(HsiRequestBase request)
        {
            // The null check sits outside the try block, so a null request reaches the caller as
            // an exception instead of a completed failed request.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            try
            {
                // A request of the wrong type and an uninitialized host both raise a
                // StatusException with CommunicationError, which the first catch turns into a
                // completed request and a false return.
                if (!(request is GenericHsiRequest) || !hostComm.Initialized)
                {
                    throw new StatusException(new Status(CommunicationManagerStatus.CommunicationError, StatusType.Communication, false), @"input is in wrong type or Comm Server is not initialized.");
                }

                var sendSpecifier = ((GenericHsiRequest)request).Specifier;
                if (sendSpecifier == null)
                {
                    throw new StatusException(new Status(CommunicationManagerStatus.CommunicationError, StatusType.Communication, false), @"input member SendRequestSpecifier is null.");
                }

                // The host path comes from the per-device comm settings under the key "HostPath"
                // and falls back to null when that key is absent.
                string hostPath = settings.GetCommSetting(sendSpecifier.Device).Get<string>("HostPath", null);
                var specifier = new TransferSpecifier(request, sendSpecifier.RequestData.TimeoutMs, hostPath);

                // The host's boolean is returned unchanged, and this path does not call
                // SetAsCompleted on the request.
                return await hostComm.SendAsync(specifier);
            }
            catch (StatusException ex)
            {
                // The StatusException is attached to the log entry, and the request is then
                // completed with that exception's own status, so the caller sees the specific
                // failure code.
                var logEntry = new CommServerLogEntry("TaskBasedCommServerHsiRequestProcessor::SendAsync(): (-) ERROR - " + ex.Message, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("StatusException", ex);

                logger.Log(logEntry);

                ((HsiRequestBase<SendRequestSpecifier, SendRequestResult>)request).SetAsCompleted(ex.Status);
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception is mapped to a generic otherError status, and the exception
                // object is also handed to SetAsCompleted along with it.
                var logEntry = new CommServerLogEntry("TaskBasedCommServerHsiRequestProcessor::SendAsync(): (-) ERROR - " + ex.Message, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);

                logger.Log(logEntry);

                ((HsiRequestBase<SendRequestSpecifier, SendRequestResult>)request).SetAsCompleted(new Status(GenericCommunicationErrorCode.otherError, StatusType.Communication, false), ex);
                return false;
            }
        }

        /// <summary>
        /// Attempts to identify a single device by matching enough device identifers
        /// to a single device.  
        /// </summary>
        /// <param name="identifyRequest">To hold the request to perform identify operation.</param>
        /// <returns>If async identify request successfully.</returns>
        public async Task<bool> IdentifyAsync(IdentifyRequest identifyRequest)
        {
            if (identifyRequest == null)
            {
                throw new ArgumentNullException(nameof(identifyRequest));
            }

            try
            {
                if (!hostComm.Initialized)
                {
                    throw new StatusException(new Status(CommunicationManagerStatus.CommunicationError, StatusType.Communication, false), @"Comm Server is not initialized.");
                }
                // A fresh specifier is passed to the scan, and after the await its
                // CompletionStatus and Items hold the scan outcome and the root of the discovered
                // hierarchy.
                var specifier = new ScanSpecifier(null, 0, string.Empty);
                await this.hostComm.ScanAsync(specifier);

                // Only a noError scan leads to a search, and any other completion code fails the
                // request with CommunicationError.
                switch (specifier.CompletionStatus)
                {
                    case ScanServiceErrorCode.noError:
                        var deviceInformation = this.FindDeviceInformation(specifier.Items, identifyRequest);
                        if (deviceInformation != null)
                        {
                            identifyRequest.SetAsCompleted(new IdentifyDeviceResult(deviceInformation, new Status(null, StatusType.Communication, true)));
                            return true;
                        }
                        // When no matching device is found, control breaks out of the switch and
                        // falls through to the failure completion below.
                        break;
                    default:
                        identifyRequest.SetAsCompleted(new Status(CommunicationManagerStatus.CommunicationError, StatusType.Communication, false));
                        return false;
                }

                identifyRequest.SetAsCompleted(new Status(CommunicationManagerStatus.CommunicationError, StatusType.Communication, false));
                return false;
            }
            catch (StatusException ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    //only create log when there is an exception message available.
                    var logEntry = new CommLogEntry("TaskBasedCommServerHsiRequestProcessor::IdentifyAsync()", ex.Message, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);

                    this.logger.Log(logEntry);
                }
                identifyRequest.SetAsCompleted(ex.Status);
            }
            catch (Exception ex)
            {
                // Unlike StatusException, other exceptions are not logged here and are only passed
                // on through the completed request.
                identifyRequest.SetAsCompleted(new Status(CommunicationManagerStatus.CommunicationError, StatusType.Communication, false), ex);
            }

            // Reached only from the two catch blocks, because the success and failure paths inside
            // the try block have already returned.
            return false;
        }

        /// <summary>
        /// Find the target device information from hierachy iteratively.
        /// </summary>
        /// <param name="fromItem">Start hierarchy item.</param>
        /// <param name="request">Request to identify.</param>
        /// <returns>The device object, null if not found.</returns>
        private DeviceInformation FindDeviceInformation(HierarchyItem fromItem, IdentifyRequest request)
        {
            // The search is depth-first and pre-order, checking a node before its children, and
            // the first match wins. For example, with a root holding child A (which has its own
            // children) and child B, both matching, all of A's subtree is searched before B, so a
            // match inside A is the one returned.
            if (fromItem is IdentifiedDeviceHierarchyItem)
            {
                IdentifiedDeviceHierarchyItem identifiedDeviceItem = fromItem as IdentifiedDeviceHierarchyItem;

                // The string == operator compares ordinally and is case-sensitive, so host paths
                // must match exactly.
                if (request.Specifier.HostPath == identifiedDeviceItem.HostPath)
                {
                    return identifiedDeviceItem.DeviceInformation;
                }
            }

            // A node that is identified but does not match still has its children searched.
            foreach (HierarchyItem item in fromItem.Children)
            {
                var result = this.FindDeviceInformation(item, request);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Initialize member object.
        /// </summary>
        /// <param name="configuration">Configuration containing the number of communication servers (hosts).</param>
        /// <returns>If initialize successfully.</returns>
        public async Task<bool> InitializeAsync(IHsiConfiguration configuration)
        {
            // Initialization is delegated entirely to the host, and a successful call here is what
            // allows the Initialized checks in SendAsync and IdentifyAsync to pass.
            return await hostComm.InitializeAsync(configuration);
        }

        /// <summary>
        /// Shutdown member CommServer object.
        /// </summary>
        /// <returns>Member CommServer object successfully without exception.</returns>
        public async Task<bool> ShutdownAsync()
        {
            logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiRequestProcessor::ShutdownAsync(): (+)", TraceEventType.Information));
            // If the host's ShutdownAsync throws, the exit log entry below is not written and the
            // exception reaches the caller.
            var bReturn = await hostComm.ShutdownAsync();
            logger.Log(new CommServerLogEntry("TaskBasedCommServerHsiRequestProcessor::ShutdownAsync(): (-)", TraceEventType.Information));
            return bReturn;
        }
        #endregion
    }
}
