/*
 * Tears down and sets up the OPC UA session state of the FDI communication server. Disconnecting
 * disposes the protocol handlers under the connection lock, then clears the server node reference
 * list and the device list under the client wrapper lock, and finally shuts down the wrapper; all
 * of this runs synchronously before a completed task is returned. Initialize finds the server's
 * "Initialize" method and its parent object, calls it through the wrapper, and turns its single
 * integer output into the returned Status. When that output is zero, it also loads server
 * information, the communication devices and the device type. Both paths guard
 * _serverNodeRefDescList and ServerCommunicationDevices with _opcuaClientWrapperLockTarget.
 * Reconnecting returns at once without touching the session.
 */
namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
    using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
    using Opc.Ua;

    /// <inheritdoc />
    public partial class GenericFdiCommServer : IGenericFdiCommServer
    {
        /// <inheritdoc />
        public Task DisconnectOpcuaSessionAsync()
        {
            // Logging is optional throughout: every log call is skipped when _logger is null.
            if (this._logger != null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::DisconnectOpcuaSessionAsync(): (+)", "FDI Method", TraceEventType.Information));
            }

            // With no wrapper, only an error is logged; handlers and caches are left untouched and
            // the task still completes successfully.
            if (this._opcuaClientWrapper == null)
            {
                if (this._logger != null)
                {
                    this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::DisconnectOpcuaSessionAsync(): (-) ERROR - OPC-UA session is not existing", "FDI Method", TraceEventType.Error));
                }

                return Task.CompletedTask;
            }

            // Handlers are disposed before the node and device caches are cleared, and the session
            // is closed after both. Each group is guarded by its own lock, so the two locks are
            // never held together.
            lock (this._connectionLockTarget)
            {
                if (this._protocolHandlers != null && this._protocolHandlers.Count > 0)
                {
                    // Every handler is disposed before the dictionary is emptied, because clearing
                    // first would drop the only references to them.
                    foreach (var item in this._protocolHandlers.Values)
                    {
                        item.Dispose();
                    }

                    this._protocolHandlers.Clear();
                }
            }

            lock (this._opcuaClientWrapperLockTarget)
            {
                if (this._serverNodeRefDescList != null && this._serverNodeRefDescList.Count > 0)
                {
                    this._serverNodeRefDescList.Clear();
                }

                if (this.ServerCommunicationDevices != null && this.ServerCommunicationDevices.Count > 0)
                {
                    this.ServerCommunicationDevices.Clear();
                }
            }

            // Shutdown runs after both locks have been released.
            this._opcuaClientWrapper.Shutdown();

            if (this._logger != null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::DisconnectOpcuaSessionAsync(): (-)", "FDI Method", TraceEventType.Information));
            }

            // The work is already done when this task is returned, so awaiting it adds no
            // asynchrony.
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public async Task ReconnectOpcuaSessionAync()
        {
            // Awaits an already completed task, so the call finishes immediately with no session
            // change.
            await Task.CompletedTask;
        }

        /// <inheritdoc />
        public Status Initialize()
        {
            // Stays Failed unless a valid integer output is parsed. This is the value returned
            // when the call results are rejected, and the value carried by the StatusException if
            // something throws earlier.
            Status result = new Status(InitializeServiceErrorCode.Failed, StatusType.Error);

            try
            {
                if (this._logger != null)
                {
                    this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Initialize(): (+)", "FDI Method", TraceEventType.Information));
                }

                NodeId serverNodeId;
                // The method is looked up by the name "Initialize" with a null second argument.
                // Both the method id and its parent object id must be found and be non-null;
                // otherwise the call is skipped.
                if (this.GetMethodNParentFromRefDescList("Initialize", null, out serverNodeId, out NodeId objectId) && serverNodeId != NodeId.Null && objectId != NodeId.Null)
                {
                    // Initialize
                    CallMethodResultCollection resultsOut = null;
                    // sc is the service-level status. It does not decide any branch and is used
                    // only as the third Status argument.
                    StatusCode sc = this._opcuaClientWrapper.Call(objectId, serverNodeId, null, out resultsOut);

                    // Check if call failed
                    if (resultsOut == null || resultsOut.Count <= 0 || !StatusCode.IsGood(resultsOut[0].StatusCode))
                    {
                        if (this._logger != null)
                        {
                            this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Initialize(): ERROR - invalid results from Initialize call", "FDI Method", TraceEventType.Error));
                        }
                    }
                    else
                    {
                        // Check if output argument data type is expected
                        VariantCollection outParams = resultsOut[0].OutputArguments;

                        // Make sure a result is returned
                        if (outParams == null || outParams.Count != 1)
                        {
                            if (this._logger != null)
                            {
                                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Initialize(): ERROR - invalid output argument from Initialize call", "FDI Method", TraceEventType.Error));
                            }
                        }
                        else
                        {
                            // Get out argument value
                            Variant outArgVal = outParams[0];

                            // The output is converted through ToString and parsed as an int. For
                            // example, an output of 0 gives outResult 0, while a null or
                            // non-numeric output leaves result at Failed.
                            if (outArgVal.Value != null && int.TryParse(outArgVal.Value.ToString(), out int outResult))
                            {
                                // The Status is built with StatusType.Error even when outResult is
                                // 0. The outcome is carried by the code, and the flag comes from
                                // IsGood(sc).
                                result = new Status(outResult, StatusType.Error, StatusCode.IsGood(sc));

                                // Make sure that setup is successful before continuing
                                if (outResult == 0)
                                {
                                    // Collect server node id and references
                                    var serverInformationTask = this.GetOpcuaServerInformationAsync();
                                    // Reading Result blocks the calling thread until
                                    // GetOpcuaServerInformationAsync completes; Initialize is synchronous,
                                    // so it waits here.
                                    if (serverInformationTask.Result.Item1)
                                    {
                                        lock (this._opcuaClientWrapperLockTarget)
                                        {
                                            // Both caches are replaced together under the same
                                            // lock that Disconnect uses to clear them, so neither
                                            // is seen half-updated against the other.
                                            this._serverNodeRefDescList = serverInformationTask.Result.Item2;
                                            this.ServerCommunicationDevices = this._opcuaClientWrapper.GetServerCommunicationDevices();
                                        }

                                        // This read happens outside the lock and only after both
                                        // caches are set.
                                        this.CommServerDeviceType = this.ReadCommServerDeviceType();
                                    }
                                    else
                                    {
                                        if (this._logger != null)
                                        {
                                            this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Initialize(): Method Scan node not found.", "FDI Method", TraceEventType.Error));
                                        }

                                        // Replaces the status built from outResult, so a
                                        // successful Initialize call still reports Failed when
                                        // server information is missing.
                                        result = new Status(InitializeServiceErrorCode.Failed, StatusType.Error);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (this._logger != null)
                    {
                        this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Initialize(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
                    }

                    // A missing method or object id is reported with NoExistingComm from
                    // DisconnectServiceErrorCode.
                    result = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.Error);
                }
            }
            catch (Exception ex)
            {
                // Unexpected exception - throw a logic-error
                // Log the internal exception
                var err = new CommServerLogEntry($"GenericFdiCommServer::Initialize(): (-) ERROR - {ex.Message}", "FDI Method", TraceEventType.Error);
                // The exception object is attached to the log entry under the "Exception" key, so
                // the full details reach the logger, not only the message.
                err.ExtendedProperties.Add("Exception", ex);
                if (this._logger != null)
                {
                    this._logger.Log(err);
                }

                // The thrown StatusException carries whatever result held at that point, together
                // with ex.Message and ex.InnerException rather than ex itself.
                throw new StatusException(result, ex.Message, ex.InnerException);
            }

            if (this._logger != null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Initialize(): (-)", "FDI Method", TraceEventType.Information));
            }

            return result;
        }
    }
}
