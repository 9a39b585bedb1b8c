/*
 * Sends device requests through the communication manager in the Begin/End async pattern and turns
 * replies into locally stored values and value notifications. BeginSendCommand and
 * BeginSendSourceRequest build a request with the Translator and hand it to
 * CommunicationManager.BeginSendRequest. The state they pass along is a tuple of the request, the
 * caller's AsyncResult and the call context. When building or sending fails, they complete the
 * caller's result themselves with an error status. CompleteSendRequest unpacks a tuple of the
 * command shape, ends the send, parses the reply, stores each value, raises written and changed
 * notifications and completes the caller's result. Callers collect results through the matching
 * End method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status.StatusCodes;

public partial class OnlineDataSource : IOnlineDataSource, IDataSource, IDataNotification, IDisposable, IScannable
{
   /// <summary>
   /// Finishes a command send: it maps the outcome of EndSendRequest and reply parsing onto
   /// per-item values and a StatusSnapshot, then completes the caller's AsyncResult in the finally
   /// block on every handled path.
   /// </summary>
   private void CompleteSendRequest(object argument)
   {
      #region Variable declarations
         var sendAsyncResult = (IAsyncResult)argument;
         // The AsyncState must be the three-part tuple that BeginSendCommand builds. These casts
         // run before the try block, so a state of another shape throws out of this method instead
         // of completing the result.
         var requestState = (Tuple<AsyncRefIdPair, AsyncResult<StatusSnapshot>, CallContext>)sendAsyncResult.AsyncState;
         var operationData = requestState.Item1;
         var asyncResult = requestState.Item2;
         var systemId = WorkspaceDirector.View.SystemId;
      #endregion

         var requestOperation = ((OperationRequest)operationData).Operation;
         // The flag is true only for Write and Command operations, so reads leave it false.
         var valuechangedEvtArgs = new ValueChangedEventArgs(systemId, requestOperation == RequestOperation.Write || requestOperation == RequestOperation.Command);

         // Starts empty so that the catch blocks can still project over it when GetReferences
         // itself throws.
         var valueList = new List<IdedValueItemReferenceIdentifier>();
         var calcContext = ((OperationRequest)operationData).CallContext;

         var returnStatus = new StatusSnapshot();
         bool successfulStatus = false;

         try
         {
            // The references are taken before the send is ended, so the error branches can give
            // every requested item an error value.
            valueList = operationData.GetReferences().ToList();
            SendRequestResult sendResult = CommunicationManager.EndSendRequest(sendAsyncResult); //throws ObjectDisposedException

            if (sendResult.Status.IsSuccessful)
            {
               List<ParsedResponseEntry> parameters;
               long aTtmTicks;

               // Yields the overall reply quality and fills in the parsed entries and a tick
               // value. A null entry list means the reply could not be parsed.
               DataQuality replyQuality = Translator.ParseResponseQuality(operationData, sendResult.Response, out parameters, out aTtmTicks);

               if (parameters != null)
               {
                  foreach (var parameter in parameters)
                  {
                     // Entries that are not DdValueItem are skipped: they are neither stored nor
                     // notified.
                     var valueItem = parameter as DdValueItem;
                     if (valueItem == null)
                     {
                        continue;
                     }

                     // An item error is only reported while the reply itself is usable
                     DataQuality quality = (valueItem.Quality.IsError && replyQuality.IsUsable) ? valueItem.Quality : replyQuality;
                     // The timestamp is the local receive time in UTC.
                     var valueToUpdate = new SourceValue(valueItem.Value, quality, DateTime.UtcNow);
                     // Each value is stored under its reference and queued for the change
                     // notification with the same SourceValue instance.
                     StoreLocalValue(calcContext, quality, valueItem.ReferenceId, valueToUpdate);
                     valuechangedEvtArgs.ValueList.Add(new ValueChange(valueItem.ReferenceId, null,
                         "ParameterValue", valueToUpdate, calcContext));
                  }

                  // An empty but non-null entry list still counts as success, though no
                  // notification is raised because ValueList stays empty.
                  successfulStatus = true;
                  returnStatus.Sequence2 = aTtmTicks;
               }
               else
               {
                  // Without parsed entries, each requested reference receives a value that carries
                  // only the reply quality, and the overall result is marked as not parsed.
                  valuechangedEvtArgs.ValueList.AddRange(valueList.Select(x => new ValueChange(x, null, null, new SourceValue(replyQuality, DateTime.UtcNow), calcContext)));
                  returnStatus.Status.StatusData = ConfigurationStatusCode.RESPONSE_NOT_PARSED;
               }
            }
            else
            {
               // A failed send turns the device status into an error quality for each requested
               // reference.
               valuechangedEvtArgs.ValueList.AddRange(valueList.Select(x => new ValueChange(x, null, null, new SourceValue(CreateDeviceServiceErrorConfigurationStatus(sendResult.Status), DateTime.UtcNow), calcContext)));
               returnStatus.Status.StatusData = ConfigurationStatusCode.COMMAND_SEND_FAILED;
            }
         }
         catch (ObjectDisposedException) //end of send request
         {
            // Any values already queued are dropped, so no notifications fire after disposal. Only
            // the status reports the failure.
            valuechangedEvtArgs.ValueList.Clear();
            returnStatus.Status.StatusData = ConfigurationStatusCode.NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS;
         }
         catch (StatusException exception)
         {
            var logentry = new LogEntry("Unable to parse reply.", TraceEventType.Error);
            logentry.ExtendedProperties.Add("Exception", exception);

            if (Logger.ShouldLog(logentry))
            {
               Logger.Log(logentry);
            }

            // Items carry the exception's own status. If GetReferences threw, valueList is empty
            // and nothing is notified.
            valuechangedEvtArgs.ValueList.AddRange(valueList.Select(x => new ValueChange(x, null, null, new SourceValue(CreateDeviceServiceErrorConfigurationStatus(exception.Status), DateTime.UtcNow), calcContext)));
            returnStatus.Status.StatusData = ConfigurationStatusCode.NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS;
         }
         catch (Exception exception)
         {
            var logentry = new LogEntry("Unable to parse reply", TraceEventType.Error);
            logentry.ExtendedProperties.Add("Exception", exception);

            if (Logger.ShouldLog(logentry))
            {
               Logger.Log(logentry);
            }
            // Any other exception gets one shared communication-error quality for all items.
            DataQuality qualityForException = new DataQuality(additionalInformation: new ConfigurationStatus(ConfigurationStatusCode.NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS));
            valuechangedEvtArgs.ValueList.AddRange(valueList.Select(x => new ValueChange(x, null, null, new SourceValue(qualityForException, DateTime.UtcNow), calcContext)));
            returnStatus.Status.StatusData = ConfigurationStatusCode.NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS;
         }
         finally
         {
            // The notifications fire only when at least one value change was queued.
            if (valuechangedEvtArgs.ValueList.Any()) // Check if any values are changed
            {
               if (valuechangedEvtArgs.IsBuiltinSendWriteCmd)
               {
                  // The written notification is raised before the general change notification.
                  OnNotifyValueWritten(valuechangedEvtArgs);
               }

               OnNotifyValueChanged(valuechangedEvtArgs);
            }
            // IsSuccessful is true only when the reply was parsed into a non-null entry list. All
            // other paths leave it false.
            returnStatus.Status.IsSuccessful = successfulStatus;

            asyncResult.SetAsCompleted(returnStatus, null, false);
         }
   }

   /// <summary>
   /// Starts a send for a command number. Only the request creation and the send start run here,
   /// and reply handling happens through QueueSendWithResponseCallback. Failures are never thrown;
   /// they complete the returned result at once. The only exception is a null callback, which
   /// throws.
   /// </summary>
   public IAsyncResult BeginSendCommand(uint commandNumber, CallHandleContext context, AsyncCallback callback, object state)
   {
      if (callback == null)
      {
         throw new ArgumentNullException(nameof(callback));
      }

      // The result is created before the try block so every failure branch can complete it.
      var asyncResult = new AsyncResult<StatusSnapshot>(callback, state);

      var systemId = WorkspaceDirector.View.SystemId;

      try
      {
         // The cast uses as, so a request of any other type is treated as not created.
         var operationDescriptor = Translator.CreateReadRequest(context, commandNumber) as AsyncRefIdPair;

         if (operationDescriptor != null)
         {
            var requestSpecifier = new SendRequestSpecifier(systemId, operationDescriptor.Request, context.Context);
            // The tuple shape here is the one CompleteSendRequest casts its AsyncState to.
            CommunicationManager.BeginSendRequest(requestSpecifier, QueueSendWithResponseCallback, new Tuple<AsyncRefIdPair, AsyncResult<StatusSnapshot>, CallContext>(operationDescriptor, asyncResult, context.Context));
         }
         else
         {
            var logentry = new LogEntry("Unable to create a SendCommand request", TraceEventType.Error);

            if (Logger.ShouldLog(logentry))
            {
               Logger.Log(logentry);
            }

            var result = new StatusSnapshot();
            result.Status = new Status(ConfigurationStatusCode.COMMAND_REQUEST_NOT_CREATED, StatusType.Error, false);
            // The result is completed inline with an error status and an InvalidOperationException
            // attached.
            asyncResult.SetAsCompleted(result, new InvalidOperationException("no request created while sending a command"), true);
         }
      }
      catch (ObjectDisposedException)
      {
         var result = new StatusSnapshot();
         result.Status = new Status(ConfigurationStatusCode.NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS, StatusType.Error, false);
         asyncResult.SetAsCompleted(result, new InvalidOperationException("Object Disposed while sending a command"), true);
      }
      catch (StatusException exception)
      {
         var logentry = new LogEntry("Status exception caught", TraceEventType.Error);
         logentry.ExtendedProperties.Add("Exception", exception);

         if (Logger.ShouldLog(logentry))
         {
            Logger.Log(logentry);
         }
         var result = new StatusSnapshot();
         result.Status = exception.Status;
         asyncResult.SetAsCompleted(result, new InvalidOperationException("status exception while sending a command"), true);
      }
      catch (Exception exception)
      {
         var logentry = new LogEntry("Exception caught", TraceEventType.Error);
         logentry.ExtendedProperties.Add("Exception", exception);

         if (Logger.ShouldLog(logentry))
         {
            Logger.Log(logentry);
         }
         var result = new StatusSnapshot();
         result.Status = new Status(ConfigurationStatusCode.NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS, StatusType.Error, false);
         asyncResult.SetAsCompleted(result, new InvalidOperationException("exception while sending a command"), true);
      }

      // The same result object is returned whether the send is pending or already completed with
      // an error.
      return asyncResult;
   }

   /// <summary>
   /// Throws when the handle was not produced by a StatusSnapshot-typed Begin call, and otherwise
   /// hands off to EndInvoke.
   /// </summary>
   public StatusSnapshot EndSendCommand(IAsyncResult ar)
   {
         AsyncResult<StatusSnapshot> asyncResult = (ar as AsyncResult<StatusSnapshot>);

         if (asyncResult == null)
         {
            throw new InvalidOperationException("Could not find correct asyncResult");
         }

         return asyncResult.EndInvoke();
   }

   /// <summary>
   /// Sends a payload either to the device or, when the Translator returns a local DdRequest,
   /// applies a write locally without any communication. Failures never throw to the caller except
   /// null arguments; they complete the result with an error status.
   /// </summary>
   public IAsyncResult BeginSendSourceRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, Object state)
   {
      if (requestPayload == null)
      {
         throw new ArgumentNullException(nameof(requestPayload));
      }

      if (callback == null)
      {
         throw new ArgumentNullException(nameof(callback));
      }

      var asyncResult = new AsyncResult<SendCommRequestSourceValueResult>(callback, state);

      var systemId = WorkspaceDirector.View.SystemId;

      try
      {
         // The Translator returns either an AsyncRefIdPair for a device request or a DdRequest for
         // a local item. The direct cast at the local branch relies on this.
         OperationRequest operationData = Translator.CreateSendRequest(context, requestPayload);

         var operationDescriptor = operationData as AsyncRefIdPair;
         if (operationDescriptor != null)
         {
            var requestSpecifier = new SendRequestSpecifier(systemId, operationDescriptor.Request, context.Context);

            CommunicationManager.BeginSendRequest(requestSpecifier, QueueSendSourceValueCallback, new Tuple<AsyncRefIdPair, AsyncResult<SendCommRequestSourceValueResult>, CallContext>(operationDescriptor, asyncResult, context.Context));
         }
         else
         {
            #region Local Request code is used to emulate the Writing of values to a device, when creating a Local Request for Write.
            // The request carries the item reference and the value to write,
            // no command is sent to the device.

            var operationDescriptorForDdItem = (DdRequest)operationData;

            // Only writes are emulated. Any other operation throws NotImplementedException, which
            // the general catch below turns into a NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS
            // result, so the caller sees a status rather than an exception.
            if (operationDescriptorForDdItem.Operation == RequestOperation.Write){

                  var res = new List<CommRequestSourceValueResult>();
                  // The single result entry echoes back the written reference and value.
                  res.Add(new CommRequestSourceValueResult((DdItemReferenceIdentifier)operationDescriptorForDdItem.ValueReference, operationDescriptorForDdItem.SourceValue));
                  // The write reports a default status and an empty byte list, since no reply
                  // exists.
                  var resultVal = new SendCommRequestSourceValueResult(new ConfigurationStatus(), res, new List<byte>());

                  // The value is stored with the quality it already carries, the same way a device
                  // reply is stored.
                  StoreLocalValue(context, operationDescriptorForDdItem.SourceValue.Quality, operationDescriptorForDdItem.ValueReference, operationDescriptorForDdItem.SourceValue);

                  // Inside this branch the flag is always true, because the operation is Write.
                  var valuechangedEvtArgs = new ValueChangedEventArgs(WorkspaceDirector.View.SystemId, operationDescriptorForDdItem.Operation == RequestOperation.Write);
                  valuechangedEvtArgs.ValueList.Add(new ValueChange(operationDescriptorForDdItem.ValueReference,
                           null, "ParameterValue", operationDescriptorForDdItem.SourceValue, context));

                  OnNotifyValueWritten(valuechangedEvtArgs);
                  OnNotifyValueChanged(valuechangedEvtArgs);

                  // The local write completes the caller's result inline, before this method
                  // returns.
                  asyncResult.SetAsCompleted(resultVal, null, true);
            }
            else{
                  throw new NotImplementedException("Currently SendSourceRequest for Local Variable requests is only implmented for Write Operations.");
            }

            #endregion
         }
      }
      catch (ObjectDisposedException)
      {
         // The error results carry null lists instead of empty ones, so callers must check them
         // before use.
         var result = new SendCommRequestSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS), null, null);
         asyncResult.SetAsCompleted(result, null, true);
      }
      catch (StatusException exception)
      {
         var logentry = new LogEntry("Status exception caught", TraceEventType.Error);
         logentry.ExtendedProperties.Add("Exception", exception);

         if (Logger.ShouldLog(logentry))
         {
            Logger.Log(logentry);
         }
         var result = new SendCommRequestSourceValueResult(exception.Status, null, null);

         asyncResult.SetAsCompleted(result, null, true);
      }
      catch (Exception exception)
      {
         var logentry = new LogEntry("Exception caught", TraceEventType.Error);
         logentry.ExtendedProperties.Add("Exception", exception);

         if (Logger.ShouldLog(logentry))
         {
            Logger.Log(logentry);
         }
         var result = new SendCommRequestSourceValueResult(new ConfigurationStatus(ConfigurationStatusCode.NETWORK_AND_SOFTWARE_COMMUNICATION_STATUS), null, null);
         asyncResult.SetAsCompleted(result, null, true);

      }

      return asyncResult;
   }

   /// <summary>
   /// Unlike EndSendCommand, a handle of the wrong type yields null instead of an exception.
   /// </summary>
   public SendCommRequestSourceValueResult EndSendSourceRequest(IAsyncResult ar)
   {
         AsyncResult<SendCommRequestSourceValueResult> asyncResult = (ar as AsyncResult<SendCommRequestSourceValueResult>);

         if (asyncResult != null)
         {
            return asyncResult.EndInvoke();
         }

         return null;
   }

   /// <summary>
   /// Sends a raw request.
   /// </summary>
   /// <param name="request">The request.</param>
   /// <param name="context">The call handle context.</param>
   /// <param name="callback">The callback.</param>
   /// <param name="state">The state.</param>
   public IAsyncResult BeginSendSourceRawRequest(RequestBase request, CallHandleContext context, AsyncCallback callback, object state)
   {
     #region Variable Declarations

     var systemId = WorkspaceDirector.View.SystemId;

     var asyncResult = new AsyncResult<SendRequestResult>(callback, state);

     #endregion
     // Unlike the other Begin methods, there are no argument checks and no try block here.
     // Exceptions from building the specifier or from BeginSendRequest reach the caller directly.
     SendRequestSpecifier requestSpecifier = new SendRequestSpecifier(systemId, request, context.Context);
     // This state tuple holds only the result and the call context, not the request, so its
     // callback cannot recover the request from the state.
     Tuple<AsyncResult<SendRequestResult>, CallContext> requestState = new Tuple<AsyncResult<SendRequestResult>, CallContext>(asyncResult, context.Context);
     CommunicationManager.BeginSendRequest(requestSpecifier, QueueSendSourceRawCallback, requestState);

     return asyncResult;
   }
}
