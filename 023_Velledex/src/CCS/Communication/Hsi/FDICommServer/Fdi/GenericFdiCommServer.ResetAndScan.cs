/*
 * Invokes the comm server's Reset and Scan methods over OPC UA and turns Scan's XML output into a
 * device hierarchy. Reset and Scan each resolve a method node and its parent through
 * GetMethodNParentFromRefDescList, call it through _opcuaClientWrapper, and build a Status from
 * the output arguments of the first call result. Scan hands back an XmlElement through its out
 * parameter, and ScanResult passes that element and the same channel to the protocol handler found
 * for the channel, so Scan is expected to run before ScanResult. Exceptions are logged with the
 * exception attached and rethrown as StatusException.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Opc.Ua;
using System;
using System.Diagnostics;
using System.Xml;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    /// <summary>
    /// Generic FDI Comm Server
    /// </summary>
    public partial class GenericFdiCommServer : IGenericFdiCommServer
    {
        #region IGenericFdiCommServer Methods

        /// <summary>
        /// Send Reset method to comm server
        /// </summary>
        /// <returns>
        /// return status
        /// </returns>
        public Status Reset()
        {
            Status status = null;

            if (this._logger is not null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Reset(): (+)", "FDI Method", TraceEventType.Information));
            }

            // Default result: it is returned unchanged when the call result or its output
            // arguments do not have the expected shape, and it is the status carried by the
            // StatusException if anything throws.
            status = new Status(ResetServiceErrorCode.Failed, StatusType.LOCAL, false);

            try
            {
                var serverMethodId = NodeId.Null;
                var listMethods = NodeId.Null;
                // Reset is looked up with a null channel, so one method serves the whole server.
                // Both ids must come back non-null as well as the lookup returning true, otherwise
                // the else branch runs.
                if (this.GetMethodNParentFromRefDescList("Reset", null, out serverMethodId, out listMethods)
                    && serverMethodId != NodeId.Null
                    && listMethods != NodeId.Null)
                {
                    // When _opcuaClientWrapper is null, no call is made and nothing is logged, so the caller gets
                    // the initial Failed status.
                    if (this._opcuaClientWrapper is not null)
                    {
                        CallMethodResultCollection resp = null;
                        var statusCode             = this._opcuaClientWrapper.Call(listMethods, serverMethodId, null, out resp);

                        // Only the first entry of the result collection is examined, and its own
                        // status code must be good.
                        if (resp != null && resp.Count > 0 && StatusCode.IsGood(resp[0].StatusCode) == true)
                        {
                            var respVariantArgs = resp[0].OutputArguments;

                            // Reset must return exactly one output argument, the service error
                            // code; any other count is logged and leaves the status at Failed.
                            if (respVariantArgs is not null && respVariantArgs.Count == 1)
                            {
                                var errorCodeVariant = respVariantArgs[0];

                                // The value is converted with ToString and then parsed, so any
                                // value whose text is an integer is accepted; for example a boxed
                                // 5 becomes "5" and then 5. A non-numeric value leaves the status
                                // at Failed and logs nothing.
                                if (errorCodeVariant.Value is not null && int.TryParse(errorCodeVariant.Value.ToString(), out int errorCode) == true)
                                {
                                    // The server's error code becomes the status code, but the
                                    // third argument comes from the return code of Call, not from
                                    // errorCode, so a good call with errorCode 7 still yields a
                                    // status built with true.
                                    status = new Status(errorCode, StatusType.LOCAL, StatusCode.IsGood(statusCode) == true);
                                }
                            }
                            else
                            {
                                this._logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Reset(): ERROR - invalid output argument from Reset call",
                                                                    "FDI Method",
                                                                    TraceEventType.Error));
                            }
                        }
                        else
                        {
                            this._logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Reset(): ERROR - invalid results from Reset call",
                                                                "FDI Method",
                                                                TraceEventType.Error));
                        }
                    }
                }
                else
                {
                    this._logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Reset(): ERROR - method ID not found",
                                                        "FDI Method",
                                                        TraceEventType.Error));
                    // A failed lookup reports NoExistingComm from the disconnect error codes
                    // rather than any Reset code.
                    status = new Status(DisconnectServiceErrorCode.NoExistingComm, StatusType.LOCAL, false);
                }
            }
            catch (Exception ex)
            {
                var logEntry = new CommServerLogEntry(string.Concat("GenericFdiCommServer::Reset: (-) ERROR - ", ex.Message), "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this._logger?.Log(logEntry);
                // The thrown exception carries the status as it stood, normally the initial
                // Failed, and ex.InnerException rather than ex itself; the full exception is kept
                // only in the log entry.
                throw new StatusException(status, ex.Message, ex.InnerException);
            }

            if (this._logger is not null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Reset(): (-)", "FDI Method", TraceEventType.Information));
            }

            return status;
        }

        /// <summary>
        /// Send Scan method to comm server
        /// </summary>
        /// <param name="channel">Channel ID</param>
        /// <param name="xmlElement">return element</param>
        /// <returns>
        /// return status
        /// </returns>
        public Status Scan(string channel, out XmlElement xmlElement)
        {
            Status status = null;

            if (this._logger is not null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Scan(): (+)", "FDI Method", TraceEventType.Information));
            }

            status = new Status(ScanServiceErrorCode.NotInitialized, StatusType.LOCAL, false);
            // The out parameter is assigned before the try so it is set on every return and throw
            // path, and it stays null unless a zero error code and an XmlElement payload both
            // arrive.
            xmlElement = null;

            try
            {
                var serverMethodId = NodeId.Null;
                var listMethods = NodeId.Null;

                // Unlike Reset, the channel is passed to the lookup, so the method node found
                // depends on the channel.
                if (this.GetMethodNParentFromRefDescList("Scan", channel, out serverMethodId, out listMethods)
                    && serverMethodId != NodeId.Null
                    && listMethods != NodeId.Null)
                {
                    CallMethodResultCollection channelsOutputArg = null;

                    // Unlike Reset, _opcuaClientWrapper is not checked for null here, so a null wrapper ends in the
                    // catch block and raises an Aborted StatusException.
                    this._opcuaClientWrapper.Call(listMethods, serverMethodId, null, out channelsOutputArg);

                    // As in Reset, only the first call result is examined, and its status code
                    // must be good.
                    if (channelsOutputArg is not null && channelsOutputArg.Count > 0 && StatusCode.IsGood(channelsOutputArg[0].StatusCode) == true)
                    {
                        var respVariantArgs = channelsOutputArg[0].OutputArguments;

                        // Scan must return exactly two output arguments: index 0 holds the XML
                        // payload and index 1 the service error code.
                        if (respVariantArgs is not null && respVariantArgs.Count == 2)
                        {
                            var errorCodeVariant = respVariantArgs[1];

                            if (errorCodeVariant.Value is not null)
                            {
                                if (int.TryParse(errorCodeVariant.Value.ToString(), out int errorCode) == true)
                                {
                                    // The status is built with true as soon as the error code
                                    // parses, whatever its value, so the caller has to read the
                                    // code itself. For example errorCode 3 gives a status with
                                    // code 3 and leaves xmlElement null.
                                    status = new Status(errorCode, StatusType.LOCAL, true);

                                    if (this._logger is not null)
                                    {
                                        this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Scan(): ServiceError is " + errorCode.ToString(),
                                                                           "FDI Method", TraceEventType.Information));
                                    }

                                    // The payload is read only when the service error code is 0.
                                    // If argument 0 is not an XmlElement, xmlElement stays null
                                    // while the status still reports code 0.
                                    if (errorCode == 0)
                                    {
                                        var outputArg = respVariantArgs[0];

                                        if (outputArg.Value is XmlElement outputXmlElement)
                                        {
                                            xmlElement = outputXmlElement;
                                        }
                                    }
                                }
                                else
                                {
                                    this._logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Scan(): (-) ERROR - Scan method service error code is not integer",
                                                                        "FDI Method",
                                                                        TraceEventType.Error));
                                }
                            }
                            else
                            {
                                this._logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Scan(): (-) ERROR - Failed to retrieve Scan method service error code",
                                                                    "FDI Method",
                                                                    TraceEventType.Error));
                            }
                        }
                        else
                        {
                            this._logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Scan(): (-) ERROR - invalid output argument from Scan call",
                                                                "FDI Method", TraceEventType.Error));
                        }
                    }
                    else
                    {
                        this._logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Scan(): (-) ERROR - invalid results from Scan call",
                                                            "FDI Method", TraceEventType.Error));
                    }
                }
                else
                {
                    this._logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Scan(): (-) ERROR - method ID not found", "FDI Method",
                                                        TraceEventType.Error));
                }
            }
            catch (Exception ex)
            {
                var logEntry = new CommServerLogEntry(string.Concat("GenericFdiCommServer::Scan: (-) ERROR - ", ex.Message), "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this._logger?.Log(logEntry);
                // Unlike Reset, the status is replaced with Aborted before throwing, so every
                // exception in Scan surfaces as Aborted.
                status = new Status(ScanServiceErrorCode.Aborted, StatusType.LOCAL, false);
                throw new StatusException(status, ex.Message, ex.InnerException);
            }

            // The closing entry is logged only for a successful status, so the paths that keep
            // NotInitialized log just their error entry.
            if (status.IsSuccessful && this._logger is not null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::Scan(): (-)", "FDI Method", TraceEventType.Information));
            }

            return status;
        }

        /// <summary>
        /// Query device hierarchy from XML element
        /// </summary>
        /// <param name="xmlElement">XML element for a channel or device</param>
        /// <param name="channel">Channel ID</param>
        /// <returns>
        /// A list of device of HierarchyItem
        /// </returns>
        public HierarchyItem ScanResult(XmlElement xmlElement, string channel)
        {
            IProtocolHandler protocolHandler = null;

            if (this._logger is not null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::ScanResult(): (+)", "FDI Method", TraceEventType.Information));
            }

            // The handler is chosen by channel, which should be the same channel passed to Scan
            // that produced xmlElement.
            protocolHandler = this.FindProtocolHandler(channel);

            // A null element, as left by a failed Scan, or a channel with no handler leads to the
            // null return below.
            if (xmlElement is not null && protocolHandler is not null)
            {
                // This early return skips the closing log entry, so only failed lookups log the
                // (-) line.
                return protocolHandler.GetDeviceHierarchyItems(xmlElement, channel);
            }

            #region Logging

            if (this._logger is not null)
            {
                this._logger.Log(new CommServerLogEntry("GenericFdiCommServer::ScanResult(): (-)", "FDI Method", TraceEventType.Information));
            }

            #endregion Logging

            // Null means there was nothing to parse or no protocol handler for the channel.
            return null;
        }

        #endregion IGenericFdiCommServer Methods
    }
}
