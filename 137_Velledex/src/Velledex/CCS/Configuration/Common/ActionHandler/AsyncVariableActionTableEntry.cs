/*
 * Tracks one asynchronous variable action, such as a method or variable activation, from its start
 * to its cancellation or completion, and reports the final state back to the UI callback. The
 * wrapper's async result handle, the target variable and the parent workspace are captured at
 * construction and later used by CancelAction and EndAction. CancelAction stops the running method
 * through the EDD service and reports Aborted. EndAction collects the service result and, for some
 * action types, writes the returned data into the variable inside a temporary call context. It
 * then reports Completed or Aborted.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using System.Diagnostics;


namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    /// <summary>
    /// This class is used for asynchronous variable actions (method action and variable activate). 
    /// </summary>
    public class AsyncVariableActionTableEntry : ActionTableEntry
    {
        /// <summary>
        /// Gets the instance of the result object created by the safety wrapper
        /// </summary>
        public object WrapperMethodAsyncResult { get; private set; }


        /// <summary>
        /// Gets the reference to the variable the action is operating on
        /// </summary>
        public IdedValueItemReferenceIdentifier VariableReference { get; private set; }

        /// <summary>
        /// Gets the workspace handle
        /// </summary>
        public WorkspaceHandle ParentWorkspaceHandle { get; private set; }
        /// <summary>
        /// Used only in EndAction, to record an exception thrown while storing the action result.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// The value of asyncResult at construction time is stored, and that handle is what the EDD
        /// service later receives to cancel or end this action.
        /// </summary>
        public AsyncVariableActionTableEntry(CallHandleContext context, WorkspaceHandle workspaceHandle,
            ActionId actionId, IActionConfigureCallback uiCallback, object uiCallbackState, ref object asyncResult,
            IdedValueItemReferenceIdentifier variableReference, WorkspaceHandle parentWorkspaceHandle,
            ILogger logger,
            Reference actionContextReference, uint actionContextBit, WorkspaceHandle actionContextWorkspaceHandle,
            ActionTypeEnum actionType, DdItemReferenceIdentifier methodReferenceIdentifier,
            IWrapperActionCallback wrapperCallback) :
            base(context, workspaceHandle, actionId, uiCallback, uiCallbackState, actionContextReference,
                actionContextBit, actionContextWorkspaceHandle, actionType, methodReferenceIdentifier, wrapperCallback)
        {
            WrapperMethodAsyncResult = asyncResult;
            VariableReference = variableReference;
            ParentWorkspaceHandle = parentWorkspaceHandle;
            _logger = logger;
        }

        public override void CancelAction(IEddService eddService, uint callSequenceNumber, CallHandleContext context,
            SystemId sId)
        {
            // The method is cancelled before the UI is told Aborted; the state report uses the
            // caller's context and sequence number, not the stored Context.
            eddService.CancelMethod(WrapperMethodAsyncResult, context);
            var specifier = new UpdateStateConfigureSpecifer(sId, context.Context, ActionId, callSequenceNumber,
                ActionStateEnum.Aborted, UiCallbackState,
                ActionContextReference, ActionContextBit, ActionContextWorkspaceHandle, ActionType);
            UiCallback.UpdateState(specifier);
        }

        /// <summary>
        /// Method, NotLocal, Reference, VariableActivate and VariableDelete write the result back
        /// into workspace storage. Every other type, such as Variable, VariableAdd or the pre/post
        /// read and write phases, only reports its state.
        /// </summary>
        private bool ShouldUpdateWorkspaceStorage()
        {
            switch (ActionType)
            {
                case ActionTypeEnum.Method:
                case ActionTypeEnum.NotLocal:
                case ActionTypeEnum.Reference:
                case ActionTypeEnum.VariableActivate:
                case ActionTypeEnum.VariableDelete:
                    return true;
                default:
                    return false;
            }
        }

        public override void EndAction(ICallContextManager callContextManager, IWorkspaceDirector workspaceDirector,
            IEddService eddService, uint callSequenceNumber, CallHandleContext context, SystemId sId)
        {
            CallHandleContext callHandleContext;
            // Starts as Completed and becomes Aborted either when the service reports an abort or
            // when storing the result throws.
            ActionStateEnum postState = ActionStateEnum.Completed;

            // Ending the action uses the Context stored at construction, while the final state
            // report below uses the context parameter.
            EddServiceActionResult result = eddService.EndAction(WrapperMethodAsyncResult, Context);
            if (result.Aborted)
            {
                postState = ActionStateEnum.Aborted;
            }

            if (ShouldUpdateWorkspaceStorage())
            {
                // A temporary call context over the parent workspace is needed to set the value;
                // the finally block destroys it even when the write throws.
                callHandleContext = callContextManager.CreateCallContext(
                    workspaceDirector.GetWorkspace(ParentWorkspaceHandle), Context.Context,
                    "EndAction - updating storage");
                try
                {
                    // For an aborted result the call context is still created and destroyed, but
                    // no value is written.
                    if (postState == ActionStateEnum.Completed)
                    {
                        SetValueSpecifier setValueSpecifier = new SetValueSpecifier(
                            VariableReference,
                            result.Data,
                            ParentWorkspaceHandle,
                            callHandleContext.Context);
                        workspaceDirector.SetUnscaledValue(setValueSpecifier, callHandleContext);
                    }
                }
                catch (Exception ex)
                {
                    var logEntry = new LogEntry("Unhandled exception occurred while setting a value for a Variable Action.",
                        new List<string> { "General", "BuiltinSupport" }, null, TraceEventType.Error);

                    logEntry.ExtendedProperties.Add("Exception", ex);
                    _logger.Log(logEntry);
                    // A storage failure is logged and not rethrown, so an action the service
                    // completed is reported as Aborted instead.
                    postState = ActionStateEnum.Aborted;
                }
                finally
                {
                    callContextManager.DestroyCallContext(callHandleContext.CallHandle, "End Action - storage updated");
                }
            }

            // This state report runs on every path through EndAction, whether or not storage was
            // updated.
            var specifier = new UpdateStateConfigureSpecifer(sId, context.Context, ActionId, callSequenceNumber,
                postState, UiCallbackState,
                ActionContextReference, ActionContextBit, ActionContextWorkspaceHandle, ActionType);
            UiCallback.UpdateState(specifier);
        }
    }
}
