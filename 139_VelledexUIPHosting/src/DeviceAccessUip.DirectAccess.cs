/*
 * Forwards FDI direct-access calls to an activity manager: raw XML transfers, leaving direct
 * access, and taking a lock on the connected device. Transfer and exit call the activity manager's
 * Begin and End pair back to back inside the Begin method, so the work is finished before the
 * AsyncResult is returned. The returned status is mapped to FDI exception types and stored in the
 * AsyncResult, and the matching End method reads it back through EndInvoke. Lock initialisation is
 * instead queued on the thread pool, where DoInitLock completes the AsyncResult. Every operation
 * targets the path built from ConnectedDeviceSystemId and shares callContext, activityManager,
 * trace and logger, and transfers also report their COMMAND and REQUEST attributes to
 * commandObserver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics;
using Fdi.DeviceAccess;
using Fdi;
using Fdi.Frame;
using Velledex.CCS.Common.Contexts;
using Velledex.UipHosting.Logging;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.UIPHosting
   {
      #region UIP Device Access

      public partial class DeviceAccessUip : IDeviceAccess, IDeviceModel, IDirectAccess, IAccessControl
      {
         /// <summary>
         /// COMMAND value that still reaches the observer when the communication manager reports a
         /// transfer as pending; other pending commands are not reported.
         /// </summary>
         private const int SignalCommsStartCommand = 6;

         /// <summary>
         /// Status code carried by FdiServiceResultException when a failed transfer's status is
         /// neither an information-model nor a communication-manager status.
         /// </summary>
         private const StatusCode ConfigurationErrorStatus = unchecked((StatusCode)0x80890000);

         #region Transfer Methods

         #region Async <string> Transfer

         /// <summary>
         /// Blocks until the activity manager answers, because its Begin and End calls run back to
         /// back here, then hands back an AsyncResult holding the received data or a mapped
         /// exception.
         /// </summary>
         public IAsyncResult BeginTransfer(string sendData, AsyncCallback callback, object asyncState)
         {
            // Device node address, e.g. system id DEV1 gives "/Objects/DeviceSet/DEV1".
            var devicePath = "/Objects/DeviceSet/" + ConnectedDeviceSystemId;

            trace.TraceEvent(TraceEventTypes.Verbose, "UIP Hosting - DeviceAccess", String.Format("BeginTransfer - context[{0}]", callContext));

            // set up the async result object
            var asyncResult = new AsyncResult<string>(callback, asyncState);

            TransferResult result = null;

            FdiException exception = null;

            try
            {
               // Bundles root node id, device path, call context, the raw payload and the system
               // id for the activity manager.
               var transferSpecifier = new TransferSpecifier(activityManager.RootNodeId, devicePath, callContext, sendData, ConnectedDeviceSystemId);

               // The callback is empty because EndTransfer on the next line waits for the result
               // directly.
               var resultOfIAsyncResult = activityManager.BeginTransfer(transferSpecifier, _ => { }, null);

               result = activityManager.EndTransfer(resultOfIAsyncResult);
            }
            catch (Exception  e)
            {
               trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginTransfer", "Issue in BeginTransfer operation: " + e.StackTrace);

               // Completes with no data and FdiUnexpectedErrorException; result stays null, so the
               // completion at the end is skipped.
               asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException(), true);
            }

            exception = null;

            // A null result is only traced; nothing here completes the AsyncResult.
            if (result == null)
            {
               trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginTransfer", "BeginTransfer operation failed due to null result from CCS.");
            }

            else if (!result.Status.IsSuccessful)
            {
               // Information-model statuses map as follows: already locked to
               // FdiAlreadyLockedException, invalid state to FdiLockRequiredException, invalid
               // operation to FdiNotSupportedException, direct access already active or not active
               // to FdiInvalidStateException, and anything else to plain FdiException.
               if (result.Status.StatusData is InformationModelStatus)
               {
                  var infoMStatus = (InformationModelStatus)result.Status.StatusData;

                  trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginTransfer", "Unsuccessful BeginTransfer operation. Status: " + infoMStatus.ToString());

                  switch (infoMStatus)
                  {
                     case InformationModelStatus.NodeAlreadyLocked:
                        exception = new FdiAlreadyLockedException();
                        break;

                     case InformationModelStatus.InvalidState:
                        exception = new FdiLockRequiredException();
                        break;

                     case InformationModelStatus.InvalidNodeOperation:
                        exception = new FdiNotSupportedException();
                        break;

                     case InformationModelStatus.DirectAccessAlreadyActive:
                     case InformationModelStatus.DirectAccessNotActive:
                        exception = new FdiInvalidStateException();
                        break;

                     default:
                        exception = new FdiException();
                        break;
                  }

               }

               else if (result.Status.StatusData is CommunicationManagerStatus)
               {
                  // A communication-manager status sets no exception, so the caller gets
                  // ReceiveData without an error even though the status was unsuccessful.
                  var statusCode = (CommunicationManagerStatus)result.Status.StatusData;

                  trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginTransfer", "Unsuccessful BeginTransfer operation. Status: " + statusCode.ToString());

                  if (statusCode == CommunicationManagerStatus.TransferPending)
                  {
                     // This runs outside the try, so malformed XML from XElement.Parse, or a
                     // non-numeric COMMAND in Convert.ToInt32, throws out of BeginTransfer itself.
                     var request = XElement.Parse(sendData);
                     var commandAttribute = request.Attribute("COMMAND");
                     var requestAttribute = request.Attribute("REQUEST");

                     if ((commandAttribute != null) && (requestAttribute != null) && (Convert.ToInt32(commandAttribute.Value) == SignalCommsStartCommand))
                     {
                        // The ?. skips the notification when no observer is set.
                        commandObserver?.NotifyTransferCommand(new TransferData(commandAttribute.Value, requestAttribute.Value));
                     }
                  }
               }
               else
               {
                  trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginTransfer", "Unsuccessful BeginTransfer operation. Status: " + result.Status.StatusData.ToString());

                  // Unrecognised status types become a service-result exception carrying
                  // ConfigurationErrorStatus.
                  exception = new FdiServiceResultException("operation was unsuccessful", null, ConfigurationErrorStatus);
               }
            }
            else
            {
               trace.TraceEvent(TraceEventTypes.Verbose, "UIP Hosting - BeginTransfer", "Successful BeginTransfer operation.");

               // On success every request with both COMMAND and REQUEST attributes is reported,
               // whatever the command number; a request lacking either attribute is not reported.
               var request = XElement.Parse(sendData);
               var commandAttribute = request.Attribute("COMMAND");
               var requestAttribute = request.Attribute("REQUEST");

               if ((commandAttribute != null) && (requestAttribute != null))
               {
                  commandObserver?.NotifyTransferCommand(new TransferData(commandAttribute.Value, requestAttribute.Value));
               }
            }

            if (result != null)
            {
               // The received data is stored even when an exception was mapped above, so both
               // travel together to EndInvoke.
               asyncResult.SetAsCompleted(result.ReceiveData, exception, true);
            }

            return asyncResult;
         }

         /// <summary>
         /// Reads back what BeginTransfer stored through SetAsCompleted; a handle not created by
         /// BeginTransfer makes the as-cast yield null.
         /// </summary>
         public String EndTransfer(IAsyncResult asyncResult)
         {
            var transferResult = asyncResult as AsyncResult<string>;

            return transferResult.EndInvoke();
         }
         #endregion

         #endregion
         #region Direct Access Methods

         #region Async Exit Direct Access

         /// <summary>
         /// Follows the same blocking pattern as BeginTransfer and forwards invalidateCache inside
         /// the exit specifier.
         /// </summary>
         public IAsyncResult BeginExitDirectAccess(Boolean invalidateCache, AsyncCallback callback, Object asyncState)
         {
            trace.TraceEvent(TraceEventTypes.Verbose, "UIP Hosting - DeviceAccess", String.Format("BeginExitDirectAccess - invalidateCache[{0}]", invalidateCache));

            var devicePath = "/Objects/DeviceSet/" + ConnectedDeviceSystemId;

            // set up the async result object

            var asyncResult = new AsyncResult<Boolean>(callback, asyncState);

            DirectAccessResult result = null;

            FdiException exception = null;

            try
            {
               var resultOfIAsyncResult = activityManager.BeginExitDirectAccess(new ExitDirectAccessSpecifier(activityManager.RootNodeId, devicePath, callContext, invalidateCache, ConnectedDeviceSystemId), _ => { }, null);

               result = activityManager.EndExitDirectAccess(resultOfIAsyncResult);
            }
            catch (Exception e)
            {
               trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginExitDirectAccess", "Issue in BeginExitDirectAccess operation: " + e.StackTrace);

               // Completes with false and FdiUnexpectedErrorException; result stays null, so the
               // later completion is skipped.
               asyncResult.SetAsCompleted(false, new FdiUnexpectedErrorException(), true);
            }

            exception = null;

            if (result == null)
            {
               trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginExitDirectAccess", "Unsuccessful BeginExitDirectAccess operation");
            }
            else if (result.Status.IsSuccessful == true)
            {
               trace.TraceEvent(TraceEventTypes.Verbose, "UIP Hosting - BeginExitDirectAccess", "Successful BeginExitDirectAccess operation");
               // Only a successful exit clears _directAccessEntered; every failure leaves the flag
               // unchanged.
               _directAccessEntered = false;
            }
            else if (result.Status.StatusData is InformationModelStatus)
            {
               var infoMStatus = (InformationModelStatus)result.Status.StatusData;

               trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginExitDirectAccess", "Unsuccessful BeginExitDirectAccess operation. Status: " + infoMStatus.ToString());
               // Unlike the transfer mapping, DirectAccessAlreadyActive has no case here and falls
               // to the default FdiException.
               switch (infoMStatus)
               {
                  case InformationModelStatus.InvalidState:
                     exception = new FdiLockRequiredException();
                     break;

                  case InformationModelStatus.NodeAlreadyLocked:
                     exception = new FdiAlreadyLockedException();
                     break;

                  case InformationModelStatus.InvalidNodeOperation:
                     exception = new FdiNotSupportedException();
                     break;

                  case InformationModelStatus.DirectAccessNotActive:
                     exception = new FdiInvalidStateException();
                     break;

                  default:
                     exception = new FdiException();
                     break;
               }
            }
            else
            {
               // Any status that is not an information-model status becomes a plain FdiException.
               exception = new FdiException();
            }
            if (result != null)
            {
               // The stored value is the status success flag, so callers get true with no
               // exception, or false with the mapped one.
               asyncResult.SetAsCompleted(result.Status.IsSuccessful, exception, true);
            }
            return asyncResult;
         }

         /// <summary>
         /// The boolean stored by BeginExitDirectAccess is discarded; only the EndInvoke call
         /// itself remains.
         /// </summary>
         public void EndExitDirectAccess(IAsyncResult asyncResult)
         {
            var boolResult = asyncResult as AsyncResult<Boolean>;

            boolResult.EndInvoke();
         }

         #endregion

         #endregion

         #region Lock

         /// <summary>
         /// The lock always targets the device node, not the requested node; only node.UseOnline is
         /// carried over, although the trace logs the requested path. The call returns at once, and
         /// the work runs on a pool thread.
         /// </summary>
         public IAsyncResult BeginInitLock(NodeSpecifier node, String context, AsyncCallback callback, Object asyncState)
         {
            var useOnline = node.UseOnline;

            var devicePath = "/Objects/DeviceSet/" + ConnectedDeviceSystemId;

            var deviceNode = new NodeSpecifier(devicePath, node.UseOnline);

            trace.TraceEvent(TraceEventTypes.Verbose, "UIP Hosting - BeginInitLock", String.Format("BeginBrowse - NodePath[{0}], UseOnline[{1}]", node.NodePath, node.UseOnline));

            var asyncResult = new AsyncResult<LockResult>(callback, asyncState);

            // A tuple carries the device node and the AsyncResult, because QueueUserWorkItem
            // passes a single state object.
            System.Threading.ThreadPool.QueueUserWorkItem(DoInitLock, new Tuple<NodeSpecifier, AsyncResult<LockResult>>(deviceNode,asyncResult));

            return asyncResult;
         }

         /// <summary>
         /// Runs on a pool thread, and each path through it completes the AsyncResult exactly once
         /// before returning.
         /// </summary>
         private void DoInitLock(object context)
         {
            var parameters = (Tuple<NodeSpecifier, AsyncResult<LockResult>>)context;

            var deviceNode = parameters.Item1;
            var asyncResult = parameters.Item2;

            // Uses the device path from BeginInitLock together with the shared call context.
            LockSpecifier lockSpecifier = new LockSpecifier(activityManager.RootNodeId, deviceNode.NodePath, callContext, this.ConnectedDeviceSystemId);

            LockResult result = null;

            try
            {
               result = InternalLockManager.InitLock(lockSpecifier);
            }
            catch (Exception)
            {
               // result is still null here, so the caller receives no lock result, only the
               // exception.
               asyncResult.SetAsCompleted(result, new FdiUnexpectedErrorException(), true);

               return;
            }

            if (result.Status.IsSuccessful)
            {
               var info = new UipHostLogEntry("UIP Hosting DoInitLock - lock Is On ".ToString(), TraceEventType.Information);

               logger.Log(info);
            }
            else
            {
               var infoResult = new UipHostLogEntry("UIP Hosting - DoInitLock".ToString(), TraceEventType.Information);

               // Failure entries attach the raw status so it can be inspected in the log.
               infoResult.ExtendedProperties.Add("Status", result.Status);

               logger.Log(infoResult);
            }

            // A lock already held by this same user (the device screen's) counts as success, and the
            // caller receives the result without an exception. The cast assumes a failed lock always
            // carries an information-model status.
            if (!result.Status.IsSuccessful && ((InformationModelStatus)result.Status.StatusData == InformationModelStatus.FdiLockAlreadyOwned))
            {
               asyncResult.SetAsCompleted(result, null, true);

               return;
            }

            // Reached only after the already-owned check, so a plain success also completes
            // without an exception.
            if (result.Status.IsSuccessful)
            {
               asyncResult.SetAsCompleted(result, null, true);

               return;
            }

            FdiException exception;

            // Undefined and LockAccessDenied become FdiUnexpectedErrorException with distinct
            // messages, an invalid path becomes FdiInvalidNodeException, InvalidState becomes
            // FdiNotSupportedException "Node Not Locked", and any other status falls back to a
            // generic unexpected error.
            switch ((InformationModelStatus)result.Status.StatusData)
            {
               case InformationModelStatus.Undefined:
                  exception = new FdiUnexpectedErrorException("Unknown Lock error");
                  break;

               case InformationModelStatus.InvalidNodePath:
                  exception = new FdiInvalidNodeException("Invalid Node path");
                  break;

               case InformationModelStatus.LockAccessDenied:
                  exception = new FdiUnexpectedErrorException("Lock Access Denied");
                  break;

               case InformationModelStatus.InvalidState:
                  exception = new FdiNotSupportedException("Node Not Locked");
                  break;

               default:
                  {
                     exception = new FdiUnexpectedErrorException("Unexpected Error in Node path locking");
                  }
                  break;
            }

            // The failure is both traced and logged with the mapped exception before completing.
            trace.TraceData(TraceEventTypes.Error, "UIP Hosting - DoInitLock", "Failed InitLock operation");

            var log = new UipHostLogEntry("UIP Hosting - DoInitLock failed", TraceEventType.Error);

            log.ExtendedProperties.Add("Exception", exception);

            logger.Log(log);

            // The failed LockResult is handed back together with the exception.
            asyncResult.SetAsCompleted(result, exception, true);
         }
         #endregion
      }

      #endregion

   }
