/*
 * Manages a per-user lock and an edit-mode state machine (None, Editing, Exiting, Aborting) for a
 * configuration node, and fans commit and abort requests out to the nodes it references. The
 * shared state is m_lockStatus and m_editModeState, both read and written under m_lock. The
 * expected order of calls is lock, enter edit mode, exit or abort, then unlock, and each step
 * checks that the caller's user context owns the lock. Exit and abort collect every referenced
 * node that implements IConfigurationOperations and run one operation per node through a
 * ResultCollector. The final edit state depends on whether all of those operations succeed. Every
 * change is reported to the notification service and then raised as a local event, always after
 * m_lock is released.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using FdiEditModeState = Velledex.CCS.Common.Data.EditModeState;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// Derived nodes get lock, break-lock and edit-mode handling on top of BaseNode, and can
    /// replace the unlock path through the virtual BeginUnlock and EndUnlock.
    /// </summary>
    public abstract class AccessControlNode : BaseNode, IAccessControlNode, IEditableNode, ILockable
    {
        /// <summary>
        /// Used to resolve reference targets to nodes when deciding which references take part in
        /// commit and abort.
        /// </summary>
        private readonly IAddressSpace m_addressSpace;
        private readonly ILogger m_logger;
        /// <summary>
        /// Receives the LockStatusChangedEvent, EditModeStateChangedEvent and BreakLockEvent
        /// objects built in this class.
        /// </summary>
        private readonly INotificationService m_notificationRecieverService;

        /// <summary>
        /// Passed into each CommitChangesOperation; this class does not use it itself.
        /// </summary>
        private readonly IParameterBrowsePathBuilder m_parameterBrowsePathBuilder;

        /// <summary>
        /// Set once in the constructor from the node data and used as the identifier in every event
        /// and log entry.
        /// </summary>
        private SystemId m_systemId;

        public SystemId SystemId
        {
            get => m_systemId;
            private set => m_systemId = value;
        }

        /// <summary>
        /// Raised by OnEditModeStateChanged after each successful change, once the notification has
        /// been reported.
        /// </summary>
        public event EventHandler<ValueEventArgs<IEditableNode>> EditModeStateChanged;
        /// <summary>
        /// Raised by OnLockStatusChanged after a successful lock or unlock.
        /// </summary>
        public event EventHandler<ValueEventArgs<ILockable>> LockStatusChanged;

        /// <summary>Subscribes to EditModeStateChanged.</summary>
        public void AddEditModeChanged(EventHandler<ValueEventArgs<IEditableNode>> handler) => EditModeStateChanged += handler;

        /// <summary>Unsubscribes from EditModeStateChanged.</summary>
        public void RemoveEditModeChanged(EventHandler<ValueEventArgs<IEditableNode>> handler) => EditModeStateChanged -= handler;

        /// <summary>Subscribes to LockStatusChanged.</summary>
        public void AddLockChanged(EventHandler<ValueEventArgs<ILockable>> handler) => LockStatusChanged += handler;

        /// <summary>Unsubscribes from LockStatusChanged.</summary>
        public void RemoveLockChanged(EventHandler<ValueEventArgs<ILockable>> handler) => LockStatusChanged -= handler;

        /// <summary>
        /// Guards m_editModeState and m_lockStatus; C# lock is re-entrant on the same thread, so
        /// the nested acquisitions reached from Unlock do not block themselves.
        /// </summary>
        private readonly object m_lock = new object();
        private FdiEditModeState m_editModeState;
        /// <summary>
        /// The instance itself never changes, but its IsLocked and UserContext fields are mutated
        /// in place; the getters hand out copies instead.
        /// </summary>
        private readonly LockStatus m_lockStatus;

        /// <summary>
        /// Throws ArgumentException when nodeData.Data has no "SystemId" entry, and the cast throws
        /// if the entry is not a SystemId; a new node starts unlocked and in edit mode None.
        /// </summary>
        protected AccessControlNode(
            NodeData nodeData,
            INodeBuilder nodeBuilder,
            IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager,
            IAddressSpace addressSpace,
            ILogger logger,
            INotificationService notificationRecieverService,
            IParameterBrowsePathBuilder parameterBrowsePathBuilder)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            m_addressSpace = addressSpace;
            m_notificationRecieverService = notificationRecieverService;
            m_parameterBrowsePathBuilder = parameterBrowsePathBuilder;
            m_logger = logger;

            if (!nodeData.Data.ContainsKey("SystemId"))
            {
                throw new ArgumentException("Sid not found in Node Data", nameof(nodeData));
            }

            SystemId = (SystemId) nodeData.Data["SystemId"];
            m_editModeState = FdiEditModeState.None;
            m_lockStatus = new LockStatus
            {
                IsLocked = false,
                UserContext = null
            };
        }

        /// <summary>
        /// If the node is in Editing, this starts an abort whose callback tries to unlock once the
        /// abort finishes. BeginAbortEditMode throws StatusException when the caller does not own
        /// the lock. The statuses of both the abort and the unlock are discarded.
        /// </summary>
        public override void Unlock(CallContext callContext)
        {
            lock(m_lock)
            {
                if(m_editModeState == FdiEditModeState.Editing)
                {
                    BeginAbortEditMode(callContext, ar =>
                    {
                        OnAbortEditModeCompleted(ar);
                        BeginUnlock(callContext, OnUnlockCompleted, null);
                    }, null);
                }

                // The base unlock runs whether or not an abort was started.
                base.Unlock(callContext);

                // When the abort completed synchronously and its callback already unlocked,
                // IsLocked is false here and no second unlock is attempted. BeginUnlock still
                // fails unless the caller owns the lock and the edit mode is None.
                if(m_lockStatus.IsLocked)
                {
                    BeginUnlock(callContext, OnUnlockCompleted, null);
                }
            }
        }

        public IAsyncResult
            BeginBreakLock(CallContext callContext, AsyncCallback callback, object state)
        {
            // The status starts as success, so the None edit state falls straight through to the
            // unlock step.
            var status = new Status(null, default(StatusType), true);
            BreakLockEvent breakLockEvent = null;

            FdiEditModeState currentEditModeState;
            LockStatus lockStatus;
            LockStatus originalLockStatus = null;
            lock(m_lock)
            {
                // This is a reference to the live lock object, not a copy, so the later IsLocked
                // test sees its current value.
                lockStatus = m_lockStatus;
                currentEditModeState = m_editModeState;
                // Any user may break the lock, so it is taken over before the owner-only abort
                // and unlock run.
                if(m_lockStatus.IsLocked &&
                   (m_editModeState == FdiEditModeState.None || m_editModeState == FdiEditModeState.Editing))
                {
                    // Keeps the previous owner so the lock can be handed back if aborting or
                    // unlocking fails; the takeover happens only for None and Editing, so for
                    // Exiting or Aborting this stays null.
                    originalLockStatus = new LockStatus
                    {
                        IsLocked = true,
                        UserContext = m_lockStatus.UserContext
                    };
                    m_lockStatus.UserContext = callContext.UserContext;
                }
            }

            // Example: user A holds the lock in Editing and user B breaks it. The owner becomes B,
            // the abort and unlock run as B, and a BreakLockEvent carries B's context. If the
            // abort fails, A is restored as owner.
            if(!lockStatus.IsLocked)
            {
                status = new Status(InformationModelStatus.FdiLockNotTaken, default(StatusType), false);
            }
            else
            {
                // The decision uses the edit state captured under the lock, not the current one.
                switch(currentEditModeState)
                {
                case FdiEditModeState.None:
                    break;
                case FdiEditModeState.Editing:
                    // The abort runs with the caller as owner thanks to the takeover above, and
                    // the result is read straight back through EndAbortEditMode.
                    status = EndAbortEditMode(BeginAbortEditMode(callContext, ar => { }, null));
                    break;
                case FdiEditModeState.Exiting:
                    // Exiting and Aborting are not interrupted; the caller gets a failure status
                    // and the owner is left as it was.
                    status = new Status(InformationModelStatus.FdiWaitForDeviceToCompleteCommunication, default(StatusType), false);
                    break;
                case FdiEditModeState.Aborting:
                    status = new Status(InformationModelStatus.FdiAbortInProgress, default(StatusType), false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }

                // A failed abort is logged and the unlock is skipped, so the node stays locked and
                // in its current edit state.
                if(!status.IsSuccessful)
                {
                    var logEntry =
                        new LogEntry(
                            $"Breaking lock failed to abort edit mode. Id: {SystemId}",
                            new List<string> {"General", "Information Model"},
                            null,
                            TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", status);
                    m_logger.Log(logEntry);
                }
                else
                {
                    // Unlocking requires edit mode None, which a successful abort has just set.
                    var unlockStatus = EndUnlock(BeginUnlock(callContext, ar => { }, null));
                    if(!unlockStatus.IsSuccessful)
                    {
                        var logEntry =
                            new LogEntry(
                                $"Breaking lock failed to unlock AC Node. Id: {SystemId}",
                                new List<string> {"General", "Information Model"},
                                null,
                                TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Status", unlockStatus);
                        m_logger.Log(logEntry);
                        // An unlock failure replaces the success status so that the original owner
                        // is restored below.
                        status = unlockStatus;
                    }
                    else
                    {
                        breakLockEvent = new BreakLockEvent(SystemId, callContext);
                    }
                }
            }

            // On failure the lock goes back to its previous owner.
            if(!status.IsSuccessful && originalLockStatus != null)
            {
                lock(m_lock)
                {
                    // A lock that was released in the meantime is not given an owner again.
                    if(m_lockStatus.IsLocked)
                    {
                        m_lockStatus.UserContext = originalLockStatus.UserContext;
                    }
                }
            }

            // The notification is sent outside m_lock, and only when both the abort (if any) and
            // the unlock succeeded.
            if(breakLockEvent != null)
            {
                m_notificationRecieverService.ReportNotification(breakLockEvent);
            }

            // Always completes synchronously; failures come back as the Status value, not as
            // exceptions.
            var asyncResult = new AsyncResult<Status>(callback, state);
            asyncResult.SetAsCompleted(status, null, true);

            return asyncResult;
        }

        public Status EndBreakLock(IAsyncResult ar) => ((AsyncResult<Status>) ar).EndInvoke();

        public IAsyncResult BeginEnterEditMode(
            CallContext callContext,
            AsyncCallback callback,
            object state)
        {
            // None to Editing succeeds, and Editing to Editing returns FdiEditModeAlreadyInEdit.
            // From Exiting or Aborting, ChangeEditModeState throws, so this Begin call can throw
            // instead of completing.
            var result = ChangeEditModeState(FdiEditModeState.Editing, callContext, string.Empty);

            var asyncResult = new AsyncResult<Status>(callback, state);
            asyncResult.SetAsCompleted(result, null, true);

            return asyncResult;
        }

        public Status EndEnterEditMode(IAsyncResult ar) => ((AsyncResult<Status>) ar).EndInvoke();

        public IAsyncResult BeginExitEditMode(
            string reason,
            CallContext callContext,
            AsyncCallback callback,
            object state)
        {
            // Created first because both the immediate path and the collector callback complete
            // this same object.
            var asyncResult = new AsyncResult<CommitViewState>(callback, state);

            // Moving to Exiting requires the caller to own the lock and the node to be in Editing;
            // an unsuccessful status is rethrown as a StatusException.
            var status = ChangeEditModeState(FdiEditModeState.Exiting, callContext, reason);

            if(!status.IsSuccessful)
            {
                throw new StatusException(status, "Error Exiting Edit Mode.");
            }

            // Only references whose target node implements IConfigurationOperations take part in
            // the commit.
            var configurationReferences = base.GetExistingReferences()
                .Where(reference => m_addressSpace.GetNode(reference.Target.NodeId) is IConfigurationOperations)
                .ToList();

            // With nothing to commit, the node goes straight back to None and the exit succeeds,
            // flagged as not completed synchronously.
            if(!configurationReferences.Any())
            {
                SetEditModeState(FdiEditModeState.None, callContext, reason);
                var exitEditModeResult = new CommitViewState();
                exitEditModeResult.Status = new Status(null, default(StatusType), true);
                asyncResult.SetAsCompleted(exitEditModeResult, null, false);
                return asyncResult;
            }

            // Each operation commits one referenced node's changes, and EndExecute returns one
            // result per operation.
            var resultCollector = new ResultCollector<ViewCommitChangesResult>(m_logger);
            foreach(var reference in configurationReferences)
            {
                var operation = new CommitChangesOperation(
                    (IConfigurationOperations) m_addressSpace.GetNode(reference.Target.NodeId),
                    callContext,
                    m_parameterBrowsePathBuilder,
                    m_logger);
                resultCollector.AddOperation(operation);
            }

            resultCollector.BeginExecute(
                callContext,
                ar =>
                {
                    var commitResults = resultCollector.EndExecute(ar).ToList();
                    // Example: with three configuration nodes where two commits succeed and one
                    // fails, the node returns to Editing, Status aggregates all three statuses,
                    // and Results holds all three entries.
                    var allCommitted = commitResults.All(commitResult => commitResult.Status.IsSuccessful);

                    // On partial failure the node returns to Editing so the user can retry the
                    // exit or abort; SetEditModeState does not check lock ownership or the current
                    // state.
                    SetEditModeState(
                        allCommitted ? FdiEditModeState.None : FdiEditModeState.Editing,
                        callContext,
                        reason);

                    var exitEditModeResult = new CommitViewState();
                    exitEditModeResult.Status = new Status(null, default(StatusType), true);

                    if(!allCommitted)
                    {
                        exitEditModeResult.Status = (
                            new Status(
                                null,
                                default(StatusType),
                                commitResults.Select(commitResult => commitResult.Status),
                                false));
                        // Results is filled only on failure, so a successful exit leaves it at the
                        // CommitViewState default.
                        exitEditModeResult.Results = commitResults;
                    }

                    // The caller's callback runs from here, after the edit-mode event has been
                    // raised.
                    asyncResult.SetAsCompleted(exitEditModeResult, null, false);
                },
                state);

            return asyncResult;
        }

        public CommitViewState EndExitEditMode(IAsyncResult ar) => ((AsyncResult<CommitViewState>) ar).EndInvoke();

        public IAsyncResult BeginAbortEditMode(CallContext callContext, AsyncCallback callback, object state)
        {
            var asyncResult = new AsyncResult<Status>(callback, state);

            // Moving to Aborting requires lock ownership and the Editing state. From None this
            // throws FdiNotInEditMode, and from Exiting it throws
            // FdiWaitForDeviceToCompleteCommunication.
            var status = ChangeEditModeState(FdiEditModeState.Aborting, callContext, string.Empty);

            if(!status.IsSuccessful)
            {
                throw new StatusException(status, "Error Aborting Edit Mode.");
            }

            var configurationReferences = base.GetExistingReferences()
                .Where(reference => m_addressSpace.GetNode(reference.Target.NodeId) is IConfigurationOperations)
                .ToList();

            // With no configuration references, the abort succeeds at once and the state returns
            // to None.
            if(!configurationReferences.Any())
            {
                SetEditModeState(FdiEditModeState.None, callContext, string.Empty);
                asyncResult.SetAsCompleted(
                    new Status(null, default(StatusType), true),
                    null,
                    false);
                return asyncResult;
            }

            // Runs one AbortEditSubOperation per referenced configuration node, each yielding a
            // Status.
            var resultCollector = new ResultCollector<Status>(m_logger);
            foreach(var reference in configurationReferences)
            {
                var operation = new AbortEditSubOperation(
                    (IConfigurationOperations) m_addressSpace.GetNode(reference.Target.NodeId),
                    m_logger);
                resultCollector.AddOperation(operation);
            }

            resultCollector.BeginExecute(
                callContext,
                ar =>
                {
                    var result = new Status(null, default(StatusType), true);
                    var abortResults = resultCollector.EndExecute(ar).ToList();
                    var allAborted = abortResults.All(abortResult => abortResult.IsSuccessful);

                    // If any sub-abort fails, the node goes back to Editing rather than None, so
                    // unlocking stays blocked until a later exit or abort succeeds.
                    SetEditModeState(
                        allAborted ? FdiEditModeState.None : FdiEditModeState.Editing,
                        callContext,
                        string.Empty);

                    if(!allAborted)
                    {
                        // On failure, the returned Status wraps every sub-operation status,
                        // including the successful ones.
                        result = new Status(InformationModelStatus.Unknown, default(StatusType), abortResults, false);
                    }

                    // Unlike the exit path, this passes on the collector's own
                    // synchronous-completion flag.
                    asyncResult.SetAsCompleted(result, null, ar.CompletedSynchronously);
                },
                state);

            return asyncResult;
        }

        public Status EndAbortEditMode(IAsyncResult ar) => ((AsyncResult<Status>) ar).EndInvoke();

        public IAsyncResult BeginLock(
            CallContext callContext,
            AsyncCallback callback,
            object state)
        {
            Status result;

            LockStatus lockStatus = null;
            lock(m_lock)
            {
                // Locking again as the same user reports FdiLockAlreadyOwned, and locking as
                // another user reports FdiLockAlreadyTaken; the lock is not reentrant per user.
                if(m_lockStatus.IsLocked)
                {
                    if(m_lockStatus.UserContext.IsEqual(callContext.UserContext))
                    {
                        result = new Status(InformationModelStatus.FdiLockAlreadyOwned, default(StatusType), false);
                    }
                    else
                    {
                        result = new Status(InformationModelStatus.FdiLockAlreadyTaken, default(StatusType), false);
                    }
                }
                else
                {
                    result = new Status(null, default(StatusType), true);
                    m_lockStatus.IsLocked = true;
                    m_lockStatus.UserContext = callContext.UserContext;
                    // The event gets a copy taken inside m_lock, so it records the state as it was
                    // at this change.
                    lockStatus = new LockStatus
                    {
                        IsLocked = m_lockStatus.IsLocked,
                        UserContext = m_lockStatus.UserContext
                    };
                }
            }

            // Only a change of owner is reported: first the notification service, then local
            // subscribers.
            if(result.IsSuccessful)
            {
                m_notificationRecieverService.ReportNotification(new LockStatusChangedEvent(SystemId, lockStatus, callContext));

                OnLockStatusChanged();
            }

            var asyncResult = new AsyncResult<Status>(callback, state);
            asyncResult.SetAsCompleted(result, null, true);
            return asyncResult;
        }

        public Status EndLock(IAsyncResult ar) => ((AsyncResult<Status>) ar).EndInvoke();

        /// <summary>
        /// The checks run in a fixed order: lock not taken, caller not the owner, then edit mode
        /// not None. So a non-owner gets FdiLockAlreadyTaken even while an edit is in progress.
        /// </summary>
        public virtual IAsyncResult BeginUnlock(
            CallContext callContext,
            AsyncCallback callback,
            object state)
        {
            Status result;

            LockStatus lockStatus = null;
            lock(m_lock)
            {
                if(!m_lockStatus.IsLocked)
                {
                    result = new Status(InformationModelStatus.FdiLockNotTaken, default(StatusType), false);
                }
                else if(!(m_lockStatus.UserContext.IsEqual(callContext.UserContext)))
                {
                    result = new Status(InformationModelStatus.FdiLockAlreadyTaken, default(StatusType), false);
                }
                else if(m_editModeState != FdiEditModeState.None)
                {
                    result = new Status(InformationModelStatus.FdiWrongEditModeState, default(StatusType), false);
                }
                else
                {
                    result = new Status(null, default(StatusType), true);
                    m_lockStatus.IsLocked = false;
                    m_lockStatus.UserContext = null;
                    lockStatus = new LockStatus
                    {
                        IsLocked = m_lockStatus.IsLocked,
                        UserContext = m_lockStatus.UserContext
                    };
                }
            }

            if(result.IsSuccessful)
            {
                m_notificationRecieverService.ReportNotification(new LockStatusChangedEvent(SystemId, lockStatus, callContext));

                OnLockStatusChanged();
            }

            var asyncResult = new AsyncResult<Status>(callback, state);
            asyncResult.SetAsCompleted(result, null, true);
            return asyncResult;
        }

        public virtual Status EndUnlock(IAsyncResult ar) => ((AsyncResult<Status>) ar).EndInvoke();

        /// <summary>
        /// Returns the value read under m_lock; it may already be out of date when the caller uses
        /// it.
        /// </summary>
        public FdiEditModeState GetEditMode()
        {
            FdiEditModeState editModeState;
            lock(m_lock)
            {
                editModeState = m_editModeState;
            }
            return editModeState;
        }

        public LockStatus GetLockStatus()
        {
            LockStatus lockStatus;
            lock(m_lock)
            {
                // Returns a new LockStatus so callers cannot change the node's own instance; the
                // UserContext object itself is the same reference.
                lockStatus = new LockStatus
                {
                    IsLocked = m_lockStatus.IsLocked,
                    UserContext = m_lockStatus.UserContext
                };
            }
            return lockStatus;
        }

        /// <summary>
        /// The delegate is copied into a local first, so a handler removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        public void OnLockStatusChanged()
        {
            var propertyChanged = LockStatusChanged;
            if(propertyChanged != null)
            {
                propertyChanged(this, new ValueEventArgs<ILockable>(this));
            }
        }

        private void OnEditModeStateChanged()
        {
            var propertyChanged = EditModeStateChanged;
            if(propertyChanged != null)
            {
                propertyChanged(this, new ValueEventArgs<IEditableNode>(this));
            }
        }

        /// <summary>
        /// Runs while m_lock is held, so the message shows the state that rejected the change.
        /// </summary>
        private StatusException CreateEditModeChangeException(InformationModelStatus informationModelStatus)
        {
            return new StatusException(new Status(informationModelStatus, default(StatusType), false),
                $"Failure occurs while changing device edit mode, device current edit mode state is {m_editModeState} ");
        }

        /// <summary>
        /// Applies a command under m_lock after checking lock ownership. Allowed moves are None to
        /// Editing, Editing to any other state, and Exiting or Aborting to None. Editing to Editing
        /// is returned as a failure, while the other illegal moves throw StatusException.
        /// </summary>
        private Status ChangeEditModeState(
            FdiEditModeState commandEditMode,
            CallContext callContext,
            string abortReason)
        {
            Status result = null;
            var stateChanged = false;
            // Replaced by the actual state only after a successful change; otherwise it is unused.
            var newEditModeState = commandEditMode;
            FdiEditModeState originalEditModeState;

            lock(m_lock)
            {
                originalEditModeState = m_editModeState;

                // Ownership is checked before the transition, so a caller without the lock always
                // gets a status and never an exception from the switch.
                if(!m_lockStatus.IsLocked)
                {
                    result = new Status(InformationModelStatus.FdiLockNotTaken, default(StatusType), false);
                }
                else if(!m_lockStatus.UserContext.IsEqual(callContext.UserContext))
                {
                    result = new Status(InformationModelStatus.FdiLockAlreadyTaken, default(StatusType), false);
                }
                else
                {
                    switch(m_editModeState)
                    {
                    case FdiEditModeState.None:
                        if(commandEditMode == FdiEditModeState.Editing)
                        {
                            m_editModeState = FdiEditModeState.Editing;
                            result = new Status(null, default(StatusType), true);
                        }
                        else if(commandEditMode == FdiEditModeState.Exiting ||
                                commandEditMode == FdiEditModeState.Aborting)
                        {
                            // Exiting or aborting when no edit is active throws rather than
                            // returning a status.
                            throw CreateEditModeChangeException(InformationModelStatus.FdiNotInEditMode);
                        }

                        break;

                    case FdiEditModeState.Editing:
                        switch(commandEditMode)
                        {
                        case FdiEditModeState.None:
                        case FdiEditModeState.Exiting:
                        case FdiEditModeState.Aborting:
                            m_editModeState = commandEditMode;
                            result = new Status(null, default(StatusType), true);
                            break;
                        case FdiEditModeState.Editing:
                            result = new Status(InformationModelStatus.FdiEditModeAlreadyInEdit, default(StatusType), false);
                            break;
                        }

                        break;

                    case FdiEditModeState.Exiting:
                        switch(commandEditMode)
                        {
                        case FdiEditModeState.None:
                            m_editModeState = commandEditMode;
                            result = new Status(null, default(StatusType), true);
                            break;
                        case FdiEditModeState.Editing:
                        case FdiEditModeState.Aborting:
                            throw CreateEditModeChangeException(InformationModelStatus.FdiWaitForDeviceToCompleteCommunication);
                        }

                        break;

                    case FdiEditModeState.Aborting:
                        switch(commandEditMode)
                        {
                        case FdiEditModeState.None:
                            m_editModeState = commandEditMode;
                            result = new Status(null, default(StatusType), true);
                            break;
                        case FdiEditModeState.Editing:
                        case FdiEditModeState.Exiting:
                            throw CreateEditModeChangeException(InformationModelStatus.FdiAbortInProgress);
                        }

                        break;
                    }
                }

                // result stays null when no transition matched, for example a None command while
                // in None, and that case is treated as no change.
                if(result != null && result.IsSuccessful)
                {
                    stateChanged = true;
                    newEditModeState = m_editModeState;
                }
            }

            // The notification and event are raised outside m_lock, with the old and new states
            // captured inside it.
            if(stateChanged)
            {
                var editModeStateChangedEvent = new EditModeStateChangedEvent(
                    SystemId,
                    originalEditModeState,
                    newEditModeState,
                    abortReason,
                    callContext);

                m_notificationRecieverService.ReportNotification(editModeStateChangedEvent);
                OnEditModeStateChanged();
            }

            return result;
        }

        /// <summary>
        /// Forces the state without checking ownership or legality, and always reports an event
        /// even when the old and new states are equal; exit and abort use it to leave Exiting or
        /// Aborting.
        /// </summary>
        private void SetEditModeState(
            FdiEditModeState commandEditMode,
            CallContext callContext,
            string abortReason)
        {
            FdiEditModeState editModeState;

            lock(m_lock)
            {
                editModeState = m_editModeState;
                m_editModeState = commandEditMode;
            }

            var editModeStateChangedEvent = new EditModeStateChangedEvent(
                SystemId,
                editModeState,
                commandEditMode,
                abortReason,
                callContext);

            m_notificationRecieverService.ReportNotification(editModeStateChangedEvent);
            OnEditModeStateChanged();
        }

        /// <summary>
        /// Finishes the abort started in Unlock; the returned Status is not used.
        /// </summary>
        private void OnAbortEditModeCompleted(IAsyncResult ar) => EndAbortEditMode(ar);

        /// <summary>
        /// Finishes the unlock started in Unlock; the returned Status is not used.
        /// </summary>
        private void OnUnlockCompleted(IAsyncResult ar) => EndUnlock(ar);
    }
}
