#region Using directives
using System;
using System.Threading.Tasks;
using Velledex.CCS.Common.Async;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Velledex.CCS.Async;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using System.Diagnostics;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
#endregion

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    /// <summary>
    /// CCS FDI Communication Server
    /// </summary>
    public partial class GenericFdiCommServer : IGenericFdiCommServer
    {
        #region Private Methods

        /// <summary>
        /// Event to handle what to do when the session state change
        /// </summary>
        private void Session_ServerConnectionStatusUpdate(object pvSender, KeepAliveEventArgs pvEvent)
        {
            // Stays Unknown only until the event is validated; the early return below means
            // nothing is forwarded for a null event or sender.
            ServerState lvServerState = ServerState.Unknown;

            // Validate the input event and current session variables
            if (pvEvent == null || pvSender == null)
            {
                _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Session_ServerConnectionStatusUpdate(): ERROR - Current Session is null", "FDI Method", TraceEventType.Error));
                return;
            }

            // Get the Server State from the CurrentState property
            lvServerState = pvEvent.CurrentState;

            // Validate if there are any bad conditions with the keep alive event
            if (!ServiceResult.IsGood(pvEvent.Status))
            {
                //Keep alive event is not good so we assume a communication fault with the Server.
                lvServerState = ServerState.CommunicationFault;
                // The original CurrentState is overwritten above, so listeners only ever see
                // CommunicationFault for a bad keep-alive, whatever the server reported.
                _logger?.Log(new CommServerLogEntry(string.Format("GenericFdiCommServer::Session_ServerConnectionStatusUpdate(): ERROR - KeepAliveEvent status is {0}", pvEvent.Status.StatusCode), "FDI Method", TraceEventType.Error));
            }

            // Forward event handler
            Forward_Session_ServerConnectionStatusUpdate(pvSender, lvServerState);
        }

        /// <summary>
        /// Only forwards to listeners; an event without a registered listener is logged and
        /// otherwise ignored.
        /// </summary>
        private void Session_CallCompletedUpdate(object pvSender, MethodCompletionEventArgs pvArgs)
        {

            //If we have a registered delegate then we forward the method completion event.
            if (_methodCallCompleted != null)
            {
                forward(pvSender, pvArgs);
            }
            //If we don't have a delegate registered we log a message to complain that the event is not registered.
            else
            {
                _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::Session_CallCompletedUpdate(): (-) ERROR - event MethodCallCompleted is not defined", "FDI Method", TraceEventType.Error));
            }

            void forward(object vSender, MethodCompletionEventArgs vEvent)
            {
                try
                {
                    // The delegate is read again at call time, so a listener removed between the
                    // null check and this call can make it null.
                    _methodCallCompleted(vSender, vEvent);
                }
                catch (Exception ex)
                {
                    var lvLogEntry = new CommServerLogEntry("GenericFdiCommServer::Session_CallCompletedUpdate: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
                    lvLogEntry.ExtendedProperties.Add("Exception", ex);
                    _logger?.Log(lvLogEntry);

                    // The rethrow propagates the listener's exception back to the caller that
                    // raised the completion event, after it has been logged here.
                    throw;  // Rethrow exception to ensure OPC completes        
                }


            }
        }

        private void Forward_Session_ServerConnectionStatusUpdate(object pvSender, ServerState pvServerState)
        {
            // With no listener attached the state change is dropped silently, unlike method
            // completion, which logs an error.
            _connectionStatusUpdate?.Invoke(pvSender, pvServerState);
        }
        #endregion

        public async Task BeginTransfer(string serverDefinition, RequestBase requestObject, object userSpecificObject)
        {
            _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::BeginTransfer(): (+)", "FDI Method", TraceEventType.Information));

            // A null handler means the protocol in serverDefinition is not supported and the
            // transfer is rejected below.
            var protocol = FindProtocolHandler(serverDefinition);

            if (protocol != null)
            {
                // Exceptions from the protocol handler pass straight to the caller and also skip
                // the closing log entry.
                await protocol.BeginTransfer(serverDefinition, requestObject, userSpecificObject);
            }
            else
            {
                _logger?.Log(new CommServerLogEntry(serverDefinition, "GenericFdiCommServer::BeginTransfer(): (-) ERROR - Not supporting this protocol", "FDI Method", TraceEventType.Error));
                // Thrown after logging, so the closing log entry is never written for an
                // unsupported protocol.
                throw new StatusException(new Status(Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus.ProtocolNotSupported, StatusType.CommunicationError, false), "Not supporting this protocol");
            }

            _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::BeginTransfer(): (-)", "FDI Method", TraceEventType.Information));

        }

    }

}
