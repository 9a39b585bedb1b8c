/*
 * Forwards action requests raised by the configuration to the requesting client, and carries the
 * client's answers back to the configuration. Each Process method resolves the action context
 * node, packs the request data into a request object and queues it on the private thread pool. A
 * private Send method then builds the client-facing specifier and calls the matching method on the
 * client's request callback. When that call throws and a response callback exists, the Send method
 * answers Abort itself so the configuration still gets a reply. Uid and parameter input requests
 * register workspace references on the owner node, and RespondSelectionConfiguration and
 * RespondParameterInputConfiguration remove them by name before passing the answer back through an
 * AsyncResult<Status>.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Base class that handles the action requests raised by the configuration and forwards them to the requesting clients.
/// </summary>
public abstract class ActionRequestHandlerBase
{
	/// <summary>
	/// Pool that runs every Send method, so client callbacks never run on the thread that called a
	/// Process method.
	/// </summary>
	private readonly IPrivateThreadPool2 threadPool;
	/// <summary>
	/// Receives every caught exception; the Process, Send and completion methods log failures
	/// instead of rethrowing them.
	/// </summary>
	private readonly ILogger logger;
	/// <summary>
	/// Wraps the configuration's response callbacks into the callback types handed to the client,
	/// so a client answer can reach the configuration.
	/// </summary>
	private readonly IResponseCallbackFactory callbackFactory;
	/// <summary>
	/// Holds the workspace references added by GetActionTargetNodeId and GetUidTargetNodeId, and
	/// removed by name in the two Respond methods.
	/// </summary>
	private readonly IReferenceStore referenceStore;
	/// <summary>
	/// Used only by ProcessUpdateState, to report certain state changes as ActionStateChangedEvent.
	/// </summary>
	private readonly INotificationService notificationService;

	/// <summary>
	/// Constructor for the base class
	/// </summary>
	/// <param name="logger">The logger to be used by this instance.</param>
	/// <param name="threadPool">Thread pool to be used by this instance.</param>
	/// <param name="callbackFactory">Factory creating the response callbacks handed to the clients</param>
	/// <param name="referenceStore">Store the action nodes are added to and removed from as references</param>
	/// <param name="notificationService">Instance of notification service</param>
	protected ActionRequestHandlerBase(ILogger logger,
									IPrivateThreadPool2 threadPool,
									IResponseCallbackFactory callbackFactory,
									IReferenceStore referenceStore,
									INotificationService notificationService)
	{
		// Dependencies are stored without null checks, so a null argument fails only when the
		// member that uses it runs.
		this.logger = logger;
		this.threadPool = threadPool;
		this.callbackFactory = callbackFactory;
		this.referenceStore = referenceStore;
		this.notificationService = notificationService;
	}

	#region Action State

	/// <summary>
	/// Updates the action state of the actions
	/// </summary>
	/// <param name="specifier">State Specifier which lists the function state to update state.</param>
	/// <param name="requestContext">The context of the requesting action.</param>
	protected void ProcessUpdateState(UpdateStateConfigureSpecifer specifier, ActionRequestContext requestContext)
	{
		// Queueing and notification share one try block, so a failure in either is only logged and
		// the caller cannot see it.
		try
		{
			ActionTypeEnum actionType = specifier.ActionType;
			// The caller type always comes from the owner node, while the specifier's action type
			// only decides whether an action context is resolved.
			ActionTypeEnum callerType = requestContext.Owner.GetActionType();
			// The client update is only queued here, but the notification below is raised on this
			// thread, so the notification can go out before the client receives the update.
			QueueStateUpdate(specifier.Id, specifier.Context, actionType, requestContext, specifier.ActionState,
							 specifier.ActionContextReference, specifier.ActionContextWorkspaceHandle, specifier.ActionContextBit,
							 specifier.CallSequenceNumber);

			// Only Aborting, TimeDelay and WaitingForFeedback also raise a notification; every
			// other state reaches the client only.
			if (specifier.ActionState == ActionStateEnum.Aborting ||
				specifier.ActionState == ActionStateEnum.TimeDelay ||
				specifier.ActionState == ActionStateEnum.WaitingForFeedback)
			{
				// The event carries the owner's action id string, not the specifier Id used as the
				// work item id.
				this.notificationService.ReportNotification(
					new ActionStateChangedEvent(requestContext.Owner.GetActionId().ActionIdString, specifier.ActionState, callerType,
											  requestContext.Context));
			}
		}
		catch (Exception ex)
		{
			// Catches failures from resolving the context, queueing and notifying; nothing is
			// retried.
			LogEntry le = new LogEntry("Unhandled exception occurred Updating the action state."
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", ex);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Queues the sending of a state update of the action to the requesting client.
	/// </summary>
	/// <param name="id">The id of the workitem</param>
	/// <param name="context">CallContext instance </param>
	/// <param name="actionType">Action Type</param>
	/// <param name="requestContext">The context of the requesting action</param>
	/// <param name="actionState">Action State to be updated</param>
	/// <param name="reference">Action context Reference to be updated.</param>
	/// <param name="contextHandle">WorkspaceHandle containing Action context reference</param>
	/// <param name="methodContextBit">The bit set by the device server when performing a method return.</param>
	/// <param name="callSequenceNumber">Call Sequence NUmber for the action</param>
	protected void QueueStateUpdate(SystemId id, CallContext context, ActionTypeEnum actionType, ActionRequestContext requestContext, ActionStateEnum actionState, Reference reference, WorkspaceHandle contextHandle, uint methodContextBit, uint callSequenceNumber)
	{
		// For CancelAction this is null; for any other type it adds a workspace reference to the
		// owner node as a side effect of resolving it.
		NodeId actionContext = GetActionContext(actionType, requestContext, reference, contextHandle);
		var callerType = requestContext.Owner.GetActionType();
		// The request context values are captured here, so the worker thread reads this snapshot
		// instead of the live request context.
		StateUpdateWorkItem workItemContext =
			new StateUpdateWorkItem(requestContext.SystemId, actionState, requestContext.Payload,
									requestContext.Action, requestContext.RequestCallback, actionContext,
									callerType, methodContextBit, callSequenceNumber);
		// Binds the work item id, the call context, the worker delegate and the data object under
		// the name SendStateUpdateAsync.
		var wi = new WorkItemContext(id, context, SendUpdateStateRequestToFe, workItemContext, "SendStateUpdateAsync");
		// Returns as soon as the item is queued; the client update runs later on a pool thread.
		threadPool.QueueUserWorkItem(wi);
	}

	/// <summary>
	/// Pool worker for QueueStateUpdate. The parameter must be a StateUpdateWorkItem; any other
	/// type throws InvalidCastException, which is caught and logged.
	/// </summary>
	private void SendUpdateStateRequestToFe(object parameter)
	{
		try
		{
			StateUpdateWorkItem ctx = (StateUpdateWorkItem)parameter;
			UpdateStateSpecifer spec = new UpdateStateSpecifer(ctx.SystemId, ctx.ActionId,
															   ctx.CallSequenceNumber, ctx.ActionState, ctx.Payload,
															   ctx.ActionContext, ctx.CallerType, ctx.MethodContextBit);
			// A state update has no response callback, so unlike the other Send methods a failure
			// here sends no Abort and is only logged.
			ctx.RequestCallback.UpdateState(spec);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry("Unhandled exception occurred Sending State update."
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}
	#endregion Action State

	#region Acknowledgment

	/// <summary>
	/// Acknowledgement Request
	/// </summary>
	/// <param name="specifier">Carries the prompt message to be displayed for the request</param>
	/// <param name="requestContext">Indicates the calling context of the request.</param>
	protected void ProcessAcknowledgementRequest(AcknowledgementRequestConfigureSpecifier specifier, ActionRequestContext requestContext)
	{
		try
		{
			// The wrapped callback travels with the request, so the client's acknowledgement is
			// answered straight back to the configuration.
			ISimpleActionResponseCallback responseCallback = callbackFactory.CreateSimpleCallback(specifier.ResponseCallback);
			// Resolved before queueing, so a failing reference lookup is caught below and nothing
			// is sent to the client.
			NodeId actionContext = GetActionContext(specifier.ActionType, requestContext, specifier.ActionContextReference, specifier.ActionContextWorkspaceHandle);
			ActionTypeEnum callerType = requestContext.Owner.GetActionType();
			// The specifier's action state and call sequence number are stored with the request,
			// so the worker does not read the specifier again.
			ActionInvocation ctx =
					new ActionInvocation(requestContext.SystemId, requestContext.Action, specifier.CallSequenceNumber,
							specifier.ActionState, requestContext.Payload, specifier.Prompt, responseCallback,
							requestContext.RequestCallback, actionContext, callerType, specifier.ActionContextBit);
			// The work item is keyed by the specifier's Id and Context, not by the request
			// context.
			WorkItemContext wi = new WorkItemContext(specifier.Id, specifier.Context, SendAcknowledgementRequest, ctx, "AcknowledgementRequest");
			this.threadPool.QueueUserWorkItem(wi);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry(string.Format("Unhandled exception occurred while executing acknowledgment request for actionId {0}",
													 requestContext.Action)
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Pool worker for ProcessAcknowledgementRequest; parameter is the ActionInvocation it queued.
	/// </summary>
	private void SendAcknowledgementRequest(object parameter)
	{
		// Declared outside the try block so the catch can tell a failed cast (ctx still null) from
		// a failed client call.
		ActionInvocation ctx = null;
		try
		{
			ctx = (ActionInvocation)parameter;
			AcknowledgementRequestSpecifier spec = new AcknowledgementRequestSpecifier(ctx.SystemId,
																					   ctx.ActionId, ctx.RequestIndex, ctx.State, ctx.Payload, ctx.Label,
																					   ctx.ResponseCallback, ctx.Node,
																					   ctx.ActionType, ctx.SequenceNumber);
			ctx.RequestCallback.AcknowledgementRequest(spec);
		}
		catch (Exception e)
		{
			// The Abort fallback is skipped when the cast failed, because no response callback is
			// known then.
			if (ctx != null)
			{
				try
				{
					ISimpleActionResponseCallback callback = ctx.ResponseCallback;
					// Answers Abort on the client's behalf so the configuration is not left
					// waiting. Calling EndRespondAction right after BeginRespondAction makes this
					// thread wait for the response to finish.
					IAsyncResult result = callback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.Abort), ar => { }, null);
					callback.EndRespondAction(result);
				}
				catch (Exception ex)
				{
					LogEntry logEntry = new LogEntry("Unhandled exception occurred while sending Acknowledgment request to the client."
												 , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
					logEntry.ExtendedProperties.Add("Exception", ex);
					this.logger.Log(logEntry);
				}
			}
			// The original client failure is logged even after Abort succeeds. If Abort also
			// fails, two entries are written.
			LogEntry le = new LogEntry("Unhandled exception occurred while sending Acknowledgment request to the client."
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}
	#endregion Acknowledgment

	#region InfoRequest

	/// <summary>
	/// Info Request
	/// </summary>
	/// <param name="specifier">Carries the prompt message to be displayed for the request</param>
	/// <param name="requestContext">Indicates the calling context of the request.</param>
	protected void ProcessInfoRequest(InfoRequestConfigureSpecifier specifier, ActionRequestContext requestContext)
	{
		try
		{
			// An info request carries no response callback, so SendInfoRequst has no Abort
			// fallback.
			NodeId actionContext = GetActionContext(specifier.ActionType, requestContext, specifier.ActionContextReference, specifier.ActionContextWorkspaceHandle);
			ActionTypeEnum callerType = requestContext.Owner.GetActionType();
			ActionRequest2 ctx =
					new ActionRequest2(requestContext.SystemId, requestContext.Action, specifier.CallSequenceNumber,
							specifier.ActionState, requestContext.Payload, specifier.Prompt, specifier.PromptUpdate,
							requestContext.RequestCallback, actionContext, callerType, specifier.ActionContextBit);
			// These assignments set the properties that SendInfoRequst reads. Sequence holds
			// CallSequenceNumber, IsActive holds PromptUpdate and Timeout holds ActionContextBit,
			// so changing one mapping changes what the client receives.
			ctx.Payload = requestContext.Payload;
			ctx.ActionId = requestContext.Action;
			ctx.Callback = requestContext.RequestCallback;
			ctx.State = specifier.ActionState;
			ctx.Label = specifier.Prompt;
			ctx.IsActive = specifier.PromptUpdate;
			ctx.Node = actionContext;
			ctx.ActionType = callerType;
			ctx.Timeout = specifier.ActionContextBit;
			ctx.Sequence = specifier.CallSequenceNumber;
			// The worker name is SendInfoRequst as declared; the work item name is InfoRequest.
			WorkItemContext wi = new WorkItemContext(specifier.Id, specifier.Context, SendInfoRequst, ctx, "InfoRequest");
			this.threadPool.QueueUserWorkItem(wi);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry(string.Format("Unhandled exception occurred while executing info request for actionId {0}",
													 requestContext.Action)
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Pool worker for ProcessInfoRequest; parameter is the ActionRequest2 it queued.
	/// </summary>
	private void SendInfoRequst(object parameter)
	{
		try
		{
			ActionRequest2 ctx = (ActionRequest2)parameter;
			InfoRequestSpecifier spec = new InfoRequestSpecifier(ctx.SystemId,
																 ctx.ActionId, ctx.Sequence, ctx.State, ctx.Payload, ctx.Label,
																 ctx.IsActive, ctx.Node,
																 ctx.ActionType, ctx.Timeout);
			// A failure here is only logged; the client never acknowledges an info request through
			// this class.
			ctx.Callback.InfoRequest(spec);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry("Unhandled exception occurred while sending InfoRequest to the client."
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}
	#endregion InfoRequest

	#region Selection
	/// <summary>
	/// Selection Request
	/// </summary>
	/// <param name="specifier">Carries the prompt message to be displayed for the request</param>
	/// <param name="requestContext">Indicates the calling context of the request.</param>
	protected void ProcessSelectionRequest(SelectionRequestConfigureSpecifier specifier, ActionRequestContext requestContext)
	{
		try
		{
			// Selection callback built from the configuration's callback; SendSelectionRequest
			// uses it for the Abort fallback.
			ISelectionResponseCallback responseCallback = callbackFactory.CreateSelectionCallback(specifier.ResponseCallback);
			// The Select is deferred: the projection runs when the client enumerates the items,
			// possibly on another thread, and it reads specifier.Selections at that time. For
			// example, an item with Index 2 becomes a SelectionItem with Index 2 and the same
			// Item.
			IEnumerable<SelectionItem> selections =
					specifier.Selections.Select(configureItem => new SelectionItem { Index = configureItem.Index, Item = configureItem.Item });
			NodeId actionContext = GetActionContext(specifier.ActionType, requestContext, specifier.ActionContextReference, specifier.ActionContextWorkspaceHandle);
			ActionTypeEnum callerType = requestContext.Owner.GetActionType();
			// The response callback is stored next to the client request callback; the first
			// receives the answer and the second delivers the request.
			ActionRequestContext2 ctx =
					new ActionRequestContext2(requestContext.SystemId, requestContext.Action,
							specifier.CallSequenceNumber, specifier.ActionState, requestContext.Payload, specifier.Prompt, selections,
							responseCallback, requestContext.RequestCallback, actionContext, callerType, specifier.ActionContextBit);
			WorkItemContext wi = new WorkItemContext(specifier.Id, specifier.Context, SendSelectionRequest, ctx, "SelectionRequest");
			this.threadPool.QueueUserWorkItem(wi);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry(string.Format("Unhandled exception occurred while executing selection request for actionId {0}",
													 requestContext.Action)
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Pool worker for ProcessSelectionRequest; parameter is the ActionRequestContext2 it queued.
	/// </summary>
	private void SendSelectionRequest(object parameter)
	{
		ActionRequestContext2 ctx = null;
		try
		{
			ctx = (ActionRequestContext2)parameter;
			// The specifier is built from the stored values through getter methods, in the
			// constructor's parameter order.
			SelectionRequestSpecifier spec = new SelectionRequestSpecifier(ctx.GetTargetSystem(), ctx.GetActionIdentifier(),
																		   ctx.GetSequence(), ctx.GetState(), ctx.GetPayload(), ctx.GetDescription(), ctx.GetSelectionItems(),
																		   ctx.GetResponseCallback(), ctx.GetNode(), ctx.GetActionType(),
																		   ctx.GetActionContextBit());
			ctx.GetRequestCallback().SelectionRequest(spec);
		}
		catch (Exception e)
		{
			if (ctx != null)
			{
				try
				{
					ISelectionResponseCallback callback = ctx.GetResponseCallback();
					// Abort is sent with index 0, because no item was chosen.
					var result = callback.BeginRespondAction(new SelectionResponse(AbortTypeEnum.Abort, 0), ar => { }, null);
					callback.EndRespondAction(result);
				}
				catch (Exception ex)
				{
					LogEntry logEntry = new LogEntry("Unhandled exception occurred while sending selection request up to Client subsystem.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
					logEntry.ExtendedProperties.Add("Exception", ex);
					this.logger.Log(logEntry);
				}
			}
			LogEntry le = new LogEntry("Unhandled exception occurred while sending selection request up to Client subsystem.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}
	#endregion Selection

	#region ParameterInputLocal
	/// <summary>
	/// Parameter Input Local request
	/// </summary>
	/// <param name="specifier">Carries the prompt message to be displayed for the request</param>
	/// <param name="requestContext">Indicates the calling context of the request.</param>
	protected void ProcessInputRequest(InputRequestConfigureSpecifier specifier, ActionRequestContext requestContext)
	{
		try
		{
			// Local input callback; on a failed send, SendInputRequest returns the starting value
			// through it.
			IInputLocalResponseCallback responseCallback = callbackFactory.CreateInputLocalCallback(specifier.ResponseCallback);
			NodeId actionContext = GetActionContext(specifier.ActionType, requestContext, specifier.ActionContextReference, specifier.ActionContextWorkspaceHandle);
			ActionTypeEnum callerType = requestContext.Owner.GetActionType();
			// Starting value, value type and value size come from the specifier and describe the
			// entry the client should show.
			ActionRequest3 ctx =
					new ActionRequest3(requestContext.SystemId, requestContext.Action, specifier.CallSequenceNumber,
							specifier.ActionState, requestContext.Payload, specifier.Prompt, specifier.StartingValue,
							specifier.ValueType, specifier.ValueSize, responseCallback, requestContext.RequestCallback,
							actionContext, callerType, specifier.ActionContextBit);
			WorkItemContext wi = new WorkItemContext(specifier.Id, specifier.Context, SendInputRequest, ctx, "InputRequest");
			this.threadPool.QueueUserWorkItem(wi);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry(string.Format("Unhandled exception occurred while executing parameter input request for actionId {0}",
													 requestContext.Action)
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Pool worker for ProcessInputRequest; parameter is the ActionRequest3 it queued.
	/// </summary>
	private void SendInputRequest(object parameter)
	{
		ActionRequest3 ctx = null;
		try
		{
			ctx = (ActionRequest3)parameter;
			// Built from the values stored by ProcessInputRequest; GetRequestNumber supplies the
			// call sequence number slot.
			InputLocalRequestSpecifier spec = new InputLocalRequestSpecifier(ctx.GetOwnerSystem(), ctx.GetActionId(),
																	ctx.GetRequestNumber(), ctx.GetActionState(), ctx.GetPayload(), ctx.GetLabel(), ctx.GetDefaultValue(),
																	ctx.GetValueSize(), ctx.GetValueType(), ctx.GetLocalResponseCallback(),
																	ctx.GetNode(), ctx.GetActionType(), ctx.GetActionContextBit());
			ctx.GetRequestCallback().InputLocalRequest(spec);
		}
		catch (Exception e)
		{
			if (ctx != null)
			{
				try
				{
					IInputLocalResponseCallback callback = ctx.GetLocalResponseCallback();
					// The Abort answer carries the starting value as the returned value, so the
					// configuration still gets a value of the expected type.
					var result = callback.BeginRespondAction(new InputLocalResponse(AbortTypeEnum.Abort, ctx.GetDefaultValue()),
															 ar => { }, null);
					callback.EndRespondAction(result);
				}
				catch (Exception ex)
				{
					LogEntry logEntry = new LogEntry("Unhandled exception occurred while sending input local request to the client.", new List<string>() { "General", "Information Model" }, null,
												 TraceEventType.Error);
					logEntry.ExtendedProperties.Add("Exception", ex);
					this.logger.Log(logEntry);
				}
			}
			LogEntry le = new LogEntry("Unhandled exception occurred while sending parameter input local request to the client."
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}
	#endregion ParameterInputLocal

	#region DelayMessage

	/// <summary>
	/// To implement keeping Information model alive while Field Device tool is running the
	/// delayed action for given <paramref name="specifier">seconds.</paramref>.
	/// </summary>
	/// <param name="specifier">Specifier holding information about seconds for the delay and the response callback</param>
	/// <param name="requestContext">Indicates the calling context of the request.</param>
	protected void ProcessDelayMessageRequest(DelayMessageRequestConfigureSpecifier specifier, ActionRequestContext requestContext)
	{
		try
		{
			// The delay request uses the same simple callback type as acknowledgements, so its
			// Abort answer has no payload.
			ISimpleActionResponseCallback responseCallback = callbackFactory.CreateSimpleCallback(specifier.ResponseCallback);
			NodeId actionContext = GetActionContext(specifier.ActionType, requestContext, specifier.ActionContextReference, specifier.ActionContextWorkspaceHandle);
			ActionTypeEnum callerType = requestContext.Owner.GetActionType();
			// SecondsOfDelay is stored with the request; the client is expected to answer through
			// the response callback once the delay ends.
			ActionRequest ctx =
					new ActionRequest(requestContext.SystemId, requestContext.Action, specifier.CallSequenceNumber,
							specifier.ActionState, requestContext.Payload, specifier.Prompt, specifier.SecondsOfDelay,
							responseCallback, requestContext.RequestCallback, actionContext, callerType, specifier.ActionContextBit);
			WorkItemContext wi = new WorkItemContext(specifier.Id, specifier.Context, SendDelayRequest, ctx, "DelayMessageRequest");
			this.threadPool.QueueUserWorkItem(wi);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry(string.Format("Unhandled exception occurred while executing parameter input request for actionId {0}",
													 requestContext.Action)
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Pool worker for ProcessDelayMessageRequest; parameter is the ActionRequest it queued.
	/// </summary>
	private void SendDelayRequest(object parameter)
	{
		ActionRequest ctx = null;
		try
		{
			ctx = (ActionRequest)parameter;
			// Reads back the values stored by ProcessDelayMessageRequest under ActionRequest's own
			// property names.
			DelayRequestSpecifier spec = new DelayRequestSpecifier(ctx.SystemId, ctx.Action,
																   ctx.Sequence, ctx.State, ctx.Parameter, ctx.Name, ctx.Timeout,
																   ctx.ResponseCallback, ctx.FdiObjectId, ctx.ActionType, ctx.Priority);
			ctx.RequestCallback.DelayRequest(spec);
		}
		catch (Exception e)
		{
			if (ctx != null)
			{
				try
				{
					ISimpleActionResponseCallback callback = ctx.ResponseCallback;
					// Same Abort fallback as the acknowledgement path: a SimpleActionResponse with
					// AbortTypeEnum.Abort, waited for on this thread.
					var result = callback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.Abort), ar => { }, null);
					callback.EndRespondAction(result);
				}
				catch (Exception ex)
				{
					LogEntry logEntry = new LogEntry("Unhandled exception occurred while sending delay message request to the client.", new List<string>() { "General", "Information Model" }, null,
												 TraceEventType.Error);
					logEntry.ExtendedProperties.Add("Exception", ex);
					this.logger.Log(logEntry);
				}
			}
			LogEntry le = new LogEntry("Unhandled exception occurred while sending parameter delay message request to the client.", new List<string>() { "General", "Information Model" }, null,
									   TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}
	#endregion DelayMessage

	#region UidRequest

	/// <summary>
	/// Uid request
	/// </summary>
	/// <param name="specifier">Carries the buttons and the reference to be displayed for the request</param>
	/// <param name="requestContext">Indicates the calling context of the request.</param>
	/// <param name="responseHandler">Handler completing the response of the request</param>
	public virtual void ProcessUidRequest(UidRequestConfigureSpecifier specifier, ActionRequestContext requestContext, IActionResponseHandler responseHandler)
	{
		try
		{
			//Get the uid identifier from the uid type definition
			string uidIdentifier = ((IDdAttributeAccessIdentifier)specifier.UidReference.Identifier).GetAttributeAccessKeyAsString();
			// The callback is given the response handler, the owner node, the uid key and the
			// action, which lets the answer be routed back through responseHandler for that
			// reference.
			ISelectionResponseCallback responseCallback = callbackFactory.CreateSelectionCallbackForAction(specifier.ResponseCallback, responseHandler, requestContext.Owner, uidIdentifier, requestContext.Action);

			// Deferred projection as in ProcessSelectionRequest, but it reads the Buttons list
			// instead of Selections.
			IEnumerable<SelectionItem> selections = specifier.Buttons.Select(configureItem => new SelectionItem { Index = configureItem.Index, Item = configureItem.Item });
			// This reference is added before the uid target below, so the owner node gains two
			// workspace references for one uid request unless the type is CancelAction.
			var actionContext = GetActionContext(specifier.ActionType, requestContext, specifier.ActionContextReference, specifier.ActionContextWorkspaceHandle);
			var callerType = requestContext.Owner.GetActionType();

			// GetUidTargetNodeId runs as a constructor argument; if it throws, nothing is queued
			// and the failure is only logged.
			ActionRequest5 ctx =
					new ActionRequest5(requestContext.SystemId, requestContext.Action,
									   specifier.CallSequenceNumber, specifier.ActionState,
									   requestContext.Payload,
									   GetUidTargetNodeId(requestContext.Owner, specifier.UidReference, requestContext.Context, specifier.WorkspaceHandle),
									   selections, responseCallback,
									   requestContext.RequestCallback, actionContext, callerType, specifier.ActionContextBit);
			// ProcessUidRequest is public virtual, so a subclass may replace this queueing while
			// still using the private Send method only through this base body.
			WorkItemContext wi = new WorkItemContext(specifier.Id, specifier.Context, SendUidRequest, ctx, "UidRequest");
			this.threadPool.QueueUserWorkItem(wi);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry(string.Format("Unhandled exception occurred while executing UidRequest request for actionId {0}",
													 requestContext.Action)
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Registers a WorkspaceReferenceItem under the reference's attribute access key and reads the
	/// target back through the node. The store entry must be added before GetReference, because the
	/// lookup resolves through it.
	/// </summary>
	private NodeId GetUidTargetNodeId(INode actionNode, Reference reference, CallContext context, WorkspaceHandle selectedWorkspace)
	{
		string identifier = ((IDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyAsString();
		WorkspaceReferenceItem resolver = new WorkspaceReferenceItem(identifier, reference, selectedWorkspace);
		referenceStore.AddReference(actionNode, resolver);
		// Throws if the node cannot resolve the key; the caller's try block logs it.
		var referenceOrSetTarget = actionNode.GetReference(identifier, context).Target;
		return referenceOrSetTarget.NodeId;
	}

	/// <summary>
	/// Pool worker for ProcessUidRequest; parameter is the ActionRequest5 it queued.
	/// </summary>
	private void SendUidRequest(object parameter)
	{
		ActionRequest5 ctx = null;
		try
		{
			ctx = (ActionRequest5)parameter;
			// Node is the resolved uid target and SourceNode the action context, so the client
			// gets both the referenced node and the calling context.
			UidRequestSpecifier spec = new UidRequestSpecifier(ctx.SystemId, ctx.ActionId,
															   ctx.Sequence, ctx.State, ctx.Payload, ctx.Node,
															   ctx.Selections, ctx.SelectionCallback, ctx.SourceNode, ctx.ActionType, ctx.Ordinal);
			ctx.ActionRequestCallback.UidRequest(spec);
		}
		catch (Exception e)
		{
			if (ctx != null)
			{
				try
				{
					ISelectionResponseCallback callback = ctx.SelectionCallback;
					// Abort uses index 0, the same form as the selection fallback, because the uid
					// answer comes through a selection callback.
					var result = callback.BeginRespondAction(new SelectionResponse(AbortTypeEnum.Abort, 0), ar => { }, null);
					callback.EndRespondAction(result);
				}
				catch (Exception ex)
				{
					LogEntry logEntry = new LogEntry("Unhandled exception occurred while sending UidRequest to the client.", new List<string>() { "General", "Information Model" }, null,
												 TraceEventType.Error);
					logEntry.ExtendedProperties.Add("Exception", ex);
					this.logger.Log(logEntry);
				}
			}
			LogEntry le = new LogEntry("Unhandled exception occurred while sending UidRequest to the client.", new List<string>() { "General", "Information Model" }, null,
									   TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	#endregion UidRequest

	#region ParameterInputRequest
	/// <summary>
	/// Parameter Input request
	/// </summary>
	/// <param name="specifier">Carries the prompt message to be displayed for the request</param>
	/// <param name="requestContext">Indicates the calling context of the request.</param>
	/// <param name="responseHandler">Handler completing the response of the request</param>
	protected void ProcessParameterInputRequest(ParameterInputRequestConfigureSpecifier specifier, ActionRequestContext requestContext, IActionResponseHandler responseHandler)
	{
		try
		{
			//Get the Identifier from the parameter type definition
			string identifier = ((IDdAttributeAccessIdentifier)specifier.ParameterReference.Identifier).GetAttributeAccessKeyAsString();
			// The parameter input callback is bound to the owner node and key, like the uid
			// callback, so the answer can be tied to the registered reference.
			var responseCallback = callbackFactory.CreateParameterInputCallback(specifier.ResponseCallback, responseHandler, requestContext.Owner, identifier, requestContext.Action);
			var actionContext = GetActionContext(specifier.ActionType, requestContext, specifier.ActionContextReference, specifier.ActionContextWorkspaceHandle);
			var callerType = requestContext.Owner.GetActionType();

			// GetActionTargetNodeId is called here as well as inside GetActionContext, so the
			// owner node receives a reference for the parameter and one for the action context.
			ActionInvocation2 ctx =
					new ActionInvocation2(requestContext.SystemId, requestContext.Action,
							specifier.CallSequenceNumber, specifier.ActionState,
							requestContext.Payload, specifier.Prompt,
							GetActionTargetNodeId(requestContext.Owner, specifier.ParameterReference, requestContext.Context, specifier.WorkspaceHandle),
							responseCallback, requestContext.RequestCallback,
							actionContext, callerType, specifier.ActionContextBit);
			// The work item is named ParameterInputRequest; its worker is SendParameterInput.
			WorkItemContext wi = new WorkItemContext(specifier.Id, specifier.Context, SendParameterInput, ctx, "ParameterInputRequest");
			this.threadPool.QueueUserWorkItem(wi);
		}
		catch (Exception e)
		{
			LogEntry le = new LogEntry(string.Format("Unhandled exception occurred while executing parameter input request for actionId {0}",
													 requestContext.Action)
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Pool worker for ProcessParameterInputRequest; parameter is the ActionInvocation2 it queued.
	/// </summary>
	private void SendParameterInput(object parameter)
	{
		ActionInvocation2 ctx = null;
		try
		{
			ctx = (ActionInvocation2)parameter;
			// GetTargetNodeId is the resolved parameter node and GetMethodNodeId the action
			// context node.
			InputParameterRequestSpecifier spec = new InputParameterRequestSpecifier(ctx.GetTargetSystem(), ctx.GetAction(),
					 ctx.GetRequestNumber(), ctx.GetState(),
					 ctx.GetArgument(), ctx.GetName(), ctx.GetTargetNodeId(),
					 ctx.GetResponseCallback(), ctx.GetMethodNodeId(),
					 ctx.GetActionType(), ctx.GetHandle());
			ctx.GetRequestCallback().InputParameterRequest(spec);
		}
		catch (Exception e)
		{
			if (ctx != null)
			{
				try
				{
					IParameterInputActionResponseCallback callback = ctx.GetResponseCallback();
					// Parameter input uses its own response code enum, so Abort is
					// ParameterInputActionResponseCode.Abort rather than AbortTypeEnum.
					var result = callback.BeginRespondAction(new ParameterInputActionResponse(ParameterInputActionResponseCode.Abort), ar => { }, null);
					callback.EndRespondAction(result);
				}
				catch (Exception ex)
				{
					LogEntry logEntry = new LogEntry("Unhandled exception occurred while sending parameter input request to the client.", new List<string>() { "General", "Information Model" },
												 null, TraceEventType.Error);
					logEntry.ExtendedProperties.Add("Exception", ex);
					this.logger.Log(logEntry);
				}
			}
			LogEntry le = new LogEntry("Unhandled exception occurred while sending parameter input request to the client."
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			le.ExtendedProperties.Add("Exception", e);
			this.logger.Log(le);
		}
	}

	/// <summary>
	/// Same steps as GetUidTargetNodeId but registers a WorkspaceReferenceSettings resolver. It is
	/// used for both parameter targets and action contexts.
	/// </summary>
	private NodeId GetActionTargetNodeId(INode actionNode, Reference reference, CallContext context, WorkspaceHandle selectedWorkspace)
	{
		string identifier = ((IDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyAsString();
		WorkspaceReferenceSettings resolver = new WorkspaceReferenceSettings(identifier, reference, selectedWorkspace);
		referenceStore.AddReference(actionNode, resolver);
		var referenceOrSetTarget = actionNode.GetReference(identifier, context).Target;
		return referenceOrSetTarget.NodeId;
	}
	#endregion ParameterInputRequest

	#region ActionResponse

	/// <summary>
	/// CancelAction gets a null context and registers no reference; every other type resolves the
	/// context reference in the selected workspace.
	/// </summary>
	private NodeId GetActionContext(ActionTypeEnum method, ActionRequestContext requestContext, Reference reference, WorkspaceHandle selectedWorkspace)
	{
		if (method == ActionTypeEnum.CancelAction)
			return null;
		return GetActionTargetNodeId(requestContext.Owner, reference, requestContext.Context, selectedWorkspace);
	}

	/// <summary>
	/// Start responding the selection action request for the configure context
	/// </summary>
	/// <param name="context">Context which holds the parameters required by asynchronous
	/// method to action through respond action.</param>
	/// <returns>Async result object which provides further control over
	/// the async respond action call</returns>
	protected AsyncResult<Status> RespondSelectionConfiguration(SelectionActionContext context)
	{
		// Only set in the catch block; the normal path completes context.Result later, in
		// OnSelectionConfigurationCompleted.
		Status status;
		try
		{
			// The reference store entry and the action reference are removed before the response
			// starts, so the node no longer lists the action while the configuration processes the
			// answer.
			referenceStore.RemoveReferenceByName(context.Node.NodeId, context.ActionName);
			// The store entry is removed first and then the node's own reference, both under
			// context.ActionName, before the answer is forwarded.
			context.Node.RemoveReference(context.ActionName);
			// Only the client's Abort flag and chosen Index are passed on to the configuration.
			SelectionConfigureResponse configureResult = new SelectionConfigureResponse(context.Response.Abort,
				context.Response.Index);
			// Completion runs OnSelectionConfigurationCompleted with the context as state, which
			// completes context.Result; this method returns before that happens.
			context.ConfigureCallback.BeginRespondAction(configureResult, OnSelectionConfigurationCompleted, context);
		}
		catch (Exception e)
		{
			// If removal or forwarding throws, Result is completed here as synchronous with status
			// Good, so EndSelectionConfiguration still returns instead of waiting.
			status = new Status(StatusCodes.InformationModelStatus.Good);
			context.Result.SetAsCompleted(status, null, true);
			LogEntry logEntry = new LogEntry("Unhandled exception occurred while responding action to configuration"
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);
			this.logger.Log(logEntry);
		}
		// The same AsyncResult is returned on both paths; callers pass it to
		// EndSelectionConfiguration.
		return context.Result;
	}

	/// <summary>
	/// Result from end respond action
	/// </summary>
	/// <param name="ar">Current async result being sent</param>
	/// <returns>Status</returns>
	public Status EndSelectionConfiguration(IAsyncResult ar)
	{
		// ar must be the AsyncResult<Status> returned by RespondSelectionConfiguration; any other
		// type throws InvalidCastException.
		return ((AsyncResult<Status>)ar).EndInvoke();
	}

	/// <summary>
	/// Result call back from selection action respond
	/// </summary>
	/// <param name="ar">Current async result being sent</param>
	protected void OnSelectionConfigurationCompleted(IAsyncResult ar)
	{
		try
		{
			// AsyncState is the SelectionActionContext passed to BeginRespondAction; a failed cast
			// is caught by the outer handler and leaves Result incomplete.
			SelectionActionContext context = (SelectionActionContext)ar.AsyncState;
			Status result;
			AsyncResult<Status> asyncResult = null;
			try
			{
				// Read before EndRespondAction, so Result can still be completed when the
				// configuration's End call throws.
				asyncResult = context.Result;
				result = context.ConfigureCallback.EndRespondAction(ar);
			}
			catch (Exception e)
			{
				// A failed configuration response is reported to the waiting caller as Good, and
				// the exception is only logged.
				result = new Status(StatusCodes.InformationModelStatus.Good);
				LogEntry logEntry = new LogEntry("Unhandled exception occurred while responding action to configuration call back"
										   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", e);
				this.logger.Log(logEntry);
			}
			if (asyncResult != null)
			{
				// Completed as asynchronous because this runs from the configuration's completion
				// callback.
				asyncResult.SetAsCompleted(result, null, false);
			}
		}
		catch (Exception e)
		{
			// Reached only if the AsyncState cast fails; then no Result is known and none is
			// completed.
			LogEntry logEntry = new LogEntry("Unhandled exception occurred while responding action to configuration call back"
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);
			this.logger.Log(logEntry);
		}
	}

	/// <summary>
	/// Start responding the parameter input action request for the configure context
	/// </summary>
	/// <param name="context">Context which holds the parameters required by asynchronous
	/// method to action through respond action.</param>
	/// <returns>Async result object which provides further control over
	/// the async respond action call</returns>
	protected AsyncResult<Status> RespondParameterInputConfiguration(ParameterInputActionContext context)
	{
		// Only set in the catch block; the normal path completes context.Result in
		// OnParameterInputConfigurationCompleted.
		Status status;
		try
		{
			// As in RespondSelectionConfiguration, the store entry and then the node reference are
			// removed under ActionName before the response starts.
			referenceStore.RemoveReferenceByName(context.Node.NodeId, context.ActionName);
			context.Node.RemoveReference(context.ActionName);
			// Only the client's response code is forwarded, so any Abort set by SendParameterInput
			// reaches the configuration unchanged.
			ParameterInputActionConfigureResponse result = new ParameterInputActionConfigureResponse(context.Response.ReponseCode);
			// OnParameterInputConfigurationCompleted completes context.Result once the
			// configuration finishes.
			context.ConfigureCallback.BeginRespondAction(result, OnParameterInputConfigurationCompleted, context);
		}
		catch (Exception e)
		{
			// Failure before or during BeginRespondAction completes Result synchronously with
			// Good, so the caller is not left waiting.
			status = new Status(StatusCodes.InformationModelStatus.Good);
			context.Result.SetAsCompleted(status, null, true);
			LogEntry logEntry = new LogEntry("Unhandled exception occurred while responding action to configuration"
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);
			this.logger.Log(logEntry);
		}
		return context.Result;
	}

	/// <summary>
	/// Result call back from parameter input action respond
	/// </summary>
	/// <param name="ar">Current async result being sent</param>
	protected void OnParameterInputConfigurationCompleted(IAsyncResult ar)
	{
		try
		{
			// AsyncState is the ParameterInputActionContext passed to BeginRespondAction by
			// RespondParameterInputConfiguration.
			ParameterInputActionContext context = (ParameterInputActionContext)ar.AsyncState;
			Status result;
			AsyncResult<Status> asyncResult = null;
			try
			{
				// Taken before EndRespondAction so the inner catch can still complete it with
				// Good.
				asyncResult = context.Result;
				result = context.ConfigureCallback.EndRespondAction(ar);
			}
			catch (Exception e)
			{
				result = new Status(StatusCodes.InformationModelStatus.Good);
				LogEntry logEntry = new LogEntry("Unhandled exception occurred while responding action to configuration call back"
										   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", e);
				this.logger.Log(logEntry);
			}
			if (asyncResult != null)
			{
				// Completed as asynchronous; EndParameterInputConfiguration then returns this
				// status.
				asyncResult.SetAsCompleted(result, null, false);
			}
		}
		catch (Exception e)
		{
			// Reached only if the AsyncState cast fails, in which case no Result is completed.
			LogEntry logEntry = new LogEntry("Unhandled exception occurred while responding action to configuration call back"
									   , new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);
			this.logger.Log(logEntry);
		}
	}

	/// <summary>
	/// Result from end respond action
	/// </summary>
	/// <param name="ar">Current async result being sent</param>
	/// <returns>Status</returns>
	public Status EndParameterInputConfiguration(IAsyncResult ar)
	{
		// ar must be the AsyncResult<Status> from RespondParameterInputConfiguration; it returns
		// the status passed to SetAsCompleted.
		return ((AsyncResult<Status>)ar).EndInvoke();
	}
	#endregion ActionResponse
}
