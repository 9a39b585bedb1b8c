/*
 * Sends HSI requests through a task-based host communication object and manages that object's
 * lifetime. SendAsync accepts only GpeHsiRequest instances. It wraps each one in a
 * GpeTransferSpecifier that carries the request's timeout and device name, then awaits the host
 * comm's own send. InitializeAsync and ShutdownAsync pass straight through to the same host comm.
 * SendAsync refuses requests while the host comm reports itself uninitialized, so InitializeAsync
 * must succeed first. A failed send is logged, the request is completed with an error status, and
 * false is returned, while a null request throws ArgumentNullException.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.Extensions;
using Velledex.CCS.Hsi.Async;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.GenericHsiCOMM
{
    public class TaskBasedGpeHsiRequestProcessor :  ITaskBasedHsiRequestProcessor
    {
        /// <summary>
        /// Does the actual transfer, and its Initialized flag decides whether SendAsync will try to
        /// send at all.
        /// </summary>
        private readonly ITaskBasedHostComm _hostComm;
        private readonly ILogger _logger;

        public TaskBasedGpeHsiRequestProcessor(ITaskBasedHostComm hostComm, ILogger logger)
        {
            _hostComm = hostComm;
            _logger = logger;
        }

        #region ITaskBasedHsiRequestProcessor implementation

        public async Task<bool> SendAsync(HsiRequestBase request)
        {
            this._logger.Log("TaskBasedGpeHsiRequestProcessor::SendAsync(): (+)", TraceEventType.Information);
            if (request != null)
            {
                try
                {
                    SendRequestSpecifier specifier = null;

                    // A wrong request type and an uninitialized host comm both lead to the same
                    // else branch, so the error there cannot say which one applied.
                    if (request is GpeHsiRequest && this._hostComm.Initialized)
                    {
                        GpeHsiRequest gpeHsiRequest = (GpeHsiRequest)request;
                        specifier = gpeHsiRequest.Specifier;

                        if (specifier != null)
                        {
                            // The timeout is taken in milliseconds from the specifier's request
                            // data, and the device is passed as its string form.
                            GpeTransferSpecifier gpeTransferSpecifier = new GpeTransferSpecifier(gpeHsiRequest, specifier.RequestData.TimeoutMs, specifier.Device.ToString());

                            // The host comm's result is returned unchanged. A false here does not
                            // complete the request with an error status, unlike the catch paths
                            // below.
                            var result = await this._hostComm.SendAsync(gpeTransferSpecifier);
                            this._logger.Log(specifier.Device, "TaskBasedGpeHsiRequestProcessor::SendAsync(): (-)", TraceEventType.Information);
                            return result;
                        }
                        else
                        {
                            this._logger.Log("TaskBasedGpeHsiRequestProcessor::SendAsync(): (-) ERROR - input is in wrong type", TraceEventType.Error);
                            // This throw is caught by the StatusException handler below, so the
                            // caller gets false and the request is completed with this
                            // NotRetryable status.
                            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CCS_CommMgrStatusExecuteError1, StatusType.NotRetryable), "input is in wrong type.");
                        }
                    }
                    else
                    {
                        // If request.Specifier is null, reading Device throws
                        // NullReferenceException, which the general catch below handles.
                        this._logger.Log(request.Specifier.Device, "TaskBasedGpeHsiRequestProcessor::SendAsync(): (-) ERROR - input is in wrong type or Comm Server is not initialized", TraceEventType.Error);
                        throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CCS_CommMgrStatusExecuteError1, StatusType.NotRetryable), "input is in wrong type or Comm Server is not initialized.");
                    }
                }
                catch (StatusException ex)
                {
                    var info = new LogEntry($"TaskBasedGpeHsiRequestProcessor::SendAsync(): (-) ERROR - {ex.Message}", TraceEventType.Error);
                    info.ExtendedProperties.Add("StatusException", ex);
                    this._logger.Log(info);
                    // The request is completed with the status carried by the exception, so any
                    // status thrown above reaches the request unchanged.
                    request.SetAsCompleted(ex.Status);
                    return false;
                }
                catch (Exception ex)
                {
                    var info = new LogEntry($"TaskBasedGpeHsiRequestProcessor::SendAsync(): (-) ERROR - {ex.Message}", TraceEventType.Error);
                    info.ExtendedProperties.Add("Exception", ex);
                    this._logger.Log(info);
                    // Any other exception is mapped to a fixed NotRetryable execute error, and the
                    // exception itself is attached to the completion.
                    request.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.CCS_CommMgrStatusExecuteError1, StatusType.NotRetryable), ex);
                    return false;
                }
            }
            else
            {
                this._logger.Log("TaskBasedGpeHsiRequestProcessor::SendAsync(): (-) ERROR - input is null", TraceEventType.Error);
                // This throw sits outside the try block, so it reaches the caller instead of being
                // turned into a false result.
                throw new ArgumentNullException("request");
            }
        }

        public async Task<bool> IdentifyAsync(IdentifyRequest identifyRequest)
        {
            // Does no identification and only logs a warning tagged with a SystemId built from the
            // host path. A null identifyRequest would throw here.
            this._logger.Log(new SystemId(identifyRequest.Specifier.HostPath), "TaskBasedGpeHsiRequestProcessor::IdentifyAsync(): shouldn't be called", TraceEventType.Warning);
            return await Task.FromResult(true);

        }

        #region New CommServer Implementation

        /// <summary>
        /// This function initializes the Comm Server by initializing the TaskBased Host Comm.
        /// </summary>
        public async Task<bool> InitializeAsync(IHsiConfiguration configuration)
        {
            this._logger.Log("TaskBasedGpeHsiRequestProcessor::InitializeAsync(): (+)", TraceEventType.Information);
            // Any exception from the host comm propagates to the caller, because nothing here
            // catches it.
            var result = await this._hostComm.InitializeAsync(configuration);
            this._logger.Log("TaskBasedGpeHsiRequestProcessor::InitializeAsync(): (-)", TraceEventType.Information);
            return result;
        }

        /// <summary>
        /// This function shuts down the Comm Server by shutting down the TaskBased Host Comm.
        /// </summary>
        public async Task<bool> ShutdownAsync()
        {
            this._logger.Log("TaskBasedGpeHsiRequestProcessor::ShutdownAsync(): (+)", TraceEventType.Information);
            // The shutdown result is returned as is, and exceptions propagate uncaught, as in
            // InitializeAsync.
            var result = await this._hostComm.ShutdownAsync();
            this._logger.Log("TaskBasedGpeHsiRequestProcessor::ShutdownAsync(): (-)", TraceEventType.Information);
            return result;
        }
        
        #endregion
        #endregion
    }
}
