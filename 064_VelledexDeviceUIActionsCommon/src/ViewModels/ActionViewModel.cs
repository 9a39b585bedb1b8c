/*
 * Drives one server-directed action on the device screen and turns the user's button presses into
 * replies to the server. The server calls the request handlers (acknowledgement, delay, info,
 * local input, parameter input, selection, UID, state update). Each handler logs the call and
 * checks its sequence number. Most of them also store a pending reply channel and a response
 * object built by the action item factory, then set the prompt and recompute State, ProcessState
 * and the busy/cancel flags. The Next, Cancel and Close commands all end in SendResponse.
 * SendResponse takes that pending pair and sends it. When nothing is pending, it hands control to
 * the derived class's InvokeAction, AbortAction or FinishAction. One queued lock keeps the
 * handlers and SendResponse from running at the same time, and a monitor guards the pending
 * reply/object pair.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Actions.Common.Data;
using Velledex.DeviceUI.Actions.Common.Resources;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.DeviceUI.Actions.Common.ViewModels
{
    /// <summary>
    /// Represent the ActionViewModel and controls all the setting 
    /// </summary>
    public abstract class ActionViewModel : BaseViewModel, Interfaces.IActionViewModel, IDisposable, IActionRequestCallback,
                                            IActionResponseSpecifier, IActionResponseObjectCallBack, IContainDynamicButtons,
                                            IPreEditActionsCompleteCallback, IRefreshActionsCompleteCallback,
                                            IPostEditActionsCompleteCallback
    {
        /// <summary>
        /// Category tag attached to the log entries this class writes.
        /// </summary>
        private const string LOG_CATEGORY_ID = "MethodInterpreterClient";

        /// <summary>
        /// Button set currently shown for the action. SetButtons replaces it as a whole, and
        /// ClearButtons disposes it and resets it to null.
        /// </summary>
        private IList<IButton> _dynamicButtons;
        /// <summary>
        /// Guards ProcessState transitions through Enter/Exit in UpdateStatusFlags and
        /// SendResponse. It is also the target of lock statements that guard
        /// IsPreviousActionInfoReq.
        /// </summary>
        protected readonly QueuedLock ProcessStateLockObject = new QueuedLock();
        /// <summary>
        /// Held for the whole of SendResponse and for every server handler except InfoRequest. A
        /// user reply and an incoming request therefore never replace or read the pending pair
        /// halfway through.
        /// </summary>
        private readonly QueuedLock _responseLockObject = new QueuedLock();
        /// <summary>
        /// Guards swapping and clearing the DynamicButtons list.
        /// </summary>
        private readonly object _actionResponseLockObject = new object();
        protected object StatusId;
        protected IActionStatusCallback ActionStatusCallback; 
        protected readonly object CurrentActionLock = new object();
        /// <summary>
        /// Guards the ActionResponse/ResponseObject pair. Every write to ResponseObject happens
        /// inside this lock, so the pair is taken and cleared together.
        /// </summary>
        private readonly object _responseObjectLockObject = new object();
        /// <summary>
        /// Source of the localized "Next" and "Cancel" button captions. It is disposed together
        /// with the view model.
        /// </summary>
        private readonly ActionStrings _actionStrings = new ActionStrings();

        /// <summary>
        /// Builds the reply channels and response objects from incoming request specifiers. Dispose
        /// casts it to IDisposable and disposes it.
        /// </summary>
        protected IActionItemFactory ActionItemFactory;
        /// <summary>
        /// Reply channel for the latest server request that awaits an answer. When it is null,
        /// SendResponse does not reply to the server and calls the abstract hooks instead.
        /// </summary>
        protected IActionResponse ActionResponse;
        /// <summary>
        /// Sequence number of the most recent server call. It is overwritten on every check, even
        /// when the new number is lower.
        /// </summary>
        private uint _lastCallSequenceNumber;
        /// <summary>
        /// Set once the user cancels or a variable action aborts. Afterwards UpdateStatusFlags
        /// reports Completed as Aborted and keeps Aborted as Aborted.
        /// </summary>
        protected bool IsActionUserAborted;
        /// <summary>
        /// True after an InfoRequest that was not a mere prompt update. The next UpdateState then
        /// keeps that info prompt instead of blanking it. Every other request handler resets it.
        /// </summary>
        protected bool IsPreviousActionInfoReq;
        private IScanDeviceProgressTracker _scanDeviceProgressTracker;
        private string _label;
        private string _help;
        private string _menuLabel;
        private string _menuHelp;
        /// <summary>
        /// Object the user fills in to answer the current request. It is sent with ActionResponse
        /// and then cleared.
        /// </summary>
        private object _responseObject;
        private ICommand _invokeActionCommand;
        private ICommand _abortActionCommand;
        private ICommand _closeActionCommand;
        /// <summary>
        /// Close notification registered through RegisterCloseNotificationCallback and disposed on
        /// Dispose.
        /// </summary>
        protected IActionClosingNotificationInfo ActionClosingNotificationInfo;
        private ActionId _actionId;
        private string _prompt;
        private IActionAdditionalInformation _information;
        /// <summary>
        /// State reported by the server, adjusted for user aborts. ProcessState below is this view
        /// model's own phase: Created, Ongoing, Closing or Finish.
        /// </summary>
        private ActionStateEnum _state;
        protected IActionBase CurrentAction;
        private ActionProcessStateEnum _processState;
        private bool _isBusy;
        private bool _isCancelAllowed;
        private bool _disposed;

        /// <summary>
        /// Tells whether queued items remain. If items remain, a Completed state keeps ProcessState
        /// Ongoing, and Next calls InvokeAction instead of finishing.
        /// </summary>
        protected abstract bool IsItemsToProcessCollectionEmpty();

        /// <summary>
        /// Called by SendResponse when no reply is pending and either the action is still Created
        /// or items remain to process.
        /// </summary>
        protected abstract void InvokeAction();

        /// <summary>
        /// Called on a cancel with no pending reply, unless ProcessState has already reached
        /// Finish.
        /// </summary>
        protected abstract void AbortAction();

        protected abstract void GetActionHelp();

        /// <summary>
        /// Called on a reply-less Next/Close once ProcessState is Closing or Finish, on a cancel
        /// after Finish, and after a variable-action abort.
        /// </summary>
        protected abstract void FinishAction();

        /// <summary>
        /// Constructor of ActionViewModel
        /// </summary>
        /// <param name="label"></param>
        /// <param name="logger"></param>
        protected ActionViewModel(string label,
                                  ILogger logger,
                                  IActionItemFactory actionItemFactory,
                                  IScanDeviceProgressTracker scanDeviceProgressTracker)
            : base(logger)
        {
            // A null or empty label both throw. The logger and the factory are required, but the
            // progress tracker may be null.
            if (string.IsNullOrEmpty(label))
            {
                throw new ArgumentNullException("label");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (actionItemFactory == null)
            {
                throw new ArgumentNullException("actionItemFactory");
            }

            // The view model starts busy with cancel disabled and ProcessState Created.
            // UpdateStatusFlags recomputes these when the first server request arrives.
            Label = label;
            MenuLabel = "";
            Information = new ActionAdditionalInformationViewModel();
            ScanDeviceProgressTracker = scanDeviceProgressTracker;
            ProcessState = ActionProcessStateEnum.Created;
            IsBusy = true;
            IsCancelAllowed = false;
            IsActionUserAborted = false;
            ActionItemFactory = actionItemFactory;

            // Written under its lock like every other write of ResponseObject.
            lock (_responseObjectLockObject)
            {
                ResponseObject = null;
            }

            // Next and Cancel share SendResponse and differ only in the abort flag. Close chooses
            // that flag from the current ProcessState.
            InvokeActionCommand = new CommonAsyncCommand(obj => SendResponse(false)); 
            AbortActionCommand = new CommonAsyncCommand(obj => SendResponse(true));
            CloseActionCommand = new CommonAsyncCommand(obj => CloseActionCommand_Executed());

            // Must run after the commands exist, because the default buttons wrap
            // InvokeActionCommand and AbortActionCommand.
            SetDefaultButtons();
        }
        /// <summary>
        /// Same setup as the constructor above, except that no progress tracker is supplied, so
        /// ScanDeviceProgressTracker stays null.
        /// </summary>
        protected ActionViewModel(string label,
                                  ILogger logger,
                                  IActionItemFactory actionItemFactory)
            : base(logger)
        {
            if (string.IsNullOrEmpty(label))
            {
                throw new ArgumentNullException("label");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (actionItemFactory == null)
            {
                throw new ArgumentNullException("actionItemFactory");
            }

            Label = label;
            MenuLabel = "";
            Information = new ActionAdditionalInformationViewModel();
            ProcessState = ActionProcessStateEnum.Created;
            IsBusy = true;
            IsCancelAllowed = false;
            IsActionUserAborted = false;
            // Starts with no preceding info request, so the first UpdateState blanks the prompt.
            IsPreviousActionInfoReq = false;
            ActionItemFactory = actionItemFactory;

            lock (_responseObjectLockObject)
            {
                ResponseObject = null;
            }

            // Same command wiring as the other constructor, so both variants reply through
            // SendResponse.
            InvokeActionCommand = new CommonAsyncCommand(obj => SendResponse(false));
            AbortActionCommand = new CommonAsyncCommand(obj => SendResponse(true));
            CloseActionCommand = new CommonAsyncCommand(obj => CloseActionCommand_Executed());

            // Produces the initial [Next, Cancel] button set.
            SetDefaultButtons();
        }

        /// <summary>
        /// Gets or sets the dynamic buttons.
        /// </summary>
        public IList<IButton> DynamicButtons
        {
            get
            {
                return _dynamicButtons;
            }
            private set
            {
                // Raises the change notification so the view rebinds when the list is replaced or
                // set to null.
                RaiseAndSetIfChanged(() => DynamicButtons, ref _dynamicButtons, value);
            }
        }

        /// <summary>
        /// Method to set all the default buttons for an action.
        /// </summary>
        public void SetDefaultButtons()
        {
            // Only Next is added here; SetButtons appends Cancel, so the default set is [Next,
            // Cancel].
            var buttons = new List<IButton>();

            var invokeActionButton = CreateButton(InvokeActionCommand, _actionStrings.GetString("Next"));

            // CreateButton returns null when construction fails, so a failed button is left out
            // rather than added as null.
            if (invokeActionButton != null)
            {
                buttons.Add(invokeActionButton);
            }
            SetButtons(buttons);
        }

        /// <summary>
        /// The CreateButton private method.
        /// </summary>
        /// <param name="buttonCommand">It is generic Button command interface</param>
        /// <param name="buttonName">It is the button name</param>
        /// <returns>IButton interface</returns>
        private IButton CreateButton(ICommand buttonCommand, string buttonName)
        {
            // Stays null if the ButtonViewModel constructor throws. The exception is logged here
            // and the caller gets null.
            IButton button = null;

            try
            {
                button = new ButtonViewModel(Logger, buttonCommand, buttonName);
            }
            catch (Exception exception)
            {
                Logger.Log(new LogEntry(string.Format("[{0}] Error in creating action Buttons. Exception: {1}",
                                GetType().Name, exception),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }

            return button;
        }

        /// <summary>
        /// Method to set the buttons for an action.
        /// </summary>
        /// <param name="buttons"></param>
        public void SetButtons(IList<IButton> buttons)
        {
            // Appends Cancel to the caller's own list. For a UID request that list is the
            // IUidRequest's Buttons, which therefore also holds the Cancel button afterwards.
            var abortActionButton = CreateButton(AbortActionCommand, _actionStrings.GetString("Cancel"));

            if (abortActionButton != null)
            {
                buttons.Add(abortActionButton);
            }

            lock (_actionResponseLockObject)
            {
                // Disposes the previous buttons before the new list is published. ClearButtons
                // takes the same monitor again, which C# locks allow on the same thread.
                if (DynamicButtons != null)
                {
                    ClearButtons();
                }

                DynamicButtons = buttons;
            }
        }

        /// <summary>
        /// Method to clear the buttons for an action
        /// </summary>
        public void ClearButtons()
        {
            lock (_actionResponseLockObject)
            {
                if (DynamicButtons != null)
                {
                    // Each button is disposed and then the list itself is emptied, so the list
                    // passed earlier to SetButtons ends up empty.
                    foreach (var button in DynamicButtons)
                    {
                        if (button != null)
                        {
                            button.Dispose();
                        }
                    }

                    DynamicButtons.Clear();
                    // Setting null raises the change notification, so the view drops the old
                    // buttons.
                    DynamicButtons = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the scan device progress tracker
        /// </summary>
        public IScanDeviceProgressTracker ScanDeviceProgressTracker
        {
            get
            {
                return _scanDeviceProgressTracker;
            }
            protected set
            {
                // Set once by the first constructor; the second constructor leaves it null.
                RaiseAndSetIfChanged(() => ScanDeviceProgressTracker, ref _scanDeviceProgressTracker, value);
            }
        }

        /// <summary>
        /// Property to get and set the method label.
        /// </summary>
        public string Label
        {
            get { return _label; }
            protected set { RaiseAndSetIfChanged(() => Label, ref _label, value); }
        }

        /// <summary>
        /// Property to get or set the help for the method.
        /// </summary>
        public string Help
        {
            get { return _help; }
            protected set { RaiseAndSetIfChanged(() => Help, ref _help, value); }
        }

        /// <summary>
        /// Property to get or set the label for the menu (method in progress). This shall be sent by the server.
        /// </summary>
        public string MenuLabel
        {
            get { return _menuLabel; }
            // Filled by ParseDynamicButtons from the UID layout label; the constructor starts it
            // as an empty string.
            protected set { RaiseAndSetIfChanged(() => MenuLabel, ref _menuLabel, value); }
        }

        /// <summary>
        /// Property to get or set the help for the menu (method in progress). This shall be sent by the server.
        /// </summary>
        public string MenuHelp
        {
            get { return _menuHelp; }
            // Filled by ParseDynamicButtons from the UID layout help.
            protected set { RaiseAndSetIfChanged(() => MenuHelp, ref _menuHelp, value); }
        }

        /// <summary>
        /// Property to get or set the response object, this is the response
        /// that shall be sent by the client
        /// </summary>
        public object ResponseObject
        {
            get { return _responseObject; }
            // The setter is private, so only this class's handlers, SendResponse, Notify and
            // Dispose change it.
            private set { RaiseAndSetIfChanged(() => ResponseObject, ref _responseObject, value); }
        }

        /// <summary>
        /// Property to get or set the invoke action command
        /// </summary>
        public ICommand InvokeActionCommand
        {
            get { return _invokeActionCommand; }
            // Set once in the constructor and nulled on Dispose. The default and UID buttons wrap
            // this command.
            private set { _invokeActionCommand = value; }
        }

        /// <summary>
        /// Property to get or set the abort action command
        /// </summary>
        public ICommand AbortActionCommand
        {
            get { return _abortActionCommand; }
            private set { _abortActionCommand = value; }
        }

        /// <summary>
        /// Gets or sets the close action command
        /// </summary>
        public ICommand CloseActionCommand
        {
            get
            {
                return _closeActionCommand;
            }
            private set
            {
                _closeActionCommand = value;
            }
        }

        /// <summary>
        /// Method to register close notifications of the action
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        public void RegisterCloseNotificationCallback(Action<ActionStateEnum, object> callback,
                                                      object state)
        {
            // A callback is required. A null state is replaced by this view model, so the callback
            // always receives a non-null state.
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (state == null)
            {
                state = this;
            }

            // Replaces any earlier registration.
            ActionClosingNotificationInfo = new ActionClosingNotificationInfo(callback, state);
        }

        /// <summary>
        /// Property to get or set the action Id.
        /// </summary>
        public ActionId ActionId
        {
            get { return _actionId; }
            protected set { RaiseAndSetIfChanged(() => ActionId, ref _actionId, value); }
        }

        /// <summary>
        /// Property to get or set the prompt.
        /// </summary>
        public string Prompt
        {
            get { return _prompt; }
            protected set { RaiseAndSetIfChanged(() => Prompt, ref _prompt, value); }
        }

        /// <summary>
        /// Property to get or set the information.
        /// </summary>
        public IActionAdditionalInformation Information
        {
            get { return _information; }
            protected set { RaiseAndSetIfChanged(() => Information, ref _information, value); }
        }

        /// <summary>
        /// Property to get or set the state.
        /// </summary>
        public ActionStateEnum State
        {
            get { return _state; }
            protected set { RaiseAndSetIfChanged(() => State, ref _state, value); }
        }

        /// <summary>
        /// Method to update the prompt of the action.
        /// </summary>
        /// <param name="prompt">Prompt info.</param>
        public void SetPrompt(string prompt)
        {
            // Handlers call this with the server prompt. UidRequest and UpdateState call it with
            // an empty string to blank the prompt.
            Prompt = prompt;
        }

        /// <summary>
        /// Property to get or set the process State.
        /// </summary>
        public ActionProcessStateEnum ProcessState
        {
            get { return _processState; }
            protected set { RaiseAndSetIfChanged(() => ProcessState, ref _processState, value); }
        }

        /// <summary>
        /// Property to get or set the is busy state.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            protected set
            {
                // Raises the notification on every assignment, even when the value is unchanged,
                // unlike the RaiseAndSetIfChanged properties.
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Property to get or set the boolean value for Cancel Allowed
        /// </summary>
        public bool IsCancelAllowed
        {
            get
            {
                return _isCancelAllowed;
            }
            protected set
            {
                // Recomputed by CheckButtonFlags and then overridden by the handlers for Confirm
                // and InvokeActionInvoked.
                _isCancelAllowed = value;
                OnPropertyChanged("IsCancelAllowed");
            }
        }

        /// <summary>
        /// Reads the menu label and help from the layout of the UID.
        /// </summary>
        /// <param name="uidCollection"></param>
        private void ParseDynamicButtons(IUid uidCollection)
        {
            // Reads the menu label and help out of the UID's first data item. A null result, a
            // missing status or an unsuccessful status leaves MenuLabel and MenuHelp unchanged.
            ResultList<IUidBase>  resultCollection = uidCollection.GetItems();

            if (resultCollection == null)
            {
                return;
            }

            var isSuccessful = resultCollection.Status?.IsSuccessful;

            // A null status yields a null bool, which GetValueOrDefault turns into false, so the
            // layout is not read.
            if (isSuccessful.GetValueOrDefault() == true)
            {
                // Takes the first item whose Data is set. If that data is not an
                // IUidLayout<IUidLayoutContent>, nothing is updated.
                var itemWithData = resultCollection.ItemsList?.Find(x => x.Data != null);

                IUidLayout<IUidLayoutContent> uidLayout = itemWithData?.Data as IUidLayout<IUidLayoutContent>;

                if (uidLayout != null)
                {
                    var content = uidLayout.GetContent();
                    var label = content.Data.GetLabel();
                    MenuLabel = label.Data;
                    var help = content.Data.GetHelp();
                    MenuHelp = help.Data;
                }
            }
        }

        #region Command methods

        private void CloseActionCommand_Executed()
        {
            Logger.Log(new LogEntry(string.Format("[{0}] Close Action",
                    GetType().Name),
            new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

            // Aborts only while the action is still running. Mid-request (Ongoing), Close sends
            // SendResponse(true). After UpdateState has set Closing, it sends SendResponse(false),
            // which finds no pending reply and calls FinishAction.
            SendResponse((ProcessState != ActionProcessStateEnum.Finish) &&
                         (ProcessState != ActionProcessStateEnum.Closing));
        }

        private bool IsSequenceNumberValid(uint currentSequenceNumber)
        {
            // Numbers equal to the last one count as valid.
            bool isValid = true;

            if (_lastCallSequenceNumber > currentSequenceNumber)
            {
                isValid = false;
                Logger.Log(new LogEntry(string.Format("[{0}] LastCallSequenceNumber: {1}   CurrentSequenceNumber: {2}",
                        GetType().Name, _lastCallSequenceNumber, currentSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }

            // Recorded even when invalid. After calls numbered 7 and then 5, the stored value is
            // 5, so a following 6 passes.
            _lastCallSequenceNumber = currentSequenceNumber;
            return isValid;
        }

        protected virtual void SendResponse(bool abort = false, bool isVariableActionAborted = false)
        {
            IActionResponse actionResponse;
            object actionResponseObject;

            try
            {
                // The whole reply runs under the queued lock, so an incoming request cannot swap
                // ActionResponse or ResponseObject halfway through.
                _responseLockObject.Enter();

                // Marks the user abort first, so later UpdateStatusFlags calls map Completed to
                // Aborted.
                if (abort || isVariableActionAborted)
                {
                    IsActionUserAborted = true;
                    State = ActionStateEnum.UserAborted;
                }

                // Takes and clears the pending pair in one step, so each request is answered at
                // most once. A second click finds null and falls into the local branch below.
                lock (_responseObjectLockObject)
                {
                    actionResponse = ActionResponse;
                    actionResponseObject = ResponseObject;
                    ResponseObject = null;
                    ActionResponse = null;
                }

                // No reply is pending, so the next step is decided locally. On abort, State has
                // just been set to UserAborted, so the test reduces to whether ProcessState is
                // Finish: then FinishAction runs, otherwise AbortAction.
                if (actionResponse == null)
                {
                    if (abort)
                    {
                        if (State == ActionStateEnum.UserAborted &&
                            ProcessState == ActionProcessStateEnum.Finish)
                        {
                            FinishAction();
                        }
                        else
                        {
                            AbortAction();
                        }
                    }
                    else if (IsItemsToProcessCollectionEmpty())
                    {
                        if (State == ActionStateEnum.Created)
                        {
                            InvokeAction();
                        }
                        else if (ProcessState == ActionProcessStateEnum.Closing ||
                                 ProcessState == ActionProcessStateEnum.Finish)
                        {
                            FinishAction();
                        }
                    }
                    else
                    {
                        InvokeAction();
                    }

                    // The return leaves through the finally block, which releases the queued lock.
                    return;
                }

                try
                {
                    // Begin and End run back to back with an empty callback, so the call blocks
                    // until the reply completes. The info carries the abort flag, the user's
                    // response object and the variable-abort flag.
                    var result = actionResponse.EndInvokeResponse(actionResponse.BeginInvokeResponse(
                        new ActionResponseInfo(abort, actionResponseObject, isVariableActionAborted),
                        (iasyncResult) => { }, null));

                    // A UID reply had replaced the buttons with the UID's own set, so the default
                    // [Next, Cancel] buttons are restored.
                    if (actionResponseObject is IUidRequest)
                    {
                        SetDefaultButtons();
                    }

                    //disposing the responseObject if it is a IDisposable object.
                    if (actionResponseObject is IDisposable)
                    {
                        ((IDisposable)actionResponseObject).Dispose();
                    }

                    // A failed send sets the failure prompt, makes the view busy with cancel
                    // disabled, sets State to Aborting and sets ProcessState back to Ongoing.
                    // These stay until a later UpdateStatusFlags call replaces them.
                    if (!result.IsSuccessful)
                    {
                        Logger.Log(new LogEntry(string.Format("[{0}] Error executing Response To Action. StatusData: {1}",
                            GetType().Name, result.StatusData.ToString()),
                        new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));

                        SetPrompt(ActionResourceStrings.FailedToSendResponseActionAborting);

                        IsBusy = true;
                        IsCancelAllowed = false;

                        State = ActionStateEnum.Aborting;

                        try
                        {
                            // The same queued lock that UpdateStatusFlags uses guards ProcessState
                            // here.
                            ProcessStateLockObject.Enter();
                            ProcessState = ActionProcessStateEnum.Ongoing;
                        }
                        finally
                        {
                            ProcessStateLockObject.Exit();
                        }
                    }
                    else
                    {
                        Logger.Log(new LogEntry(string.Format("[{0}] Successfully executed Response to Action.",
                            GetType().Name),
                        new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));
                    }

                    // A variable-action abort ends locally: State Aborted, ProcessState Finish,
                    // then FinishAction. This happens whether or not the send succeeded.
                    if (isVariableActionAborted)
                    {
                        State = ActionStateEnum.Aborted;
                        ProcessState = ActionProcessStateEnum.Finish;
                        FinishAction();
                    }
                }
                catch (Exception)
                {
                    // Failures in the send, in restoring the buttons or in disposing the response
                    // object are logged here, and the action state is left as it was.
                    Logger.Log(new LogEntry(string.Format("[{0}] Error while Sending Response.",
                            GetType().Name),
                    new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
                }
            }
            catch (Exception)
            {
                // Covers failures outside the inner send block, such as in the local InvokeAction,
                // AbortAction and FinishAction hooks.
                Logger.Log(new LogEntry(string.Format("[{0}] Error executing Response To Action.",
                        GetType().Name),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }
            finally
            {
                // Released on every path, including the early return in the no-reply branch.
                _responseLockObject.Exit();
            }
        }

        /// <summary>
        /// Method to Update the Flags for Input Parameter In Progress.
        /// </summary>
        /// <param name="state">ActionStateEnum</param>
        protected virtual void UpdateStatusFlags(ActionStateEnum state, bool shouldCheckButtonFlags = true)
        {
            // Maps a server state to State and ProcessState under the queued lock. Completed with
            // items left gives Ongoing, otherwise Finish, and reports Aborted if the user aborted.
            // Aborted always gives Finish, but is reported as Completed unless the user aborted.
            // Any other state gives Ongoing and is copied as is.
            try
            {
                ProcessStateLockObject.Enter();

                //checks the incoming action state and sets its next state accordingly
                switch (state)
                {
                    case ActionStateEnum.Completed:
                        if (IsItemsToProcessCollectionEmpty() == false)
                        {
                            ProcessState = ActionProcessStateEnum.Ongoing;
                        }
                        else
                        {
                            ProcessState = ActionProcessStateEnum.Finish;
                        }

                        if (IsActionUserAborted)
                        {
                            State = ActionStateEnum.Aborted;
                        }
                        else
                        {
                            State = state;
                        }

                        break;

                    case ActionStateEnum.Aborted:
                        ProcessState = ActionProcessStateEnum.Finish;

                        if (IsActionUserAborted)
                        {
                            State = state;
                        }
                        else
                        {
                            State = ActionStateEnum.Completed;
                        }

                        break;

                    default:
                        ProcessState = ActionProcessStateEnum.Ongoing;
                        State = state;
                        break;
                }

                // InfoRequest passes false, so an info prompt leaves the busy and cancel flags as
                // they were.
                if (shouldCheckButtonFlags)
                {
                    CheckButtonFlags();
                }
            }
            finally
            {
                ProcessStateLockObject.Exit();
            }
        }

        /// <summary>
        /// Sets the busy and cancel flags for a running action.
        /// </summary>
        private void Begin()
        {
            // Only DelayRequest calls this. It allows cancel while the view is busy.
            IsBusy = true;
            IsCancelAllowed = true;
        }

        /// <summary>
        /// Method to check the flags for buttons and set their visibility.
        /// </summary>
        protected void CheckButtonFlags()
        {
            // Paused, Confirm, Aborted and Completed wait for the user, so the view is not busy.
            // For example, Completed with items left (Ongoing) enables Cancel. Completed with none
            // (Finish) disables it.
            if ((State == ActionStateEnum.Paused) ||
                (State == ActionStateEnum.Confirm) ||
                (State == ActionStateEnum.Aborted) ||
                (State == ActionStateEnum.Completed))
            {
                IsBusy = false;
            }
            else
            {
                IsBusy = true;
            }

            IsCancelAllowed = !IsBusy && (ProcessState == ActionProcessStateEnum.Ongoing);
        }
        #endregion

        #region AcknowledgementRequest Method
        /// <summary>
        /// Method to handle the AcknowledgementRequest from the Multi UNID call.
        /// </summary>
        /// <param name="specifier">AcknowledgementRequestSpecifier.</param>
        public virtual void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier)
        {
            try
            {
                // Serialized with SendResponse so the new reply pair cannot be taken halfway
                // through.
                _responseLockObject.Enter();

                lock (ProcessStateLockObject)
                {
                    // Clears the info marker, so the next UpdateState blanks the prompt.
                    IsPreviousActionInfoReq = false;
                }

                Logger.Log(new LogEntry(string.Format("[{0}] Received AcknowledgementRequest request callback for ActionId {1} ActionState: {2} ActionType: {3}  CallSequenceNumber: {4}",
                        GetType().Name,
                        specifier.ActionId.ActionIdString,
                        specifier.ActionState,
                        specifier.AdditionalActionInformation.GetActionType(),
                        specifier.CallSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

                // The result is only logged here; an out-of-order acknowledgement is still
                // processed.
                IsSequenceNumberValid(specifier.CallSequenceNumber);

                try
                {
                    lock (_responseObjectLockObject)
                    {
                        // The reply channel wraps the request's simple response callback, and the
                        // factory builds the object the user confirms.
                        ActionResponse = ActionItemFactory.CreateActionResponse(specifier.SimpleActionResponseCallback);
                        ResponseObject = ActionItemFactory.CreateActionResponseObject(specifier);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the AcknowledgementRequest in Parameter. \nException: {1}.",
                        GetType().Name,
                        e),
                    new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
                }

                SetPrompt(specifier.Prompt);

                //set next button state
                UpdateStatusFlags(specifier.ActionState);

                // CheckButtonFlags treats Confirm as not busy and may enable Cancel. This switch
                // forces Cancel off for Confirm and InvokeActionInvoked. The other handlers repeat
                // the same override.
                switch (specifier.ActionState)
                {
                    case ActionStateEnum.Confirm:
                        IsCancelAllowed = false;
                        break;

                    case ActionStateEnum.InvokeActionInvoked:
                        IsCancelAllowed = false;
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the AcknowledgementRequest in Parameter. \nException: {1}.",
                    GetType().Name,
                    e),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }
            finally
            {
                _responseLockObject.Exit();
            }
        }

        #endregion

        #region DelayRequest Method
        /// <summary>
        /// Method to handle DelayRequest from the server
        /// </summary>
        /// <param name="specifier">DelayRequestSpecifier</param>
        public virtual void DelayRequest(DelayRequestSpecifier specifier)
        {
            try
            {
                // Holds the queued lock like the other request handlers.
                _responseLockObject.Enter();

                lock (ProcessStateLockObject)
                {
                    // Clears the info marker, as every non-info request does.
                    IsPreviousActionInfoReq = false;
                }

                Logger.Log(new LogEntry(string.Format("[{0}] Received DelayRequest callback for ActionId {1} ActionState: {2} ActionType: {3}  CallSequenceNumber: {4}",
                        GetType().Name,
                        specifier.ActionId.ActionIdString,
                        specifier.ActionState,
                        specifier.AdditionalActionInformation.GetActionType(),
                        specifier.CallSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

                // The result is only logged; the delay is processed even when out of order.
                IsSequenceNumberValid(specifier.CallSequenceNumber);

                // Unlike the other handlers, this one sets the prompt and flags before the reply
                // pair is created.
                SetPrompt(specifier.Prompt);
                UpdateStatusFlags(specifier.ActionState);

                switch (specifier.ActionState)
                {
                    case ActionStateEnum.Confirm:
                        IsCancelAllowed = false;
                        break;

                    case ActionStateEnum.InvokeActionInvoked:
                        IsCancelAllowed = false;
                        break;
                }

                // Begin runs after the state switch, so when the reply channel is created, busy
                // and Cancel both end up true, even for Confirm and InvokeActionInvoked.
                try
                {
                    lock (_responseObjectLockObject)
                    {
                        ActionResponse = ActionItemFactory.CreateActionResponse(specifier.SimpleActionResponseCallback);
                    }

                    Begin();

                    lock (_responseObjectLockObject)
                    {
                        // This overload also receives this view model along with the specifier.
                        ResponseObject = ActionItemFactory.CreateActionResponseObject(specifier, this);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the Aknowledgement Request in Parameter. \nException: {1}.",
                        GetType().Name,
                        e),
                    new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry( string.Format("[{0}] An exception occurred while handling the DelayRequest in Parameter. \nException: {1}.",
                        GetType().Name,
                        e),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }
            finally
            {
                _responseLockObject.Exit();
            }
        }
        #endregion

        #region InfoRequest Method
        /// <summary>
        /// Method to handle the InfoRequest request
        /// </summary>
        /// <param name="specifier">InfoRequestSpecifier</param>
        public virtual void InfoRequest(InfoRequestSpecifier specifier)
        {
            // Takes no queued lock and creates no reply pair, so the reply pending from the
            // earlier request stays in place.
            try
            {
                Logger.Log(new LogEntry(string.Format("[{0}] Received InfoRequest request callback for ActionId {1} ActionState: {2} ActionType: {3}  CallSequenceNumber: {4}",
                        GetType().Name,
                        specifier.ActionId.ActionIdString,
                        specifier.ActionState,
                        specifier.AdditionalActionInformation.GetActionType(),
                        specifier.CallSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

                // Together with UpdateState's non-terminal branch, the only place where an
                // out-of-order call is dropped.
                if (!IsSequenceNumberValid(specifier.CallSequenceNumber))
                {
                    return;
                }

                // A pure prompt update leaves the info marker as it was.
                if (!specifier.PromptUpdate)
                {
                    lock (ProcessStateLockObject)
                    {
                        IsPreviousActionInfoReq = true;
                    }
                }

                SetPrompt(specifier.Prompt);
                // Passes false, so State and ProcessState change but the busy and cancel flags are
                // not recomputed. The switch below can still turn Cancel off.
                UpdateStatusFlags(specifier.ActionState, false);
       
                switch (specifier.ActionState)
                {
                    case ActionStateEnum.Confirm:
                        IsCancelAllowed = false;
                        break;
                    
                    case ActionStateEnum.InvokeActionInvoked:
                        IsCancelAllowed = false;
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry(string.Format("[{0}]An exception occurred while handling the InfoRequest. \nException: {1}.",
                        GetType().Name,
                        e),
                    TraceEventType.Error));
            }
        }
        #endregion

        #region InputLocalRequest Method
        /// <summary>
        /// Method to handle the input local request
        /// </summary>
        /// <param name="specifier">InputLocalRequestSpecifier</param>
        public virtual void InputLocalRequest(InputLocalRequestSpecifier specifier)
        {
            try
            {
                // Serialized with SendResponse like the other reply-creating handlers.
                _responseLockObject.Enter();

                lock (ProcessStateLockObject)
                {
                    // Clears the info marker before the new request is handled.
                    IsPreviousActionInfoReq = false;
                }

                Logger.Log(new LogEntry(string.Format("[{0}] Received InputLocalRequest request callback for ActionId {1} ActionState: {2} ActionType: {3}  CallSequenceNumber: {4}",
                        GetType().Name,
                        specifier.ActionId.ActionIdString,
                        specifier.ActionState,
                        specifier.AdditionalActionInformation.GetActionType(),
                        specifier.CallSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

                // The result is only logged; the request is handled even when out of order.
                IsSequenceNumberValid(specifier.CallSequenceNumber);

                try
                {
                    while (true)
                    {                    
                        lock (_responseObjectLockObject)
                        {
                            // Replies through the input-local callback instead of the simple or
                            // selection callbacks.
                            ActionResponse = ActionItemFactory.CreateActionResponse(specifier.InputLocalResponseCallback);
                            ResponseObject = ActionItemFactory.CreateActionResponseObject(specifier);
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(new LogEntry( string.Format("[{0}] An exception occurred while handling the InputLocalRequest. \nException: {1}.",
                            GetType().Name,
                            e),
                    new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
                }

                // Prompt and flags follow the new reply pair, as in the acknowledgement handler.
                SetPrompt(specifier.Prompt);
                //set next button state
                UpdateStatusFlags(specifier.ActionState);

                switch (specifier.ActionState)
                {
                    case ActionStateEnum.Confirm:
                        IsCancelAllowed = false;
                        break;

                    case ActionStateEnum.InvokeActionInvoked:
                        IsCancelAllowed = false;
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry( string.Format("[{0}] An exception occurred while handling the InputLocalRequest. \nException: {1}.",
                        GetType().Name,
                        e),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }
            finally
            {
                _responseLockObject.Exit();
            }
        }        
        #endregion

        #region InputParameterRequest Method

        /// <summary>
        /// Method to handle the InputParameterRequest request
        /// </summary>
        /// <param name="specifier">InputParameterRequestSpecifier</param>
        public virtual void InputParameterRequest(InputParameterRequestSpecifier specifier)
        {
            try
            {
                // Held across the parameter initialization below, including the blocking waits.
                _responseLockObject.Enter();

                lock (ProcessStateLockObject)
                {
                    // Clears the info marker before the parameter request is handled.
                    IsPreviousActionInfoReq = false;
                }

                Logger.Log(new LogEntry(string.Format("[{0}] Received InputParameterRequest request callback for ActionId {1} ActionState: {2} ActionType: {3}  CallSequenceNumber: {4}",
                        GetType().Name,
                        specifier.ActionId.ActionIdString,
                        specifier.ActionState,
                        specifier.AdditionalActionInformation.GetActionType(),
                        specifier.CallSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

                // The result is only logged; the request is handled even when out of order.
                IsSequenceNumberValid(specifier.CallSequenceNumber);

                try
                {
                    while (true)
                    {
                        lock (_responseObjectLockObject)
                        {
                            // The response object is a parameter view model built from the
                            // request's parameter, and it is answered through the parameter-input
                            // callback.
                            ActionResponse = ActionItemFactory.CreateActionResponse(specifier.ParameterInputActionResponseCallback);
                            ResponseObject = ActionItemFactory.CreateParameterViewModel(specifier.Parameter);
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(new LogEntry(string.Format("An exception occurred while handling the InputParameterRequest. \nException: {0}.",
                            e),
                    new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
                }

                // Routes the parameter's pre-edit, refresh and post-edit completions back to this
                // view model. It then runs the pre-edit and refresh actions right away, with the
                // Once flags set.
                ParameterViewModel parameterViewModel = (ResponseObject as ParameterViewModel);
                if (parameterViewModel != null)
                {
                    parameterViewModel.RefreshActionsCompleteCallback    = this;
                    parameterViewModel.PreEditActionsCompleteCallback    = this;
                    parameterViewModel.PostEditActionsCompleteCallback   = this;

                    parameterViewModel.InvokePreEditActionOnce = true;
                    parameterViewModel.InvokeRefreshActionOnce = true;
                    parameterViewModel.InvokePreEditActionCommand.Execute(null);
                    parameterViewModel.InvokeRefreshActionCommand.Execute(null);

                    parameterViewModel.KeepDynamicVariablesStatic = true;
                }

                // Blocks on the asynchronous initialization. A failure surfaces as an exception
                // that the outer catch logs, and the prompt and flags are then not updated.
                if (ResponseObject is IItemViewModelDataInitialization)
                {
                    ((IItemViewModelDataInitialization)ResponseObject).InitializeDataAsync().Wait();
                }

                // Also blocks until the subscription has started.
                if (ResponseObject is ISubscribable)
                {
                    ((ISubscribable)ResponseObject).InitiateSubscriptionAsync().Wait();
                }

                // Prompt and flags are set only after the parameter is initialized and subscribed.
                SetPrompt(specifier.Prompt);
                //set next button state
                UpdateStatusFlags(specifier.ActionState);

                switch (specifier.ActionState)
                {
                    case ActionStateEnum.Confirm:
                        IsCancelAllowed = false;
                        break;

                    case ActionStateEnum.InvokeActionInvoked:
                        IsCancelAllowed = false;
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the InputParameterRequest. \nException: {1}.",
                        GetType().Name,
                        e),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }
            finally
            {
                _responseLockObject.Exit();
            }
        }

        #endregion

        #region SelectionRequest Method

        /// <summary>
        /// This method will handle the selection request from the server.
        /// </summary>
        /// <param name="specifier">SelectionRequestSpecifier</param>
        public virtual void SelectionRequest(SelectionRequestSpecifier specifier)
        {
            try
            {
                // Serialized with SendResponse like the other reply-creating handlers.
                _responseLockObject.Enter();

                lock (ProcessStateLockObject)
                {
                    // Clears the info marker before the selection request is handled.
                    IsPreviousActionInfoReq = false;
                }

                Logger.Log(new LogEntry(string.Format("[{0}] Received SelectionRequest request callback for ActionId {1} ActionState: {2} ActionType: {3}  CallSequenceNumber: {4}",
                        GetType().Name,
                        specifier.ActionId.ActionIdString,
                        specifier.ActionState,
                        specifier.AdditionalActionInformation.GetActionType(),
                        specifier.CallSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

                // The result is only logged; the request is handled even when out of order.
                IsSequenceNumberValid(specifier.CallSequenceNumber);

                try
                {
                    while (true)
                    {
                        lock (_responseObjectLockObject)
                        {
                            // Replies through the selection callback with a response object built
                            // from the specifier.
                            ActionResponse = ActionItemFactory.CreateActionResponse(specifier.SelectionResponseCallback);
                            ResponseObject = ActionItemFactory.CreateActionResponseObject(specifier);
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the SelectionRequest. \nException: {1}.",
                            GetType().Name,
                            e),
                    new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
                }

                // Prompt and flags follow the new reply pair.
                SetPrompt(specifier.Prompt);
                //set next button state
                UpdateStatusFlags(specifier.ActionState);

                switch (specifier.ActionState)
                {
                    case ActionStateEnum.Confirm:
                        IsCancelAllowed = false;
                        break;

                    case ActionStateEnum.InvokeActionInvoked:
                        IsCancelAllowed = false;
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the SelectionRequest. \nException: {1}.",
                        GetType().Name,
                        e),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }
            finally
            {
                _responseLockObject.Exit();
            }
        }
        #endregion

        #region UidRequest Method

        /// <summary>
        /// This method will handle the UID request from the server.
        /// </summary>
        /// <param name="specifier">UidRequestSpecifier</param>
        public virtual void UidRequest(UidRequestSpecifier specifier)
        {
            try
            {
                // Held while the UID buttons are swapped in and the menu text is read.
                _responseLockObject.Enter();

                lock (ProcessStateLockObject)
                {
                    // Clears the info marker before the UID request is handled.
                    IsPreviousActionInfoReq = false;
                }

                Logger.Log(new LogEntry(string.Format("[{0}] Received UidRequest request callback for ActionId {1} ActionState: {2} ActionType: {3}  CallSequenceNumber: {4}",
                        GetType().Name,
                        specifier.ActionId.ActionIdString,
                        specifier.ActionState,
                        specifier.AdditionalActionInformation.GetActionType(),
                        specifier.CallSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

                // The result is only logged; the request is handled even when out of order.
                IsSequenceNumberValid(specifier.CallSequenceNumber);

                try
                {
                    lock (_responseObjectLockObject)
                    {
                        // Also replies through the selection callback. The response object
                        // receives InvokeActionCommand and the factory along with the specifier.
                        ActionResponse = ActionItemFactory.CreateActionResponse(specifier.SelectionResponseCallback);
                        ResponseObject = ActionItemFactory.CreateActionResponseObject(specifier,
                            InvokeActionCommand, ActionItemFactory);
                    }

                    // A UID response brings its own buttons, which replace the current set with
                    // Cancel appended. The menu label and help then come from the UID layout.
                    if (ResponseObject is IUidRequest)
                    {
                        SetButtons(((IUidRequest)ResponseObject).Buttons);

                        ParseDynamicButtons(specifier.Uid);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the UidRequest. \nException: {1}.",
                            GetType().Name,
                            e),
                    new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
                }

                // The prompt is blanked, and the UID content supplies its own label.
                SetPrompt(string.Empty);
                //set next button state
                UpdateStatusFlags(specifier.ActionState);

                switch (specifier.ActionState)
                {
                    case ActionStateEnum.Confirm:
                        IsCancelAllowed = false;
                        break;

                    case ActionStateEnum.InvokeActionInvoked:
                        IsCancelAllowed = false;
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the UidRequest. \nException: {1}.",
                        GetType().Name,
                        e),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }
            finally
            {
                _responseLockObject.Exit();
            }
        }
        #endregion

        #region UpdateState Method

        /// <summary>
        /// Method to update the state of the action
        /// </summary>
        /// <param name="specifier">UpdateStateSpecifier</param>
        public virtual void UpdateState(UpdateStateSpecifer specifier)
        {
            try
            {
                // Serialized with SendResponse, so the pending pair is not discarded while a reply
                // is being sent.
                _responseLockObject.Enter();

                Logger.Log(new LogEntry(string.Format("[{0}] Received UpdateState request callback for ActionId {1} ActionState: {2} ActionType: {3}  CallSequenceNumber: {4}",
                        GetType().Name,
                        specifier.ActionId.ActionIdString,
                        specifier.ActionState,
                        specifier.AdditionalActionInformation.GetActionType(),
                        specifier.CallSequenceNumber),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Information));

                // The validity check is honored only for non-terminal states. Aborted, Completed
                // and Interrupted are applied even when out of order.
                var validSequence = IsSequenceNumberValid(specifier.CallSequenceNumber);
                
                switch (specifier.ActionState)
                {
                    case ActionStateEnum.Aborted:
                    case ActionStateEnum.Completed:
                    case ActionStateEnum.Interrupted:
                    {
                        // A terminal state keeps an info prompt shown just before it and otherwise
                        // blanks the prompt. The marker is then reset.
                        lock (ProcessStateLockObject)
                        {
                            if (!IsPreviousActionInfoReq)
                            {
                                SetPrompt(string.Empty);
                            }

                            IsPreviousActionInfoReq = false;
                        }

                        UpdateStatusFlags(specifier.ActionState);

                        // Overwrites the Finish or Ongoing phase set by UpdateStatusFlags.
                        // CheckButtonFlags has already run with that earlier phase, so
                        // IsCancelAllowed reflects it.
                        ProcessState = ActionProcessStateEnum.Closing;

                        // The pending reply is discarded and its channel disposed. A later Next or
                        // Close therefore takes the local branch of SendResponse, and with
                        // ProcessState Closing, FinishAction runs.
                        lock (_responseObjectLockObject)
                        {
                            this.ResponseObject = null;

                            if (ActionResponse != null)
                            {
                                ((IDisposable) this.ActionResponse).Dispose();
                            }

                            this.ActionResponse = null;
                        }
                    }
                    break;

                    default:
                        // A stale non-terminal update is ignored. The return still runs the
                        // finally block and releases the lock.
                        if (!validSequence)
                        {
                            return;
                        }

                        // Same prompt rule as the terminal branch: an info prompt survives one
                        // state update.
                        if (!IsPreviousActionInfoReq)
                        {
                            SetPrompt(string.Empty);
                        }

                        IsPreviousActionInfoReq = false;
                        UpdateStatusFlags(specifier.ActionState);
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while handling the UpdateState. \nException: {1}.",
                        GetType().Name,
                        e),
                new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
            }
            finally
            {
                _responseLockObject.Exit();
            }
        }
        #endregion

        /// <summary>
        /// Sends a notify call to the server.
        /// </summary>
        public void Notify()
        {
            while(true)
            {
                // Replies with the pending pair as a non-abort, or, if none is pending, runs the
                // local Next logic.
                SendResponse();

                lock (_responseObjectLockObject)
                {
                    // ResponseObject is cleared once more after the send returns.
                    ResponseObject = null;
                }

                break;
            }
        }

        /// <summary>
        /// Dispose all the references
        /// </summary>
        public void Dispose()
        {
            // Disposes managed state; the class defines no finalizer.
            Dispose(true);
        }

        /// <summary>
        /// Method to perform the actual Dispose operation.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Runs once. The flag is set in finally, so a failure partway through is logged and
            // not retried.
            if (!_disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // Each of these is expected to implement IDisposable. Otherwise the cast
                        // throws, the catch below logs it, and the remaining steps are skipped.
                        if (Information != null)
                        {
                            ((IDisposable)Information).Dispose();
                        }

                        Information = null;

                        if (_actionStrings != null)
                        {
                            _actionStrings.Dispose();
                        }
                    
                        if(ActionItemFactory != null)
                        {
                            ((IDisposable)ActionItemFactory).Dispose();
                        }

                        if (ActionResponse != null)
                        {
                            ((IDisposable)ActionResponse).Dispose();
                        }

                        if (ActionClosingNotificationInfo != null)
                        {
                            ((IDisposable)ActionClosingNotificationInfo).Dispose();
                        }

                        // Disposes every button and sets DynamicButtons to null.
                        ClearButtons();
                        ActionId = null;
                        ActionStatusCallback = null;
                        Prompt = null;
                        StatusId = null;
                        ActionItemFactory = null;

                        // Free other state (managed objects).
                        lock (_responseObjectLockObject)
                        {
                            // Cleared under the pair's lock, consistent with every other write of
                            // the pair.
                            ResponseObject = null;
                            ActionResponse = null;
                        }

                        ActionClosingNotificationInfo = null;
                        // Setting the commands to null means bindings can no longer reach
                        // SendResponse after disposal.
                        InvokeActionCommand = null;
                        AbortActionCommand = null;
                        CloseActionCommand = null;
                    }
                }
                catch (Exception exception)
                {
                    // Disposal errors are logged but do not propagate to the caller.
                    Logger.Log(new LogEntry(string.Format("Error Disposing {0}. Exception {1}",
                                GetType().Name, exception),
                    new List<string> { LOG_CATEGORY_ID }, TraceEventType.Error));
                }
                finally
                {
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Method to OnEntryComplete callback from the PreEditActions completion.
        /// </summary>
        /// <param name="status">Status</param>
        public void PreEditActionsComplete(Status status)
        {
            //send any preedit responses
            ActionStateEnum? stateEnum = (ActionStateEnum?)status.StatusData;

            // A null status value means the pre-edit action has nothing to report. Only Aborted
            // and Interrupted lead to a reply; other states are ignored.
            if (!stateEnum.HasValue)
            {
                return;
            }

            switch (stateEnum.Value)
            {
                case ActionStateEnum.Aborted:
                case ActionStateEnum.Interrupted:
                    // Sends the pending reply with the variable-abort flag, then ends the action
                    // with State Aborted, ProcessState Finish and FinishAction. With no reply
                    // pending, only a Closing or Finish phase leads to FinishAction.
                    SendResponse(false, true);
                    break;
            }
        }

        /// <summary>
        /// Method to call from the PostEditActions completion.
        /// </summary>
        /// <param name="status">Status</param>
        public void PostEditActionsComplete(Status status)
        {
            //send any post edit responses
            ActionStateEnum? stateEnum = (ActionStateEnum?)status.StatusData;

            // Post-edit completion follows the same rule: no status value means nothing to do.
            if (!stateEnum.HasValue)
            {
                return;
            }

            switch (stateEnum.Value)
            {
                case ActionStateEnum.Aborted:
                case ActionStateEnum.Interrupted:
                    // An aborted or interrupted post-edit step ends the action through the
                    // variable-abort path of SendResponse.
                    SendResponse(false, true);
                    break;
            }
        }

        /// <summary>
        /// Method to call from the RefreshActionsCompelte.
        /// </summary>
        /// <param name="status">Status</param>
        public void RefreshActionsActionsComplete(Status status)
        {
            //send any refresh edit responses
            ActionStateEnum? stateEnum = (ActionStateEnum?)status.StatusData;

            // Refresh completion follows the same rule as pre-edit and post-edit completion.
            if (!stateEnum.HasValue)
            {
                return;
            }

            switch (stateEnum.Value)
            {
                case ActionStateEnum.Aborted:
                case ActionStateEnum.Interrupted:
                    // An aborted or interrupted refresh also ends the action through the
                    // variable-abort reply.
                    SendResponse(false, true);
                    break;
            }
        }
    }
}
