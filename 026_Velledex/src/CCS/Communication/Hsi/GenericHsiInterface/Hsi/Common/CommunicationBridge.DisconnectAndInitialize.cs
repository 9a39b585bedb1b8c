/*
 * Recovers from a lost OPC UA connection by tearing the session down and rebuilding it with a
 * retry loop. HandleDisconnectAsync uses the isReconnecting flag under sessionLock so overlapping
 * callers skip the work. It then reports the client as disconnected, shuts down, and calls
 * InitializeAsync. InitializeAsync waits with a growing delay and calls TryConnectAsync until a
 * session is ready or cancellation is requested.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Opc.Ua;
using Opc.Ua.Client;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    /// <summary>
    /// Responsible for managing the OPCUA client sessions and communication with the OPCUA server
    /// </summary>
    public partial class CommunicationBridge
    {
        private async Task HandleDisconnectAsync(string caller)
        {
            _logger?.Log(new BridgeLogEntry("CommunicationBridge::HandleDisconnectAsync(): (+)", "Communication Bridge", TraceEventType.Information));

            try
            {
                // The check and set of isReconnecting happen together under the lock, so a second
                // caller arriving during a reconnect returns here without doing anything.
                lock (this.sessionLock)
                {
                    if (this.isReconnecting)
                    {
                        return;
                    }

                    this.isReconnecting = true;
                }

                // Listeners learn of the lost connection before shutdown and retries begin, which
                // can take many seconds.
                this.RaiseConnectionChanged(this._clientName, false);

                if (this.isSessionReady)
                {
                    throw new Exception("Current instance is already shutdown");
                }

                // Shutdown finishes blocking before InitializeAsync starts.
                this.ShutdownAsync().Wait();

                await this.InitializeAsync();

                // InitializeAsync can also end through cancellation without connecting, so success
                // is checked here.
                if (!this.IsConnected)
                {
                    throw new Exception("Failed to reconnect OPC-UA server");
                }

                await this.HandleConnectionAsync();

                _logger?.Log(new BridgeLogEntry("CommunicationBridge::HandleDisconnectAsync(): (-)", "Communication Bridge", TraceEventType.Information));
            }
            catch (Exception e)
            {
                LogEntry logEntry = new BridgeLogEntry($"CommunicationBridge::HandleDisconnectAsync(): (-) ERROR - {e.Message}", "Communication Bridge", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);

                // On failure the flag is cleared so a later disconnect can start a new attempt.
                lock (this.sessionLock)
                {
                    this.isReconnecting = false;
                }

                return;
            }

            _logger?.Log(new BridgeLogEntry("CommunicationBridge::HandleDisconnectAsync(): (-)", "Communication Bridge", TraceEventType.Information));
        }

        private async Task InitializeAsync()
        {
            _logger?.Log(new BridgeLogEntry("CommunicationBridge::ReconnectAsync(): (+)", "Communication Bridge", TraceEventType.Information));

            TimeSpan retryInterval = TimeSpan.FromSeconds(2);

            // The token source is created only when absent, so an existing one is reused.
            if (cancellationSource == null)
            {
                cancellationSource = new CancellationTokenSource();
            }
            isSessionReady = false;

            while (!isSessionReady && !cancellationSource.IsCancellationRequested)
            {
                // The interval doubles before each wait, starting from 2 s: the waits are 4, 8, 16
                // and 32 s, then stay at 32 s because the doubling stops once the interval reaches
                // 32.
                if (retryInterval < TimeSpan.FromSeconds(32))
                {
                    retryInterval = retryInterval.Add(retryInterval);
                }

                // If cancellation is requested, Task.Delay throws TaskCanceledException, and the
                // catch in HandleDisconnectAsync handles it.
                await Task.Delay(retryInterval, cancellationSource.Token).ConfigureAwait(false);

                _logger?.Log(new BridgeLogEntry("CommunicationBridge::ReconnectAsync(): trying reconnect", "Communication Bridge", TraceEventType.Verbose));

                // The session may have become ready during the delay, so the connect attempt is
                // skipped.
                if (isSessionReady)
                {
                    break;
                }

                // A successful connect returns here without writing the exit log entry.
                if (await TryConnectAsync().ConfigureAwait(false))
                {
                    return;
                }
            }

            _logger?.Log(new BridgeLogEntry("CommunicationBridge::ReconnectAsync(): (-)", "Communication Bridge", TraceEventType.Information));
        }
    }
}
