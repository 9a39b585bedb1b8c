/*
 * Releases a device lock asynchronously and finishes lock calls begun elsewhere. BeginExitLock
 * checks that the node is the device root and maps it to the connected device's path under the
 * device set. It then queues DoExitLock on the thread pool and returns the pending result straight
 * away. DoExitLock calls the internal lock manager, logs the outcome, and completes the pending
 * result, turning a failed status into an Fdi exception. The End methods take back the result
 * object that their matching Begin call returned.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.UipHosting.Logging;
using Fdi;
using Fdi.DeviceAccess;
using Fdi.Frame;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Velledex.UIPHosting
{
    public partial class DeviceAccessUip : IDeviceAccess, IDeviceModel, IDirectAccess, IAccessControl
    {
        /// <summary>
        /// The argument must be the AsyncResult&lt;LockResult&gt; that the matching begin call
        /// handed out; any other IAsyncResult type fails the cast with InvalidCastException. The
        /// LockResult itself is not returned to the caller.
        /// </summary>
        public void EndInitLock(IAsyncResult asyncResult)
        {
            ((AsyncResult<LockResult>)asyncResult).EndInvoke();
        }

        public IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState)
        {
            AsyncResult<UnlockResult> asyncResult = new AsyncResult<UnlockResult>(callback, asyncState);
            // Only the device's root ("/", or "" as a UIP may name it) is accepted; any other node
            // completes at once with an error and no background work is queued.
            if (node.NodePath != "/" && node.NodePath != string.Empty)
            {
                asyncResult.SetAsCompleted(null, new FdiException("FdiInvalidStateException the Node is invalid."), false);
                return asyncResult;
            }
            // A root request becomes the device node path, so a system id of "D1" gives
            // "/Objects/DeviceSet/D1"; the caller's UseOnline flag is carried over unchanged.
            NodeSpecifier param = new NodeSpecifier("/Objects/DeviceSet/" + ConnectedDeviceSystemId, node.UseOnline);
            trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - BeginExitLock", $"BeginExitLock - NodePath[{node.NodePath}], UseOnline[{node.UseOnline}]");
            // WaitCallback takes a single object, so the mapped node and the pending result travel
            // together in one tuple. The caller may receive asyncResult before the unlock has run.
            ThreadPool.QueueUserWorkItem(DoExitLock, new Tuple<NodeSpecifier, AsyncResult<UnlockResult>>(param, asyncResult));
            return asyncResult;
        }

        private void DoExitLock(object state)
        {
            try
            {
                Tuple<NodeSpecifier, AsyncResult<UnlockResult>> tuple = (Tuple<NodeSpecifier, AsyncResult<UnlockResult>>)state;
                NodeSpecifier item = tuple.Item1;
                // The unlock request combines the activity manager's root node id, the mapped
                // path, the shared call context and the connected system id.
                UnlockSpecifier specifier = new UnlockSpecifier(activityManager.RootNodeId, item.NodePath, callContext, ConnectedDeviceSystemId);
                UnlockResult unlockResult = null;
                try
                {
                    // If Exitlock throws, unlockResult is still null, so the result is completed
                    // with null and a generic unexpected error.
                    unlockResult = InternalLockManager.Exitlock(specifier);
                }
                catch (Exception exception)
                {
                    UipHostLogEntry uipHostLogEntry = new UipHostLogEntry("UIP Hosting - DoExitLock failed", TraceEventType.Error);
                    uipHostLogEntry.ExtendedProperties.Add("Exception", exception);
                    logger.Log(uipHostLogEntry);
                    tuple.Item2.SetAsCompleted(unlockResult, new FdiUnexpectedErrorException(), true);
                    return;
                }
                // These branches only log; whether the call counts as a success is decided below.
                // A failed status is logged at Information level together with its status.
                if (unlockResult.Status.IsSuccessful)
                {
                    UipHostLogEntry uipHostLogEntry = new UipHostLogEntry("UIP Hosting DoExitLock - lock Is off ".ToString(), TraceEventType.Information);
                    logger.Log(uipHostLogEntry);
                }
                else
                {
                    UipHostLogEntry uipHostLogEntry2 = new UipHostLogEntry("UIP Hosting - DoExitLock failed".ToString(), TraceEventType.Information);
                    IDictionary<string, object> extendedProperties = uipHostLogEntry2.ExtendedProperties;
                    if (extendedProperties != null)
                    {
                        extendedProperties.Add("Status", unlockResult.Status);
                    }
                    logger.Log(uipHostLogEntry2);
                }
                // Releasing a node that holds no lock is not treated as an error. For example, a
                // second exit on the same device reports NodeIsNotLocked and still completes
                // without an exception.
                if (unlockResult.Status.IsSuccessful || (InformationModelStatus)unlockResult.Status.StatusData == InformationModelStatus.NodeIsNotLocked)
                {
                    tuple.Item2.SetAsCompleted(unlockResult, null, false);
                    return;
                }
                Exception ex;
                InformationModelStatus informationModelStatus = (InformationModelStatus)unlockResult.Status.StatusData;
                // Every other status becomes an Fdi exception, and the UnlockResult is still
                // attached to the completed result. Success can reach this point only when
                // IsSuccessful is false while StatusData reads Success. LockOwnerMismatch is
                // reported as the node already being locked.
                switch (informationModelStatus)
                {
                    case InformationModelStatus.Success:
                        ex = new FdiUnexpectedErrorException("Unknown Lock error");
                        break;
                    case InformationModelStatus.InvalidNode:
                        ex = new FdiInvalidNodeException("FdiInvalidStateException");
                        break;
                    case InformationModelStatus.SubscriptionNotFound:
                        ex = new FdiUnexpectedErrorException("FdiUnexpectedErrorException");
                        break;
                    case InformationModelStatus.LockOwnerMismatch:
                        ex = new FdiAlreadyLockedException("Node Already Locked");
                        break;
                    case InformationModelStatus.NodeIsLocked:
                        ex = new FdiInvalidStateException("FdiInvalidStateException");
                        break;
                    default:
                        ex = new FdiUnexpectedErrorException("Unexpected Error in Node path locking");
                        break;
                }
                tuple.Item2.SetAsCompleted(unlockResult, ex, false);
            }
            catch (Exception)
            {
                // Errors at this level are traced, and the pending result, unless already
                // completed, is completed with a generic unexpected error.
                trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - DoExitLock", "Issue in DoExitLock");
                // The tuple variable is scoped inside the try, so state is cast again here. The
                // IsCompleted check avoids completing twice when the failure happened after the
                // result had already been set.
                AsyncResult<UnlockResult> asyncResult = ((Tuple<NodeSpecifier, AsyncResult<UnlockResult>>)state).Item2;
                if (!asyncResult.IsCompleted)
                {
                    asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException(), false);
                }
            }
        }

        /// <summary>
        /// Takes the same cast as EndInitLock but for AsyncResult&lt;UnlockResult&gt;; the
        /// UnlockResult is not handed back to the caller.
        /// </summary>
        public void EndExitLock(IAsyncResult asyncResult)
        {
            ((AsyncResult<UnlockResult>)asyncResult).EndInvoke();
        }
    }
}
