/*
 * Connects the bridge to an OPC-UA server once per instance and brings it into service.
 * ConnectAsync rejects a repeat call, sets the reconnecting flag, makes sure a cancellation source
 * exists and tries to connect. On success, HandleConnectionAsync raises the connection-changed
 * event, runs server initialization and clears the flag. On failure the flag is cleared and
 * disconnect handling starts without being awaited. An initialization exception is rethrown to the
 * caller, while a failed connection attempt is only logged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
using CommunicationHierarchy = Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Common.Logging.Interfaces;
using System.Diagnostics;
using System.Collections.Concurrent;
using Velledex.CCS.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    public partial class CommunicationBridge
    {
        private async Task HandleConnectionAsync()
        {
            const string funcName = "CommunicationBridge::HandleConnectionAsync()";

            const string logSource = "Communication Bridge";

            if (_logger != null)
            {
                _logger.Log(new BridgeLogEntry(funcName + ": (+)", logSource, TraceEventType.Information));
            }

            // The event is raised with true before initialization runs, so listeners receive it
            // even when initialization then fails.
            RaiseConnectionChanged(_clientName, true);

            try
            {
                // InitializeServer runs through Task.Run, so its synchronous work stays off the
                // caller's thread, and ConfigureAwait(false) lets the rest continue without the
                // captured context.
                Status status = await Task.Run(() => InitializeServer()).ConfigureAwait(false);

                // A null status is treated the same as an unsuccessful one.
                if (status == null || !status.IsSuccessful)
                {
                    // Failed
                    if (_logger != null)
                    {
                        _logger.Log(new BridgeLogEntry(funcName + ": (-) ERROR - Failed to initialize OPC-UA Server", logSource, TraceEventType.Error));
                    }

                    // The catch below catches this exception too, so the failure is logged twice:
                    // once with this message and once with the exception attached.
                    throw new System.Exception("Failed to initialize OPC-UA Server");
                }
            }
            catch (System.Exception ex)
            {
                LogEntry logEntry = new BridgeLogEntry(funcName + ": (-) ERROR - " + ex.Message, logSource, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);

                if (_logger != null)
                {
                    _logger.Log(logEntry);
                }
                // isReconnecting is still true at this point, and ConnectAsync's catch is what
                // clears it.
                throw;
            }

            // The flag is cleared only after initialization succeeds, under sessionLock, the same
            // lock ConnectAsync uses for it.
            lock (sessionLock)
            {
                isReconnecting = false;
            }

            if (_logger != null)
            {
                _logger.Log(new BridgeLogEntry(funcName + ": (-)", logSource, TraceEventType.Information));
            }
        }

        /// <summary>
        /// Asyncronously connects to the OPC-UA server
        /// </summary>
        public async Task ConnectAsync()
        {
            const string funcName = "CommunicationBridge::ConnectAsync()";

            const string logSource = "Communication Bridge";

            if (_logger != null)
            {
                _logger.Log(new BridgeLogEntry(funcName + ": (+)", logSource, TraceEventType.Information));
            }
            // isDisposed is checked and set in one step under requestLock, so only one call can
            // proceed. Every later call throws, even if the first one failed.
            lock (requestLock)
            {
                if (isDisposed)
                {
                    throw new System.InvalidOperationException("Connect was already called");
                }
                isDisposed = true;
            }

            lock (sessionLock)
            {
                isReconnecting = true;
            }

            // A source that already exists is reused; otherwise a new one is created.
            if (cancellationSource == null)
            {
                cancellationSource = new CancellationTokenSource();
            }

            // Stays false if TryConnectAsync returns false, which leads to the failure branch
            // below without any exception.
            bool isConnected = false;

            if (await TryConnectAsync().ConfigureAwait(false))
            {
                try
                {
                    await HandleConnectionAsync();

                    isConnected = true;
                }
                catch (System.Exception ex)
                {
                    LogEntry logEntry = new BridgeLogEntry(funcName + ": (-) ERROR - " + ex.Message, logSource, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);

                    if (_logger != null)
                    {
                        _logger.Log(logEntry);
                    }

                    lock (sessionLock)
                    {
                        isReconnecting = false;
                    }

                    // The disconnect task is not awaited, so the original exception is rethrown
                    // straight away.
                    HandleDisconnectAsync("ConnectAsync").FireAndForget();
                    throw;
                }
            }

            // Reached with false only when TryConnectAsync returned false, because the catch above
            // rethrows. The caller then gets no exception, only the logged error.
            if (!isConnected)
            {
                if (_logger != null)
                {
                    _logger.Log(new BridgeLogEntry(funcName + ": ERROR - Failed to connect OPC-UA Server", logSource, TraceEventType.Error));
                }

                lock (sessionLock)
                {
                    isReconnecting = false;
                }

                HandleDisconnectAsync("ConnectAsync").FireAndForget();
            }

            if (_logger != null)
            {
                _logger.Log(new BridgeLogEntry(funcName + ": (-)", logSource, TraceEventType.Information));
            }
        }
    }
}
