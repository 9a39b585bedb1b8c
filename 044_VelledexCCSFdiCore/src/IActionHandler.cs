using System;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.SendRequest;
using System.Collections.Generic;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Tells whether a non-interactive action run belongs to the pre or post phase; Unknown is the
    /// default value.
    /// </summary>
    public enum NonInteractiveActionType
    {
        Unknown,
        Pre,
        Post
    }

    /// <summary>
    /// Immutable outcome of running non-interactive method actions, handed back to the caller.
    /// </summary>
    public partial class NonInteractiveActionsResult
    {
        public NonInteractiveActionType NonInteractiveActionType { get; }

        public bool ExecutedInteractiveActions { get; }

        public ICallContext ActionContext { get; }

        /// <summary>
        /// The monitor argument becomes ActionContext, so callers read the context through that
        /// property.
        /// </summary>
        public NonInteractiveActionsResult(NonInteractiveActionType nonInteractiveActionType, bool executedInteractiveActions, ICallContext monitor)
        {
            NonInteractiveActionType = nonInteractiveActionType;
            ExecutedInteractiveActions = executedInteractiveActions;
            ActionContext = monitor;
        }
    }

    /// <summary>
    /// Runs device actions and methods and routes their user prompts, aborts and response codes
    /// through a call context.
    /// </summary>
    public interface IActionHandler : IDisposable
    {
        /// <summary>
        /// Begin/End pair in the IAsyncResult pattern; each Begin must be matched by exactly one
        /// EndInvokeAction with the same result.
        /// </summary>
        IAsyncResult BeginInvokeAction(InvokeActionSpecifier invokeActionSpecifier,
                                       WorkspaceHandle workspaceHandle,
                                       CallHandleContext context,
                                       AsyncCallback callback,
                                       object state);

        InvokeActionResult EndInvokeAction(IAsyncResult asyncResult);

        CancelActionResult CancelAction(CancelActionSpecifier cancelActionSpecifier, CallHandleContext context);

        /// <summary>
        /// Leaves an input request mode. The handling of the request (most likely from a dialog) has already completed.
        /// This function should be called only when all requests for the given call context are answered (increase UIWaitCount to zero).
        /// </summary>
        /// <param name="context">Call context</param>
        void LeaveInputRequest(CallHandleContext context);

        /// <summary>
        /// Runs the method's actions of the given type as a child of the parent context, and
        /// returns which phase ran and the context used.
        /// </summary>
        NonInteractiveActionsResult ExecuteNonInteractiveMethodActions(IdedNonValueItemReferenceIdentifier idedNonValueItemReferenceIdentifier, ActionTypeEnum actionType, WorkspaceHandle workspaceHandle, CallHandleContext parentCallHandleContext);

        /// <summary>
        /// value is passed by ref so the actions can replace it; values stored by the save-values
        /// builtin come back through the out list.
        /// </summary>
        bool ExecuteVariableActions(CallHandleContext parentCallContext, IEnumerable<IdedValueItemReferenceIdentifier> readParameters, VariableActionType variableActionType, WorkspaceHandle workspaceHandle, IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, ref object value, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> valuesSavedByBuiltinSaveValues);

        /// <summary>
        /// Executes variable actions but skips PostUserRequest which makes sense if item is read on access (not at the end of dialog)
        /// </summary>
        bool ExecuteVariableActionsOnAccess(CallHandleContext parentCallContext, IEnumerable<IdedValueItemReferenceIdentifier> readParameters, VariableActionType variableActionType, WorkspaceHandle workspaceHandle, IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, ref object value, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> valuesSavedByBuiltinSaveValues);

        /// <summary>
        /// Tells whether this context's value action runs on behalf of an enclosing method.
        /// </summary>
        bool IsValueActionOfAParentMethod(CallHandleContext context);

        void ActionComplete(CallHandleContext context);

        /// <summary>
        /// Each prompt request is tied to a call context; the request methods that take a ref
        /// callback may hand the caller's callback back replaced.
        /// </summary>
        void InfoRequest(CallHandleContext context, string prompt, bool promptUpdate);
        void AcknowledgementRequest(CallHandleContext context, string prompt, ref IUIBuiltinCallback acknowledgeCallback);
        void SelectionRequest(CallHandleContext context, string prompt, string selections, uint startingValue, ref IUIBuiltinCallback selectionCallback);
        void InputRequest(CallHandleContext context, string prompt, uint nSize, InputRequestValueType nType, object value, ref IUIBuiltinCallback valueCallback);
        void DelayMessageRequest(CallHandleContext context, string prompt, uint nDelayTime, ref IUIBuiltinCallback valueCallback);
        /// <summary>
        /// Unlike the other requests this one returns a bool, so the caller can tell whether the
        /// menu request was taken up.
        /// </summary>
        bool UidRequest(CallHandleContext context, IdedItemReferenceIdentifier idedMenuItemReferenceIdentifier, string selections, ref IUIBuiltinCallback selectionCallback);
        void ParameterInputRequest(CallHandleContext context, string prompt, IdedItemReferenceIdentifier idedParameterItemReferenceIdentifier, ref IUIBuiltinCallback valueCallback);

        /// <summary>
        /// Marks method to be canceled 
        /// </summary>
        void SetAbortingFlag(CallHandleContext context);

        /// <summary>
        /// Sets ABORT_TYPE.
        /// </summary>
        void SetAbortType(CallHandleContext context, AbortTypeEnum abortType);

        /// <summary>
        /// Status-returning getters and setters report failure through the code rather than by
        /// throwing; the out value counts only on success.
        /// </summary>
        WorkspaceHandle GetWorkspaceHandle(CallHandleContext context);
        ConfigurationStatusCode GetDynamicAttribute(CallHandleContext context, IdedItemReferenceIdentifier referenceIdentifier, AttributeNameEnum attribute, out object value);
        ConfigurationStatusCode SetDynamicAttribute(CallHandleContext context, IdedItemReferenceIdentifier referenceIdentifier, AttributeNameEnum attribute, object value);

        /// <summary>
        /// Sets response code(s) to be returned in non-interactive method.
        /// </summary>
        /// <param name="communicationResponse">Contains request payload and commmunication response</param>
        /// <param name="sendRequestPayload">Contains request payload and method call context to set response code to</param>
        void SetResponseCode(CallHandleContext context, CommunicationResponse communicationResponse, SendRequestPayload sendRequestPayload);

        /// <summary>
        /// To be called from FF Data Source's BeginSendSourceRequest to check if there are responses to be returned from the non-interactive method context
        /// </summary>
        /// <param name="context">Call context of the non-interactive method</param>
        /// <param name="communicationResponse">Response to be returned instead of the actually sent response</param>
        /// <param name="sendRequestPayload">The actual request payload</param>
        bool TryGetResponseCode(CallHandleContext context, out CommunicationResponse communicationResponse, out SendRequestPayload sendRequestPayload);

        /// <summary>
        /// The workspace factory is supplied after construction and has to be set before any work
        /// needs a workspace.
        /// </summary>
        void SetWorkspaceFactory(IWorkspaceFactory workspaceFactory);

        /// <summary>
        /// Keeps a value change made while a method runs, against that method's context.
        /// </summary>
        void StoreMethodValueChange(CallHandleContext context, ParameterValue value);

        /// <summary>
        /// True while the context waits for an answer to a prompt.
        /// </summary>
        bool GetWaitingForInput(CallHandleContext context);
    }
}
