/*
 * Sends one GPE request through the comm server as an asynchronous transfer and tracks it while
 * the send step runs. TransferAsync first checks that the host specifier holds a GpeHsiRequest. If
 * the bridge is not connected or there is no request data, it completes the request with a
 * connection failure and starts disconnect handling in the background. Otherwise it registers the
 * request in the shared pending-request map under a fresh transaction ID, then awaits the transfer
 * bounded by the specifier's timeout. Each failure after registration removes that map entry and
 * completes the request with a status before returning false or rethrowing.
 */
using Velledex.CCS.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    public partial class CommunicationBridge
    {
        /// <summary>
        /// Returns true only when the awaited transfer start reports success; on that path the
        /// request stays registered in the pending map and is not completed here.
        /// </summary>
        public async Task<bool> TransferAsync(HostSpecifierBase hostSpec)
        {
            Task<bool> connectTask;
            // Stays false on the not-connected path, so that path returns false without throwing.
            bool result = false;

            ILogger logger = this._logger;
            if (logger != null)
            {
                logger.Log(new BridgeLogEntry(hostSpec.HostPath, "CommunicationBridge::TransferAsync(): (+)", "Communication Bridge", TraceEventType.Verbose));
            }

            if (hostSpec == null)
            {
                throw new ArgumentNullException("hostSpec");
            }
            // Only a GpeTransferSpecifier whose SendHsiRequest is a GpeHsiRequest can be sent; any
            // other type yields null here and is rejected below with an exception.
            GpeTransferSpecifier gpeTransferSpecifier = hostSpec as GpeTransferSpecifier;
            GpeHsiRequest request = gpeTransferSpecifier?.SendHsiRequest as GpeHsiRequest;

            if (gpeTransferSpecifier == null || request == null)
            {
                this._logger?.Log(new BridgeLogEntry(hostSpec.HostPath, "CommunicationBridge::TransferAsync(): ERROR - invalid GpeTransferSpecifier or GpeHsiRequest", "Communication Bridge", TraceEventType.Error));
                throw new Exception("CommunicationBridge::TransferAsync(): ERROR - invalid GpeTransferSpecifier or GpeHsiRequest");
            }

            GpeRequestData requestData = request.Specifier.RequestData as GpeRequestData;

            // A missing connection or missing request data is reported through the request's
            // status rather than by throwing, and the disconnect handler is not awaited, so this
            // call returns at once.
            if (this.IsConnected != true || requestData == null)
            {
                request.SetAsCompleted(new Status(StatusCodes.CommunicationManagerStatus.ConnectionFailure), null);
                Velledex.CCS.Async.TaskExtensions.FireAndForget(this.HandleDisconnectAsync("TransferAsync"));
                this._logger?.Log(new BridgeLogEntry(hostSpec.HostPath, "CommunicationBridge::TransferAsync(): (-) ERROR - FDI connection fails.", "Communication Bridge", TraceEventType.Error));
            }
            else
            {
                string transactionId;
                {
                    transactionId = CommunicationBridge.NextId();
                    this._logger?.Log(new BridgeLogEntry(hostSpec.HostPath, $"CommunicationBridge::TransferAsync(): Transaction ID is {transactionId}", "Communication Bridge", TraceEventType.Information));
                    // New IDs are drawn until TryAddRequest accepts one, so the request is
                    // registered under exactly one ID before the transfer starts and cleanup can
                    // remove it by that ID.
                    while (!this.TryAddRequest(transactionId, request))
                    {
                        string prevTransactionId = transactionId;
                        transactionId = CommunicationBridge.NextId();
                        this._logger?.Log(new BridgeLogEntry(hostSpec.HostPath, $"CommunicationBridge::TransferAsync(): Transaction ID {prevTransactionId} is already used, using new Transaction ID {transactionId}", "Communication Bridge", TraceEventType.Verbose));
                    }
                }

                try
                {
                    // The host path travels to the comm server as its UTF-8 bytes.
                    byte[] commRelId = new UTF8Encoding().GetBytes(hostSpec.HostPath);

                    EddDataTypeInfo[] requestDataTypeInfos = this.ConvertToEddDataTypeInfoArray(requestData.RequestDataTypes);
                    EddDataTypeInfo[] responseDataTypeInfos = this.ConvertToEddDataTypeInfoArray(requestData.ResponseDataTypes);

                    // Add a timeout to the BeginTransfer() call to prevent it from stuck
                    var transferTask = this.commServer.BeginTransfer(commRelId, requestData.Header, requestData.RequestData, requestDataTypeInfos, responseDataTypeInfos, transactionId).TimeoutAfter((int)hostSpec.TimeoutMs);
                    connectTask = transferTask;
                    var connectResult = await connectTask;

                    // A false result is logged as a timeout; the entry is removed and the request
                    // completed with InvalidSendDataContent so nothing waits on it.
                    if (!connectResult)
                    {
                        this._logger?.Log(new BridgeLogEntry(hostSpec.HostPath, "CommunicationBridge::TransferAsync(): (-) ERROR - BeginTransfer() execution times out.", "Communication Bridge", TraceEventType.Error));
                        // Every cleanup branch removes the entry under the same pendingRequests
                        // lock.
                        lock (this.pendingRequests)
                        {
                            if (transactionId != string.Empty)
                            {
                                this.pendingRequests.Remove(transactionId);
                            }
                        }
                        request.SetAsCompleted(new Status(TransferServiceErrorCode.InvalidSendDataContent), null);
                        return false;
                    }
                    result = connectResult;
                }
                catch (ObjectDisposedException ode)
                {
                    lock (this.pendingRequests)
                    {
                        if (transactionId != string.Empty)
                        {
                            this.pendingRequests.Remove(transactionId);
                        }
                    }
                    request.SetAsCompleted(new Status(TransferServiceErrorCode.InvalidSendDataContent), null);
                    // A disposed server object is also handed to disconnect handling, in addition
                    // to the cleanup, before the exception is rethrown.
                    Velledex.CCS.Async.TaskExtensions.FireAndForget(this.HandleDisconnectAsync("TransferAsync"));

                    BridgeLogEntry logEntry = new BridgeLogEntry(hostSpec.HostPath, $"CommunicationBridge::TransferAsync(): (-) ERROR - {ode.Message}", "Communication Bridge", TraceEventType.Error);
                    // The exception object itself goes into the entry's extended properties, so
                    // the log keeps more than the message text.
                    logEntry.ExtendedProperties.Add("ObjectDisposedException", ode);
                    this._logger?.Log(logEntry);
                    throw;
                }
                catch (StatusException se)
                {
                    lock (this.pendingRequests)
                    {
                        if (transactionId != string.Empty)
                        {
                            this.pendingRequests.Remove(transactionId);
                        }
                    }
                    // The status carried by the exception is passed to the request unchanged;
                    // unlike the other two catch blocks, this one does not start disconnect
                    // handling.
                    request.SetAsCompleted(se.Status, null);

                    BridgeLogEntry logEntry = new BridgeLogEntry(hostSpec.HostPath, $"CommunicationBridge::TransferAsync(): (-) ERROR - {se.Message}", "Communication Bridge", TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("StatusException", se);
                    this._logger?.Log(logEntry);
                    throw;
                }
                catch (Exception ex)
                {
                    lock (this.pendingRequests)
                    {
                        if (transactionId != string.Empty)
                        {
                            this.pendingRequests.Remove(transactionId);
                        }
                    }
                    // Any other exception gets the same treatment as a disposed object: cleanup, a
                    // generic send-data status, background disconnect handling, logging and
                    // rethrow.
                    request.SetAsCompleted(new Status(TransferServiceErrorCode.InvalidSendDataContent), null);
                    Velledex.CCS.Async.TaskExtensions.FireAndForget(this.HandleDisconnectAsync("TransferAsync"));

                    BridgeLogEntry logEntry = new BridgeLogEntry(hostSpec.HostPath, $"CommunicationBridge::TransferAsync(): (-) ERROR - {ex.Message}", "Communication Bridge", TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    this._logger?.Log(logEntry);
                    throw;
                }
            }

            this._logger?.Log(new BridgeLogEntry(hostSpec.HostPath, "CommunicationBridge::TransferAsync(): (-)", "Communication Bridge", TraceEventType.Verbose));

            // Reached with true after a successful transfer start, or with false from the
            // not-connected path.
            return (result);
        }
    }
}
