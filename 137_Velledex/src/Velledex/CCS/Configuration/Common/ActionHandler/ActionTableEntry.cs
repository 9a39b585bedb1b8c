using System;
using System.Collections.Generic;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    /// <summary>
    /// Base for one in-progress action. Subclasses override CancelAction and EndAction, which do
    /// nothing by default.
    /// </summary>
    public abstract class ActionTableEntry
	{
        /// <summary>
        /// Contains the identifying Id of the action.
        /// </summary>
        public ActionId ActionId { get; private set; }

        /// <summary>
        /// This is the Call context for the data interface call associated with this action.
        /// </summary>
        public CallHandleContext Context { get; private set; }

		/// <summary>
		/// This is the workspace handle for the workspace in which this action was initiated.
		/// </summary>
		public WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Signifies whether this action is being aborted.  This is set in the SetAbortingFlag method.
        /// </summary>
        public bool Aborting { get; private set; }

		/// <summary>
		/// Current abort level of this action; starts at NoAbort and is only raised, never lowered,
		/// by SetAbortedType.
		/// </summary>
		public AbortTypeEnum AbortType { get; private set; }

        /// <summary>
        /// This flags tells if the action stack for the action entry is waiting for more data.  More data 
        /// means aither more input data from the calling FF application, or waiting for more response 
        /// data from the HART device.
        /// </summary>
        public bool WaitingForInput { get; set; }

        /// <summary>
        /// This is the callback object used to invoke methods on the UI.
        /// </summary>
        public IActionConfigureCallback UiCallback { get; private set; }

        /// <summary>
        /// This is the object passed to the WrapperCallback action object.  It is opaque to the object, but
        /// may be needed for processing a response from the UI.
        /// </summary>
        public object UiCallbackState { get; private set; }

        /// <summary>
        /// This is the reference to the object containing this action.
        /// </summary>
        public Reference ActionContextReference { get; private set; }

        /// <summary>
        /// This is the context bit of the containing object (if a method).
        /// </summary>
        public uint ActionContextBit { get; private set; }

        /// <summary>
        /// This is the workspace handle of the containing object (if it is a method).
        /// </summary>
        public WorkspaceHandle ActionContextWorkspaceHandle { get; private set; }

        /// <summary>
        /// This is the type of this action.
        /// </summary>
        public ActionTypeEnum ActionType { get; set; }

        /// <summary>
        /// This flags if this action is a value action that was invoked due to parent method invocation.
        /// If the method action unwinds, this action will be aborted.
        /// </summary>
        public bool IsValueActionOfAParentMethod;

        /// <summary>
        /// This is the information needed to make a read, write, or command request on behalf of this action.
        /// It is sent to the driver in the IRq object to read/write values or send commands.
        /// </summary>
        public SendRequestPayload SendRequestPayload { get; private set; }

        /// <summary>
        /// The goal of implementing this was to provide some mechanism by which the response for an command request can
        /// be known to the code that processes the IRsp response from the driver.
        /// 
        /// Use this as the common parameter common to all communication requests, any response which comes
        /// in from the driver will have this communication response as part of the parameter template, so it will be
        /// known univocally what the response is for.
        /// </summary>
        public CommunicationResponse CommunicationResponse { get; private set; }

        /// <summary>
        /// This is the call sequence number sent for the UI callback.  This value is saved for validation with
        /// the return callback to verify we are still within the original callback context.
        /// </summary>
        public uint UiRequsetCallSequenceNumber { get; set; }

        /// <summary>
        /// This is a container for the map of parameter updates sent to the driver which is a result of this 
        /// action being executed.  This is a storage for the parameter updates.  Each update call from
        /// the UI or the driver will update this collection with the latest values.  On termination this
        /// list will be pulled up as appropriate to provide the final value updates to the action caller.
        /// </summary>
        public List<ParameterValue> ParameterChangedValues;

        /// <summary>
        /// This is the callback object passed to each action request by the dd container.
        /// </summary>
        public IWrapperActionCallback WrapperCallback { get; set; }

        /// <summary>
        /// This is the method reference identifier of the parent method for the given action (if any)
        /// </summary>
        public DdItemReferenceIdentifier MethodReferenceIdentifier;

        /// <summary>
		/// Class Constructor.
        /// </summary>
        protected ActionTableEntry(CallHandleContext callContext, WorkspaceHandle workspaceHandle, ActionId actionId, IActionConfigureCallback uiCallback,
                                    object uiCallbackState, Reference actionContextReference, uint actionContextBit, WorkspaceHandle actionContextWorkspaceHandle, ActionTypeEnum actionType,
                                    DdItemReferenceIdentifier methodReferenceIdentifier, IWrapperActionCallback wrapperCallback)
        {
            Context = callContext;
            WorkspaceHandle = workspaceHandle;
            ActionId = actionId;
            UiCallback = uiCallback;
            UiCallbackState = uiCallbackState;
            ActionContextReference = actionContextReference;
            ActionContextBit = actionContextBit;
            ActionContextWorkspaceHandle = actionContextWorkspaceHandle;
            ActionType = actionType;
            WrapperCallback = wrapperCallback;
            // A new entry starts idle, not aborting, at NoAbort, not tied to a parent method, and
            // with sequence number 0; callers set these later as the action progresses.
            WaitingForInput = false;
            Aborting = false;
            AbortType = AbortTypeEnum.NoAbort;
            IsValueActionOfAParentMethod = false;
            UiRequsetCallSequenceNumber = 0;
            // Created empty here so AddUpdateValueChange can run without a null check on a fresh
            // entry.
            ParameterChangedValues = new List<ParameterValue>();
            MethodReferenceIdentifier = methodReferenceIdentifier;
        }

        /// <summary>
        /// Marks the action as aborting and asks for at least AbortCurrent; the Aborting flag stays
        /// true even when a wider abort level already exists.
        /// </summary>
        public void SetAbortingFlag()
        {
            Aborting = true;
            SetAbortedType(AbortTypeEnum.AbortCurrent);
        }

        /// <summary>
        /// Abort levels only escalate: AbortAll outranks AbortAllOnAnyAbort, which outranks
        /// AbortCurrent. A weaker request never replaces a stronger level already set, so calling
        /// SetAbortingFlag after AbortAll still leaves AbortAll in place.
        /// </summary>
        public void SetAbortedType(AbortTypeEnum abortType)
        {
            // Values outside the three handled cases, including NoAbort, leave AbortType
            // unchanged, so this method cannot clear an abort once set.
            switch (abortType)
            {
                case AbortTypeEnum.AbortAll:
                    AbortType = AbortTypeEnum.AbortAll;
                    break;
                case AbortTypeEnum.AbortAllOnAnyAbort:
                    // An AbortAll already recorded must survive a later AbortAllOnAnyAbort
                    // request.
                    if (AbortType == AbortTypeEnum.AbortAll)
                    {
                        break;
                    }

                    AbortType = AbortTypeEnum.AbortAllOnAnyAbort;
                    break;
                case AbortTypeEnum.AbortCurrent:
                    // AbortCurrent only applies when no wider abort is pending; both checks keep
                    // an earlier AbortAll or AbortAllOnAnyAbort from being narrowed to this action
                    // alone.
                    if (AbortType == AbortTypeEnum.AbortAll)
                    {
                        break;
                    }

                    if (AbortType == AbortTypeEnum.AbortAllOnAnyAbort)
                    {
                        break;
                    }

                    AbortType = AbortTypeEnum.AbortCurrent;
                    break;
            }
        }

        /// <summary>
        /// This should be invoked for new responses from the driver.
        /// </summary>
        /// <param name="communicationResponse">The response received from the driver.</param>
        /// <param name="sendRequestPayload">The request the response belongs to.</param>
        public void SetResponseCode(CommunicationResponse communicationResponse, SendRequestPayload sendRequestPayload)
        {
            // The response and its request are replaced together so the code handling a driver
            // response always sees the request that response belongs to; earlier pairs are
            // overwritten, not kept.
            CommunicationResponse = communicationResponse;
            SendRequestPayload = sendRequestPayload;
        }

        /// <summary>
        /// This method is invoked when the ActionTableEntry is cancelled
        /// and needs to perform all cancellation requires.  This will typically mean
        /// issuing a cancel request to the device if this entry is current executing 
        /// in the device.
        /// </summary>
        public virtual void CancelAction(IEddService eddService, UInt32 callSequenceNumber, CallHandleContext context, SystemId sId)
        {
        }

        public virtual void EndAction(ICallContextManager callContextManager, IWorkspaceDirector workspaceDirector, IEddService eddService, UInt32 callSequenceNumber, CallHandleContext context, SystemId sId)
        {
        }

        /// <summary>
        /// Keeps at most one entry per value access key: a later change for the same parameter
        /// overwrites the stored value in place, so the list holds only the latest value per
        /// parameter. For example, writing A=1, then B=2, then A=3 leaves two entries, A=3 and B=2,
        /// with A still first.
        /// </summary>
        public void AddUpdateValueChange(ParameterValue value)
        {
            foreach (ParameterValue i in ParameterChangedValues)
            {
                // Matching is by value access key, not reference equality, so separate
                // ParameterValue instances for the same parameter merge.
                if(i.ParameterId.ValueAccessKeyEquals(value.ParameterId))
                {
                    // Only Value is copied; the stored entry keeps its own ParameterId and any
                    // other state, and the passed object is not added.
                    i.Value = value.Value;
                    return;
                }
            }
            // Reached only when no entry matches, so new parameters keep first-seen order at the
            // end of the list.
            ParameterChangedValues.Add(value);
        }
    }
}
