/*
 * Re-establishes an OPC UA client session and refreshes the cached list of server node references,
 * and separately repeats a full server browse until three configured directory nodes appear.
 * ReconnectOpcuaSessionAync reconnects only when the client reports itself disconnected, then
 * browses all nodes, swaps the shared cached list under m_ServerNodeLock and recomputes
 * CommServerDeviceType. TryGetOpcUaServerNodeListAync repeats the browse up to the configured scan
 * retry count and stops early when either the caller's token or the shared host-scanning token
 * source is cancelled. Reconnect failures are logged and swallowed, so the returned task does not
 * signal them.
 */
using Velledex.CCS.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    public partial class GenericFdiCommServer : IGenericFdiCommServer
    {
        #region API implementation

        public async Task ReconnectOpcuaSessionAync(HostSettings m_hostSettings)
        {
            if (m_Logger != null)
                m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::ReconnectOpcuaSessionAync(): (+)", "FDI Method", TraceEventType.Information));

            // Without a client nothing is browsed, and the cached node list and device type keep
            // their previous values.
            if (m_opcuaClient == null)
            {
                if (m_Logger != null)
                    m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::ReconnectOpcuaSessionAync(): (-) ERROR - OPC-UA session is not existing", "FDI Method", TraceEventType.Information));
                return;
            }

            try
            {
                // An already connected client is not reconnected, but the node list and device
                // type below are still refreshed.
                if (m_opcuaClient.Connected())
                {
                    if (m_Logger != null)
                        m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::ReconnectOpcuaSessionAync(): Session is automatically reconnected after delay.", "Communication Bridge", TraceEventType.Information));
                }
                else
                {
                    await m_opcuaClient.ReconnectSessionAsync().ConfigureAwait(false);
                    // Success is judged by checking Connected again after the awaited call; on
                    // failure the cache and device type stay unchanged.
                    if (!m_opcuaClient.Connected())
                    {
                        if (m_Logger != null)
                            m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::ReconnectOpcuaSessionAync(): (-) ERROR - Session reconnection failed", "FDI Method", TraceEventType.Information));
                        return;
                    }
                }

                // The browse runs outside the lock, so the lock is held only to swap the reference
                // and readers taking m_ServerNodeLock see the whole old list or the whole new one.
                List<ReferenceDescription> ServerNodeRefDescList = (List<ReferenceDescription>)m_opcuaClient.OpcuaServerAllNodeBrowse();
                lock (m_ServerNodeLock)
                {
                    _serverNodeRefDescList = ServerNodeRefDescList;
                }
                // The device type is recomputed only after the new list has been stored.
                CommServerDeviceType = GetFdiDeviceType();
            }
            catch (Exception ex)
            {
                // Exceptions from reconnecting, browsing or the device-type lookup end here; the
                // method still completes normally, and the closing exit entry below is logged only
                // on the success paths.
                if (m_Logger != null)
                {
                    var logEntry = new CommServerLogEntry("GenericFdiCommServer::ReconnectOpcuaSessionAync(): (-) ERROR", "FDI Method", TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    m_Logger.Log(logEntry);
                }
                return;
            }

            if (m_Logger != null)
                m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::ReconnectOpcuaSessionAync(): (-)", "FDI Method", TraceEventType.Information));
        }

        public async Task<(bool, List<ReferenceDescription>)> TryGetOpcUaServerNodeListAync(CancellationToken cancellationToken)
        {
            if (m_Logger != null) m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::TryGetOpcUaServerNodeListAync(+) ", "FDI Method", TraceEventType.Information));
            // With ScanRetries = 3, the post-decrement test admits bodies with retries 2, 1 and 0,
            // then exits: exactly three browse attempts, and the logged retry count shows attempts
            // remaining.
            uint retries = (uint)this.hostSettings.ScanRetries;
            bool gotAll = false;//true when all required nodes are found
            List<ReferenceDescription> serverNodeRefDescList = new List<ReferenceDescription>();
            // The shared source is created lazily under its lock so another path can cancel it to
            // stop this scan; it is neither disposed nor replaced here.
            lock (m_lastHostScanningCancellationTokenSourceLock)
            {
                if (m_lastHostScanningCancellationTokenSource is null)
                {
                    m_lastHostScanningCancellationTokenSource = new CancellationTokenSource();
                }
            }
            while (retries-- > 0)
            {
                // Checked before every browse, including the first, so an already cancelled token
                // returns (false, empty list).
                if (cancellationToken.IsCancellationRequested || m_lastHostScanningCancellationTokenSource is null || m_lastHostScanningCancellationTokenSource.IsCancellationRequested)
                {
                    break;
                }
                if (m_Logger != null) m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::TryGetOpcUaServerNodeListAync() LOOP RETRYING", "FDI Method", TraceEventType.Information));
                // A null browse result becomes an empty list, so the lookups below simply find
                // nothing and the attempt counts as a miss.
                serverNodeRefDescList = (List<ReferenceDescription>)m_opcuaClient.OpcuaServerAllNodeBrowse() ?? new List<ReferenceDescription>();
                if (m_Logger != null) m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::TryGetOpcUaServerNodeListAync(): DOO While" + serverNodeRefDescList.Count.ToString(), "FDI Method", TraceEventType.Information));

                if (serverNodeRefDescList != null)
                {
                    if (m_Logger != null) m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::TryGetOpcUaServerNodeListAync(): Server Node count" + serverNodeRefDescList.Count.ToString(), "FDI Method", TraceEventType.Information));
                }
                if (m_Logger != null) m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::TryGetOpcUaServerNodeListAync(): Retry count" + retries.ToString(), "FDI Method", TraceEventType.Information));

                // Matching is an exact, case-sensitive comparison of each node's display-name text
                // with the configured directory names.
                var MethodDir = serverNodeRefDescList.FirstOrDefault(s => s.DisplayName.Text.ToString().Equals(m_hostSettings.MethodDir));
                var IODDir = serverNodeRefDescList.FirstOrDefault(s => s.DisplayName.Text.ToString().Equals(m_hostSettings.IODDir));
                var ObjectsDir = serverNodeRefDescList.FirstOrDefault(s => s.DisplayName.Text.ToString().Equals(m_hostSettings.ObjectsDir));
                //if not found then sleep, retry
                if (MethodDir is null || IODDir is null || ObjectsDir is null)
                {
                    // The method contains no await, so the whole scan, including these blocking
                    // sleeps, runs synchronously on the caller's thread; a sleep also follows the
                    // final failed attempt.
                    Thread.Sleep(hostSettings.ScanRetrySleep);
                }
                else
                {
                    if (m_Logger != null) m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::TryGetOpcUaServerNodeListAync() Method Scan node found", "FDI Method", TraceEventType.Information));
                    gotAll = true;
                    break;//found all
                }
            }

            if (m_Logger != null) m_Logger.Log(new CommServerLogEntry("GenericFdiCommServer::TryGetOpcUaServerNodeListAync(-) ", "FDI Method", TraceEventType.Information));
            // The list is the one from the last attempt, so a false result can still carry the
            // nodes that were found.
            return (gotAll, serverNodeRefDescList);
        }


        #endregion
    }
}
