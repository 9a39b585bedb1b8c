/*
 * Connects the bridge to a comm server and reports success as a bool. If the bridge is already
 * connected it returns true at once. Otherwise it runs ConnectServer on a pool thread and then
 * polls until serverState reaches Running or the server's session is gone or disconnected. Only
 * then does it store the session and its name in shared fields. Any exception is logged and yields
 * false.
 */
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    using System;
    using System.Threading.Tasks;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Communication.Hsi.Interfaces;

    using Velledex.CCS.Async;
    using Velledex.CCS.Common.Async;
    using Opc.Ua;
    using Opc.Ua.Client;

    public partial class CommunicationBridge
    {
        public async Task<bool> TryConnectAsync()
        {
            this._logger?.Log(new BridgeLogEntry("CommunicationBridge::TryConnectAsync(): (+)", "Communication Bridge", System.Diagnostics.TraceEventType.Information));

            try
            {
                var connected = this.IsConnected;

                if (connected)
                {
                    return true;
                }

                // Task.Run keeps a blocking ConnectServer off the caller's thread, and
                // ConfigureAwait(false) lets the rest of the method resume on any thread.
                connected = await Task.Run<bool>(this.ConnectServer).ConfigureAwait(false);

                if (connected)
                {
                    // There is no timeout here: while the server's session stays connected and
                    // serverState has not reached Running, this loop polls every 50 ms.
                    while (this.serverState != ServerState.Running && this.commServer.GetSession()?.Connected == true)
                    {
                        await Task.Delay(50).ConfigureAwait(false);
                    }

                    // The loop can end either because the server is Running or because the session
                    // dropped or is null; only Running counts as success.
                    if (this.serverState == ServerState.Running)
                    {
                        // The session and _clientName are replaced only on success, so a failed
                        // attempt leaves their earlier values.
                        this.session = this.commServer.GetSession();
                        this._clientName = this.session.SessionName;
                    }
                    else
                    {
                        connected = false;
                    }
                }

                this._logger?.Log(new BridgeLogEntry("CommunicationBridge::TryConnectAsync(): (-)", "Communication Bridge", System.Diagnostics.TraceEventType.Information));

                // IsConnected is checked again, so a connection lost after the wait still returns
                // false.
                return connected && this.IsConnected;
            }
            catch (Exception ex)
            {
                var logEntry = new BridgeLogEntry("CommunicationBridge::TryConnectAsync(): (-) ERROR - Error while connecting to Comm Server: " + ex.Message, "Communication Bridge", System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger?.Log(logEntry);
            }

            // This line is reached only after an exception has been caught and logged.
            return false;
        }
    }
}
