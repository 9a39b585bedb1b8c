/*
 * Carries out three FDI server operations through the OPC UA client wrapper. ResetScan finds the
 * device and "ResetScan" method nodes for a channel, calls that method, and turns its single
 * integer output into a Status. TransferCompleted hands a finished transfer to the protocol
 * handler matched by host path. Shutdown cancels the initialization token source and then shuts
 * the wrapper down. ResetScan checks the connection under _opcuaClientWrapperLockTarget, while
 * Shutdown clears the token source under _connectionLockTarget.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Opc.Ua;
using System.Threading;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    public partial class GenericFdiCommServer : IGenericFdiCommServer
    {
        #region IGenericFdiCommServer implementation

        /// <summary>
        /// Returns a Status whose code is the integer the device's ResetScan method returns. Node
        /// lookup or call failures give error codes, and exceptions are wrapped in StatusException.
        /// </summary>
        public Status ResetScan(string channel)
        {
            Status status;
            _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::ResetScan(): (+)", "FDI Method", TraceEventType.Information));
            // Default result: it is returned as is when the wrapper is disconnected, or when the
            // call's results cannot be read.
            status = new Status(ResetScanServiceErrorCode.NotInitialized, StatusType.Critical, false);

            // The lock covers only the connection check; the OPC UA call further down runs outside
            // it.
            lock (_opcuaClientWrapperLockTarget)
            {
                if (_opcuaClientWrapper.Connected() == false)
                {
                    return status;
                }
            }

            try
            {
                // These initial values are replaced by the out parameters of the lookup below.
                NodeId devNodeId = new NodeId();
                NodeId methodNodeId = new NodeId();
                //Get the device and method NodeID
                if (GetMethodNParentFromRefDescList("ResetScan", channel, out devNodeId, out methodNodeId) == false
                    || devNodeId == NodeId.Null || methodNodeId == NodeId.Null)
                {
                    // A failed lookup or a null device or method node gives NotConnected without
                    // calling the device.
                    status = new Status(ResetScanServiceErrorCode.NotConnected, StatusType.Critical, false);
                }
                else
                {
                    StatusCode opcStatus;
                    CallMethodResultCollection resultCollection = null;
                    // Called with no input arguments; the returned opcStatus only feeds the
                    // success flag of the final Status.
                    opcStatus = _opcuaClientWrapper.Call(methodNodeId, devNodeId, null, out resultCollection);

                    // Any missing, empty or non-good first result is only logged, leaving the
                    // NotInitialized status in place.
                    if (resultCollection == null || resultCollection.Count < 1 || !StatusCode.IsGood(resultCollection[0].StatusCode))
                    {
                        _logger?.Log(new CommServerLogEntry(@"GenericFdiCommServer::ResetScan(): ERROR - invalid results from ResetScan call", "FDI Method", TraceEventType.Error));
                    }
                    else
                    {
                        VariantCollection outputArguments = resultCollection[0].OutputArguments;
                        // Exactly one output argument is expected; zero or several are logged and
                        // leave the default status.
                        if (outputArguments == null || outputArguments.Count != 1)
                        {
                            _logger?.Log(new CommServerLogEntry(@"GenericFdiCommServer::ResetScan(): ERROR - invalid output argument from ResetScan call", "FDI Method", TraceEventType.Error));
                        }
                        else
                        {
                            Variant outputArgument = outputArguments[0];
                            int resetScan;
                            // Parsing goes through ToString, so an Int32 value 3 or a string "3"
                            // both give 3; a null or non-numeric value leaves the default status.
                            if (outputArgument.Value != null && Int32.TryParse(outputArgument.Value.ToString(), out resetScan))
                            {
                                // The device's integer becomes the status code, and success
                                // depends on the call's own StatusCode, not the result's.
                                status = new Status(resetScan, StatusType.Critical, StatusCode.IsGood(opcStatus));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var clogEntry = new CommServerLogEntry(@"GenericFdiCommServer::ResetScan: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
                clogEntry.ExtendedProperties.Add("Exception", ex);
                _logger?.Log(clogEntry);

                status = new Status(ResetScanServiceErrorCode.NotConnected, StatusType.Critical, false);
                // The new StatusException receives ex.InnerException as its inner exception, not
                // ex itself.
                throw new StatusException(status, ex.Message, ex.InnerException);
            }

            _logger?.Log(new CommServerLogEntry(@"GenericFdiCommServer::ResetScan(): (-)", "FDI Method", TraceEventType.Information));
            return status;
        }

        /// <summary>
        /// Forwards a completed transfer to the protocol handler for its host path and returns that
        /// handler's result.
        /// </summary>
        public bool TransferCompleted(TransferSpecifier transferSpec, MethodCompletionEventArgs args)
        {
            HsiRequestBase req = transferSpec.SendHsiRequest;
            // Runs before the try block, so an exception here bypasses the logging catch blocks.
            String detail = transferSpec.SendHsiRequest.Specifier.Device.ToString();

            _logger.Log(new CommServerLogEntry(detail, @"GenericFdiCommServer::TransferCompleted(): (+)", "FDI Method", TraceEventType.Information));
            try
            {

                IProtocolHandler handler = FindProtocolHandler(transferSpec.HostPath);

                if (handler != null)
                {

                    bool result = handler.TransferCompleted(transferSpec, args);
                    _logger.Log(new CommServerLogEntry(detail, @"GenericFdiCommServer::TransferCompleted(): (-)", "FDI Method", TraceEventType.Information));
                    return result;
                }

                // With no matching handler, the request is completed with FailedTransferCall
                // before the NotFound StatusException is thrown, so the request and the caller
                // both see the failure.
                req.SetAsCompleted(new Status(GenericCommunicationErrorCode.FailedTransferCall, StatusType.Configuring, false), null);

                throw new StatusException(new Status(Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus.NotFound, StatusType.Critical, false),
                    @"Not supporting this protocol");
            }
            catch (StatusException e)
            {
                CommServerLogEntry clogEntry = new CommServerLogEntry(detail, @"GenericFdiCommServer::TransferCompleted(): (-) ERROR - exception " + e.Message, "FDI Method", TraceEventType.Error); ;
                clogEntry.ExtendedProperties.Add("StatusException", e);
                _logger?.Log(clogEntry);
                // Bare throw rethrows with the original stack trace after logging.
                throw;
            }
            catch (Exception e)
            {
                // Any other exception is logged under the "Exception" key and rethrown unchanged.
                CommServerLogEntry clogEntry = new CommServerLogEntry(detail, @"GenericFdiCommServer::TransferCompleted(): (-) ERROR - exception " + e.Message, "FDI Method", TraceEventType.Error); ;
                clogEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(clogEntry);
                throw;
            }
        }

        /// <summary>
        /// Called to stop and shutdown the server
        /// </summary>
        public void Shutdown()
        {
            _logger?.Log(new CommServerLogEntry(@"GenericFdiCommServer::Shutdown(): (+)", "FDI Method", TraceEventType.Information));

            // Holds the same lock that guards the connection's cancellation source, so cancelling
            // and clearing happen as one step.
            lock (_connectionLockTarget)
            {
                if (_cancellationTokenSource != null)
                {
                    _logger?.Log(new CommServerLogEntry(@"GenericFdiCommServer::Shutdown(): Initialize CancellationToken was cancelled.", "FDI Method", TraceEventType.Information));
                    _cancellationTokenSource.Cancel();
                    // Clearing the field makes a second Shutdown call skip the cancel step.
                    _cancellationTokenSource = null;
                }
            }

            // The wrapper is shut down outside the lock, after any pending initialization has been
            // signalled to stop.
            if (_opcuaClientWrapper != null)
                _opcuaClientWrapper.Shutdown();

            _logger?.Log(new CommServerLogEntry(@"GenericFdiCommServer::Shutdown(): (-)", "FDI Method", TraceEventType.Information));
        }
        #endregion
    }
}
