/*
 * Runs a device scan over the bridge's OPC UA session and tears the bridge down. ScanAsync checks
 * IsConnected and hands the scan specifier to an AsyncScanContext, whose ScanDevices runs on the
 * thread pool. When the session is down or the scan fails, it starts HandleDisconnectAsync without
 * waiting and records a completion status on the specifier. ShutdownAsync cancels and drops the
 * shared cancellation source, drops the session, marks the server state as shut down, runs
 * ShutdownServer, and then calls CancelAllRequests. Both methods share cancellationSource and
 * session with the rest of the partial class.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Velledex.CCS.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
using Velledex.CCS.Communication.Interfaces;

using Opc.Ua;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    public partial class CommunicationBridge
    {
        #region startup
        /// <summary>
        /// This method sets GpeCompletionStatus only when the session is found down or a failure is
        /// caught; exceptions are logged and then rethrown, so callers must check both the status
        /// and for exceptions.
        /// </summary>
        public async Task ScanAsync(GpeScanSpecifier scanSpecifier)
        {
            _logger?.Log(new BridgeLogEntry(
                scanSpecifier.HostPath,
                $"CommunicationBridge::ScanAsync(): (+)",
                $"Communication Bridge",
                TraceEventType.Information));

            try
            {
                // IsConnected is read once, before the scan starts, and is not checked again while
                // ScanDevices runs.
                if (IsConnected)
                {
                    this._logger?.Log(new BridgeLogEntry(
                        scanSpecifier.HostPath, 
                        $"CommunicationBridge::ScanAsync(): ",
                        $"Found Connected",
                        TraceEventType.Information));

                    // The scan runs on the thread pool and carries the bridge's
                    // cancellation token, so a shutdown that cancels the source can stop a scan
                    // that is still running.
                    await Task.Run(
                        new AsyncScanContext { Bridge = this, ScanSpecifier = scanSpecifier }.ScanDevices,
                        this.cancellationSource.Token)
                        .ConfigureAwait(continueOnCapturedContext: false);

                    this._logger?.Log(new BridgeLogEntry(
                        scanSpecifier.HostPath, 
                        $"CommunicationBridge::ScanAsync(): (-)",
                        $"Communication Bridge",
                        TraceEventType.Information));
                }
                else
                {
                    this._logger?.Log(new BridgeLogEntry(
                        scanSpecifier.HostPath, 
                        $"CommunicationBridge::ScanAsync(): ",
                        $"Found OPC-UA session not connected",
                        TraceEventType.Information));
                    
                    // Disconnect handling is started without awaiting it, so the method returns at
                    // once with NotConnectedToNetwork instead of throwing or waiting for a
                    // reconnect.
                    HandleDisconnectAsync($"ScanAsync").FireAndForget();
                    scanSpecifier.GpeCompletionStatus = ScanServiceErrorCode.NotConnectedToNetwork;

                    this._logger?.Log(new BridgeLogEntry(
                        scanSpecifier.HostPath,
                        $"CommunicationBridge::ScanAsync(): (-) ERROR - Session connection fails.",
                        $"Communication Bridge",
                        TraceEventType.Error));
                }
            }
            catch (ObjectDisposedException objDisposedEx)
            {
                // ObjectDisposedException gets the same handling as the general case below, with
                // status Aborted; it differs only in being stored under its own key in
                // ExtendedProperties.
                HandleDisconnectAsync($"ScanAsync").FireAndForget();
                scanSpecifier.GpeCompletionStatus = ScanServiceErrorCode.Aborted;
                BridgeLogEntry logEntry = new BridgeLogEntry(
                    scanSpecifier.HostPath, 
                    $"CommunicationBridge::ScanAsync(): (-) ERROR - {objDisposedEx.Message}",
                    $"Communication Bridge",
                    TraceEventType.Error);
                logEntry.ExtendedProperties.Add("ObjectDisposedException", objDisposedEx);
                _logger?.Log(logEntry);
                // The bare throw keeps the original stack trace, and it runs after the status and
                // log entry are set, so the caller sees both.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and rethrown in the same way, with disconnect
                // handling started and the status set to Aborted.
                HandleDisconnectAsync($"ScanAsync").FireAndForget();
                scanSpecifier.GpeCompletionStatus = ScanServiceErrorCode.Aborted;
                BridgeLogEntry logEntry = new BridgeLogEntry(
                    scanSpecifier.HostPath,
                    $"CommunicationBridge::ScanAsync(): (-) ERROR - {ex.Message}",
                    $"Communication Bridge",
                    TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger?.Log(logEntry);
                throw;
            }
        }
        #endregion

        #region shutdown
        /// <summary>
        /// Returns true whenever it completes; failures are logged and rethrown rather than
        /// reported as false.
        /// </summary>
        public async Task<bool> ShutdownAsync()
        {
            _logger?.Log(new BridgeLogEntry(
                $"CommunicationBridge::ShutdownAsync(): (+)",
                $"Communication Bridge",
                TraceEventType.Information));


            try
            {
                this.isSessionReady = true;
                this.isDisposed = false;
                
                // The source is cancelled before it is dropped, so a scan still holding its token
                // can observe the cancellation. When the field is already null, as on a repeated
                // shutdown, this step is skipped.
                if (cancellationSource != null)
                {
                    cancellationSource.Cancel();
                    cancellationSource = null;
                }

                // The session field is cleared and serverState set to Shutdown before
                // ShutdownServer runs. ShutdownServer is called inside Task.Run and awaited, which
                // keeps it off the caller's thread.
                if (session != null)
                {
                    session = null;
                    serverState = ServerState.Shutdown;
                    await Task.Run(() => { this.ShutdownServer(); });
                }

                // Pending requests are cancelled last, and this also runs when there was no
                // session to release.
                this.CancelAllRequests();
            }
            catch (Exception ex)
            {
                var dictionaryExtendedInfo = new BridgeLogEntry(
                    $"CommunicationBridge::ShutdownAsync(): (-) ERROR - {ex.Message}",
                    $"Communication Bridge",
                    TraceEventType.Error);
                dictionaryExtendedInfo.ExtendedProperties.Add("Exception", ex);
                this._logger?.Log(dictionaryExtendedInfo);
                throw;
            }

            // The closing entry is written only on success, because the catch block rethrows.
            this._logger?.Log(new BridgeLogEntry(
                $"CommunicationBridge::ShutdownAsync(): (-)",
                $"Communication Bridge",
                TraceEventType.Information));

            return true;
        }
        #endregion
    }
}
