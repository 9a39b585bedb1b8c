/*
 * Serves a single "Value" attribute on configuration nodes by resolving the node's protocol
 * through the injected resolver. It covers both one-off reads and subscriptions. A read resolves
 * the value inside the Begin call and returns an async result that is already completed. A
 * subscribe resolves the same value and passes its ReadInfo, with the node's workspace handle and
 * configuration manager, to AttributeProviderHandler to start the read. Unsubscribe releases the
 * subscription ids held in the request's response. Errors thrown during resolution are logged and
 * turned into a non-good status instead of reaching the caller.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Async;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.InformationModel.Implementation;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

public class DefaultBlockMenuAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
   private readonly IProtocolResolver protocolResolver;
   private readonly IPublishHandlerFactory publishHandlerFactory;
   private readonly ILogger logger;

   /// <summary>
   /// The base receives the one-item list {"Value"}, and the attribute lists returned below read
   /// SubscribedNames from that base.
   /// </summary>
   public DefaultBlockMenuAttributeProvider(IProtocolResolver protocolResolver, ISubscriptionManager subscriptionManager, IPublishHandlerFactory publishHandlerFactory, ILogger logger) : base(logger, subscriptionManager, new List<string> { "Value" })
   {
      this.protocolResolver = protocolResolver;
      this.publishHandlerFactory = publishHandlerFactory;
      this.logger = logger;
   }

   public IEnumerable<string> GetReadableAttributes()
   {
      return SubscribedNames;
   }

   public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
   {
      // Single throws InvalidOperationException unless the specifier holds exactly one name; this
      // runs before the try, so that exception reaches the caller unconverted.
      var name = internalReadSpecifier.AttributeNames.Single();
      // Runs outside the try as well, so anything it throws propagates instead of becoming a
      // status.
      AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, SubscribedNames);
      var results = new List<AttributeReadResult>();
      AttributeReadResult attributeReadResult;
      try
      {
         // The cast to ConfigNodeAdapter sits inside the try, so a node of another type is caught
         // by the general handler and reported as a warning.
         var value = this.protocolResolver.ResolveProtocol((ConfigNodeAdapter)internalReadSpecifier.Node, internalReadSpecifier.CallContext, internalReadSpecifier.Protocol);
         attributeReadResult = new AttributeReadResult
         {
            AttributeName = name,
            Status = new Status(null, StatusType.Standard, true),
            AttributeValue = value
         };
      }
      catch (StatusException ex)
      {
         attributeReadResult = new AttributeReadResult() { AttributeName = "Value" };
         attributeReadResult.AttributeValue = null;
         // The StatusException's own status is nested inside the warning, so the caller can see
         // the underlying cause; the value stays null.
         attributeReadResult.Status = new Status(StatusCodes.InformationModelStatus.InformationModelWarning, StatusType.Standard, ex.Status, false);
         var logEntry = new LogEntry("Status Exception generating Default Block Menu UID.", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
         logEntry.ExtendedProperties.Add("Exception", ex);
         this.logger.Log(logEntry);
      }
      catch (Exception ex)
      {
         attributeReadResult = new AttributeReadResult() { AttributeName = "Value" };
         attributeReadResult.AttributeValue = null;
         // Same warning as above but with no nested status, since a general exception carries
         // none.
         attributeReadResult.Status = new Status(StatusCodes.InformationModelStatus.InformationModelWarning, StatusType.Standard, false);
         var logEntry = new LogEntry("Exception generating Default Block Menu UID.", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
         logEntry.ExtendedProperties.Add("Exception", ex);
         this.logger.Log(logEntry);
      }

      // The list always holds exactly one entry, either the resolved value or the failure result.
      results.Add(attributeReadResult);
      var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
      // The result is marked completed before it is returned, so the callback passed in is handed
      // to an operation that has already finished.
      asyncResult.SetAsCompleted(results, null, true);
      return asyncResult;
   }
   
   public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
   {
      // The cast only succeeds for the result object created by BeginReadAttributes; any other
      // IAsyncResult throws InvalidCastException.
      return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
   }

   public IEnumerable<string> GetSubscribableAttributes()
   {
      return SubscribedNames;
   }

   public IAsyncResult BeginSubscribe(INode internalNode, NodeConfiguration request, AsyncCallback callback, object state)
   {
      // The requested attribute is checked against SubscribedNames before the try, so a failure
      // here propagates directly.
      AttributeProviderHandler.CheckAttributeExists(request.GetNodeAttribute(), internalNode, SubscribedNames);
      var configNode = (ConfigNodeAdapter)internalNode;
      AsyncResult<StatusEntry> asyncResult;
      try
      {
         var value = this.protocolResolver.ResolveProtocol(configNode, request.GetCallContext(), request.GetProtocol());
         // The adapter is viewed as IConfigurationNode to supply the workspace handle and
         // configuration manager that the read needs.
         asyncResult = AttributeProviderHandler.BeginReadAttribute(request, value.ReadInfo, ((IConfigurationNode)configNode).WorkspaceHandle, ((IConfigurationNode)configNode).ConfigurationManager, this.publishHandlerFactory, callback, state);
      }
      catch (StatusException ex)
      {
         // Subscribe failures are reported as InformationModelError, whereas read failures above
         // use InformationModelWarning.
         var readResult = AttributeProviderHandler.CreateReadResult(new Status(StatusCodes.InformationModelStatus.InformationModelError, StatusType.Standard, ex.Status, false));
         asyncResult = new AsyncResult<StatusEntry>(callback, state);
         asyncResult.SetAsCompleted(readResult, null, true);
         var logEntry = new LogEntry("Status Exception generating Default Block Menu UID.", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
         logEntry.ExtendedProperties.Add("Exception", ex);
         this.logger.Log(logEntry);
      }
      catch (Exception ex)
      {
         // As above, without a nested status because a general exception carries none.
         var readResult = AttributeProviderHandler.CreateReadResult(new Status(StatusCodes.InformationModelStatus.InformationModelError, StatusType.Standard, false));
         asyncResult = new AsyncResult<StatusEntry>(callback, state);
         asyncResult.SetAsCompleted(readResult, null, true);
         var logEntry = new LogEntry("Exception generating Default Block Menu UID.", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
         logEntry.ExtendedProperties.Add("Exception", ex);
         this.logger.Log(logEntry);
      }

      return asyncResult;
   }

   public StatusEntry EndSubscribe(IAsyncResult asyncResult)
   {
      return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
   }

   public IAsyncResult BeginUnsubscribe(INode internalNode, string attribute, OperationState request, CallContext callContext, AsyncCallback callback, object state)
   {
      AttributeProviderHandler.CheckAttributeExists(attribute, internalNode, SubscribedNames);
      var configNode = (ConfigNodeAdapter)internalNode;
      // Every subscription id in the request's response is passed to UnsubscribeAll, and its
      // single combined status is wrapped in a StatusHolder.
      var status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode)configNode).ConfigurationManager, request.GetResponse().GetSubscriptionIds(), callContext);
      var unsubscribeResult = new StatusHolder();
      unsubscribeResult.SetStatus(status);
      var asyncResult = new AsyncResult<StatusHolder>(callback, state);
      asyncResult.SetAsCompleted(unsubscribeResult, null, true);
      return asyncResult;
   }

   public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
   {
      return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
   }
}
