using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.BalloonPopup;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// The state of a parameter view model that the other pieces of the class work on: the node,
    /// the attribute view models (all read through one aggregate of the node's attributes), the
    /// commands, the callbacks and the edit flags; and the edit flow: pre-edit actions, write,
    /// post-edit actions.
    /// </summary>
    public abstract partial class ParameterViewModel
    {
        /// <summary>The attributes every parameter aggregates; derived view models add theirs.</summary>
        private static readonly string[] AggregatedAttributeNames =
        {
            "Label", "Help", "Handling", "IsCritical", "IsLoopWarningVariable", "IsFactoryProtectedVariable",
            "IsModified", "Validity", "Visibility", "WriteAsOneRelations", "Class", "Size", "ScalingFactor",
            "Value", "CanDownload", "IsMarkedForBulkTransfer", "ReferenceIdentifier",
        };

        private readonly object _saveSyncObj = new object();
        private readonly object _valueChangeNotificationSyncObj = new object();
        private readonly object _preEditActionExecutedSyncObj = new object();
        private readonly object _mutualExclusive = new object();
        private readonly object _validityLock = new object();
        private readonly object _matchingGroupLock = new object();
        private readonly object _writeAsOneParametersLock = new object();

        /// <summary>Guards <see cref="hasPendingActionTargetValueUpdate"/>.</summary>
        private readonly object ActionTargetValueAttributeAndUisMutex = new object();

        /// <summary>Set while a value written by an action is still to be shown.</summary>
        private bool hasPendingActionTargetValueUpdate;

        private string label = string.Empty;
        private bool validity = true;
        private bool visibility = true;
        private bool sourceParamVisibility = true;
        private bool displayLabel = true;
        private bool displayValue = true;
        private bool displayUnits = true;
        private bool inWriteAsOneFormat;
        private bool isPreEditActionExecuted;
        private bool isPreEditActionSuccessfullyExecuted;
        private bool isRefreshActionExecuted;
        private bool isRefreshActionSuccessfullyExecuted;
        private bool isDisposed;
        private bool isWriteAsOneWindowAlreadyLaunched;
        private IBalloonInfoData popupBalloonInfoData;

        /// <summary>
        /// Creates the view model of the parameter <paramref name="uid"/>: its attribute view
        /// models, state, commands and services. Nothing is read from the device here.
        /// </summary>
        protected ParameterViewModel(
            IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            IParameterBase uid,
            bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow)
            : base(logger)
        {
            UidNode = uid ?? throw new ArgumentNullException(nameof(uid));
            AttributeViewModelFactoryRegistry = attributeViewModelFactoryRegistry;
            HostActionNotificationService = hostActionNotificationService;
            IsMarkedForTransferParameterHostCallback = isMarkedForTransferParameterHostCallback;
            ShouldShowVerticalParameters = shouldShowVerticalParameters;
            EventAggregator = eventAggregator;
            IsFromModifyCriticalParameterWindow = isFromModifyCriticalParameterWindow;
            RendererBehavior = new DefaultOnlineRendererBehavior();

            BrowseName = uid.BrowseName;
            BrowsePath = uid.BrowsePath;

            ValueModificationFromUiFlagService = new ParameterValueModificationFromUiFlagService();
            PendingWriteNotificationService = new ParameterPendingWriteNotificationService(this, eventAggregator);
            ParameterStatus = new ParameterState();

            ParameterAggregateAttributeViewModel = new AggregateAttributeViewModel(uid, AggregatedAttributeNames.ToList());
            var aggregate = ParameterAggregateAttributeViewModel;
            Handling = new OverruleDataAttributeViewModel("Handling", aggregate, logger, eventAggregator);
            CanDownload = new CanDownloadAttributeViewModel(aggregate, logger, eventAggregator);
            Help = new AttributeViewModelFacade("Help", aggregate, logger, eventAggregator);
            IsCritical = new AttributeViewModelFacade("IsCritical", aggregate, logger, eventAggregator);
            IsLoopWarningVariable = new AttributeViewModelFacade("IsLoopWarningVariable", aggregate, logger, eventAggregator);
            IsFactoryProtectedVariable = new AttributeViewModelFacade("IsFactoryProtectedVariable", aggregate, logger, eventAggregator);
            IsModified = new AttributeViewModelFacade("IsModified", aggregate, logger, eventAggregator);
            ValidityFacade = new AttributeViewModelFacade("Validity", aggregate, logger, eventAggregator);
            VisibilityFacade = new AttributeViewModelFacade("Visibility", aggregate, logger, eventAggregator);
            WriteAsOneRelations = new AttributeViewModelFacade("WriteAsOneRelations", aggregate, logger, eventAggregator);
            Class = new AttributeViewModelFacade("Class", aggregate, logger, eventAggregator);
            Size = new AttributeViewModelFacade("Size", aggregate, logger, eventAggregator);
            ScalingFactor = new AttributeViewModelFacade("ScalingFactor", aggregate, logger, eventAggregator);
            Value = new ValueAttributeViewModel(aggregate, ValueModificationFromUiFlagService, logger, eventAggregator);
            IsMarkedForBulkTransfer = new IsMarkedForBulkTransferAttributeViewModel("IsMarkedForBulkTransfer", ValueModificationFromUiFlagService, aggregate, logger, this, eventAggregator);
            PreEditParameterActions = new PreEditActionsAttributeViewModel(uid, logger);
            PostEditParameterActions = new PostEditActionsAttributeViewModel(uid, logger);
            RefreshParameterActions = new RefreshActionsAttributeViewModel(uid, logger);

            SaveCommand = new CommonAsyncCommand(_ => WriteValueWithInvokePostEditAction());
            InvokePreEditActionCommand = new CommonAsyncCommand(_ => InvokePreEditActionAsync());
            InvokeRefreshActionCommand = new CommonAsyncCommand(_ => InvokeRefreshActionsAsync());
            AssessEditBehaviorCommand = new RelayCommand(_ => AssessEditBehavior());
            LaunchCommand = new RelayCommand(_ => Launch());

            PopupBalloonInfoData = CreateBalloonInfo();
            InitializePropertyErrorNotifications();
            ReadNameAttributes();
        }

        #region Node, services and callbacks

        /// <summary>The parameter node the view model shows.</summary>
        protected IParameterBase UidNode { get; }

        /// <summary>The registry of attribute view model factories given at construction.</summary>
        protected IAttributeViewModelFactoryRegistry AttributeViewModelFactoryRegistry { get; }

        /// <summary>The host service that runs the parameter's actions.</summary>
        protected IActionNotificationService HostActionNotificationService { get; }

        /// <summary>The host callback told when the parameter is marked or unmarked for bulk transfer.</summary>
        protected IIsMarkedForTransferParameterHostCallback IsMarkedForTransferParameterHostCallback { get; }

        protected IEventAggregator EventAggregator { get; }

        /// <summary>The renderer's behaviour (online, offline, compare, bulk edit).</summary>
        protected IRendererBehavior RendererBehavior { get; set; }

        /// <summary>Tells the other views whether this parameter has an edit not yet written.</summary>
        protected IParameterPendingWriteNotificationService PendingWriteNotificationService { get; }

        /// <summary>Set while the user edits the value, so that reads from the device do not overwrite the edit.</summary>
        protected IModificationFromUiFlagService ValueModificationFromUiFlagService { get; }

        /// <summary>The aggregate all attribute view models of the parameter read through.</summary>
        public AggregateAttributeViewModel ParameterAggregateAttributeViewModel { get; }

        protected bool ShouldShowVerticalParameters { get; }

        protected bool IsFromModifyCriticalParameterWindow { get; }

        public IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback { get; set; }

        public IDataPointParameterValueChangedCallback DataPointParameterValueChangedCallback { get; set; }

        public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback { get; set; }

        #endregion

        #region Attributes

        public IOverruleDataAttributeViewModel Handling { get; set; }

        public IAttributeViewModel CanDownload { get; set; }

        public IAttributeViewModel Help { get; set; }

        public IAttributeViewModel IsCritical { get; set; }

        public IAttributeViewModel IsLoopWarningVariable { get; set; }

        public IAttributeViewModel IsFactoryProtectedVariable { get; set; }

        public IAttributeViewModel IsModified { get; set; }

        public IIsMarkedForBulkTransferAttributeViewModel IsMarkedForBulkTransfer { get; set; }

        public IParameterActionViewModel PostEditParameterActions { get; set; }

        public IParameterActionViewModel PreEditParameterActions { get; set; }

        public IParameterActionViewModel RefreshParameterActions { get; set; }

        public IValueAttributeViewModel Value { get; set; }

        public IAttributeViewModel WriteAsOneRelations { get; set; }

        public IAttributeViewModel Class { get; set; }

        public IAttributeViewModel Size { get; protected set; }

        public IAttributeViewModel ScalingFactor { get; protected set; }

        /// <summary>The Validity attribute of the node (<see cref="Validity"/> is its last value).</summary>
        protected IAttributeViewModel ValidityFacade { get; }

        /// <summary>The Visibility attribute of the node (<see cref="Visibility"/> is its last value).</summary>
        protected IAttributeViewModel VisibilityFacade { get; }

        #endregion

        #region Display state

        public string Label
        {
            get => label;
            set => RaiseAndSetIfChanged(nameof(Label), ref label, value);
        }

        public string BrowseName { get; }

        public string BrowsePath { get; }

        public string ParameterReferenceId { get; private set; }

        public IdedValueItemReferenceIdentifier IdedValueItemReferenceIdentifier { get; private set; }

        public bool Validity
        {
            get => validity;
            protected set => RaiseAndSetIfChanged(nameof(Validity), ref validity, value);
        }

        public bool Visibility
        {
            get => visibility;
            protected set => RaiseAndSetIfChanged(nameof(Visibility), ref visibility, value);
        }

        public bool SourceParamVisibility
        {
            get => sourceParamVisibility;
            set => RaiseAndSetIfChanged(nameof(SourceParamVisibility), ref sourceParamVisibility, value);
        }

        public bool DisplayLabel
        {
            get => displayLabel;
            set => RaiseAndSetIfChanged(nameof(DisplayLabel), ref displayLabel, value);
        }

        public bool DisplayValue
        {
            get => displayValue;
            set => RaiseAndSetIfChanged(nameof(DisplayValue), ref displayValue, value);
        }

        public bool DisplayUnits
        {
            get => displayUnits;
            set => RaiseAndSetIfChanged(nameof(DisplayUnits), ref displayUnits, value);
        }

        public bool IsForGrid { get; set; }

        public bool InWriteAsOneFormat
        {
            get => inWriteAsOneFormat;
            protected set => RaiseAndSetIfChanged(nameof(InWriteAsOneFormat), ref inWriteAsOneFormat, value);
        }

        public string LegendLabel { get; set; }

        public string LegendHelp { get; set; }

        public string MemberDescription { get; set; }

        public string MemberHelp { get; set; }

        public IParameterState ParameterStatus { get; }

        public IBalloonInfoData PopupBalloonInfoData
        {
            get => popupBalloonInfoData;
            protected set => RaiseAndSetIfChanged(nameof(PopupBalloonInfoData), ref popupBalloonInfoData, value);
        }

        /// <summary>Set by a derived view model whose value differs from the device's (an edit in progress).</summary>
        public bool IsParameterValueModified { get; protected set; }

        /// <summary>True while a write-as-one window of this parameter is open.</summary>
        protected bool IsWriteAsOneWindowAlreadyLaunched
        {
            get => isWriteAsOneWindowAlreadyLaunched;
            set => isWriteAsOneWindowAlreadyLaunched = value;
        }

        /// <summary>True after the class attribute was resolved by the derived view model.</summary>
        protected bool IsClassResolved { get; set; }

        /// <summary>Set by a derived view model that does not resolve the class attribute.</summary>
        protected bool IsSuspendClassCheck { get; set; }

        /// <summary>
        /// Takes the class attribute (its value as decimal text, read once before the subscriptions
        /// start) as resolved; the Class attribute view model keeps the value itself.
        /// </summary>
        public void ClassResolve(string classValue)
        {
            IsClassResolved = true;
        }

        protected bool IsSubscriptionSet { get; set; }

        protected bool IsInitiatingSubscription { get; set; }

        protected bool IsDisposed => isDisposed;

        /// <summary>
        /// The parameters written together with this one (write-as-one relations), guarded by
        /// _writeAsOneParametersLock.
        /// </summary>
        protected List<SingleResult<IWriteAsOneParameter>> WriteAsOneItems { get; set; }

        /// <summary>True while another parameter of the write-as-one group has an edit in progress.</summary>
        protected bool IsMatchingGroupModified { get; set; }

        #endregion

        #region Edit flags and commands

        public bool IsPreEditActionExecuted
        {
            get => isPreEditActionExecuted;
            private set => isPreEditActionExecuted = value;
        }

        public bool IsPreEditActionSuccessfullyExecuted
        {
            get => isPreEditActionSuccessfullyExecuted;
            protected set => isPreEditActionSuccessfullyExecuted = value;
        }

        protected bool IsRefreshActionExecuted
        {
            get => isRefreshActionExecuted;
            private set => isRefreshActionExecuted = value;
        }

        protected bool IsRefreshActionSuccessfullyExecuted
        {
            get => isRefreshActionSuccessfullyExecuted;
            set => isRefreshActionSuccessfullyExecuted = value;
        }

        public ICommand SaveCommand { get; protected set; }

        public ICommand InvokePreEditActionCommand { get; protected set; }

        public ICommand InvokeRefreshActionCommand { get; protected set; }

        public ICommand AssessEditBehaviorCommand { get; protected set; }

        public ICommand LaunchCommand { get; protected set; }

        public Task WriteValueAndPostEditActionExecutionTask { get; private set; } = Task.CompletedTask;

        #endregion

        #region Edit flow

        /// <summary>
        /// Takes the edited value, runs the pre-edit actions when there are any, then writes the
        /// value and runs the post-edit actions. A refused value (null) is not written.
        /// </summary>
        public async Task InvokeActionsAndWriteAsync(object value)
        {
            if (value == null)
            {
                SetValueValidity(false);
                GenerateInvalidInputMsg();
                return;
            }

            Value.SetData(value);
            if (!ValidateValue())
            {
                GenerateInvalidInputMsg();
                return;
            }

            var preEditActions = await RetrieveActionsAsync(PreEditParameterActions as ActionAttributeViewModel);
            if (preEditActions.Count > 0 && !IsPreEditActionExecuted)
            {
                await InvokePreEditActionAsync();
                if (!IsPreEditActionSuccessfullyExecuted)
                {
                    return;
                }
            }

            await WriteValueWithInvokePostEditAction();
        }

        /// <summary>
        /// Writes the value to the device, then runs the post-edit actions when the write succeeded.
        /// </summary>
        protected virtual Task WriteValueWithInvokePostEditAction()
        {
            WriteValueAndPostEditActionExecutionTask = WriteAndRunPostEditActionsAsync();
            return WriteValueAndPostEditActionExecutionTask;
        }

        private async Task WriteAndRunPostEditActionsAsync()
        {
            await Save();
            if (!Value.IsValid)
            {
                return;
            }

            var postEditActions = await RetrieveActionsAsync(PostEditParameterActions as ActionAttributeViewModel);
            if (postEditActions.Count > 0)
            {
                await InvokeActionsAsync(postEditActions, null);
            }
        }

        /// <summary>
        /// Starts the pre-edit actions through the host, or counts them as done when there are none.
        /// </summary>
        protected virtual async Task InvokePreEditActionAsync()
        {
            var actions = await RetrieveActionsAsync(PreEditParameterActions as ActionAttributeViewModel);
            if (actions.Count == 0)
            {
                SetPreEditActionExecutionResult(true);
                return;
            }

            await InvokeActionsAsync(actions, OnInvokePreEditActionCompleted);
        }

        /// <summary>
        /// The host finished the pre-edit actions: their outcome decides whether the edit may be written.
        /// </summary>
        protected virtual void OnInvokePreEditActionCompleted(IAsyncResult ar)
        {
            try
            {
                Status status = HostActionNotificationService.EndInvokeActions(ar);
                SetPreEditActionExecutionResult(status != null && status.IsSuccessful);
            }
            catch (Exception exception)
            {
                SetPreEditActionExecutionResult(false);
                var logEntry = new ParameterLogEntry("Ending the pre-edit actions failed", new List<string> { BrowsePath }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }
        }

        /// <summary>
        /// Runs the refresh actions through the host, then reads the value again.
        /// </summary>
        protected virtual async Task InvokeRefreshActionsAsync()
        {
            var actions = await RetrieveActionsAsync(RefreshParameterActions as ActionAttributeViewModel);
            bool succeeded = true;
            if (actions.Count > 0)
            {
                succeeded = await InvokeActionsAsync(actions, null);
            }

            IsRefreshActionExecutedAtomizer(true);
            IsRefreshActionSuccessfullyExecuted = succeeded;
            if (!succeeded)
            {
                ParameterStatus.SetState(ParameterStateEnum.RefreshActionFailed);
                return;
            }

            await Value.GetDataAsync(true);
            await PostGetValueAsync();
        }

        /// <summary>
        /// Called after the value was read again; derived view models update what depends on it.
        /// </summary>
        protected virtual Task PostGetValueAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Puts the invalid-input text into the popup balloon.
        /// </summary>
        protected virtual void GenerateInvalidInputMsg()
        {
            if (PopupBalloonInfoData == null)
            {
                return;
            }

            PopupBalloonInfoData.BalloonTitle = ErrorMessages.InvalidParameterValue;
            PopupBalloonInfoData.BalloonMessage = ErrorMessages.InvalidParameterValue;
            ParameterStatus.SetState(ParameterStateEnum.InvalidInput);
        }

        /// <summary>
        /// Starts the pre-edit actions once for the edit that is beginning.
        /// </summary>
        private void ExecuteAction()
        {
            _ = InvokePreEditActionAsync();
        }

        private void SetPreEditActionExecutionResult(bool succeeded)
        {
            IsPreEditActionSuccessfullyExecuted = succeeded;
            IsPreEditActionExecutedAtomizer(true);
        }

        /// <summary>
        /// The value was written (or a write ended): the edit is over, the next edit runs the
        /// pre-edit actions again.
        /// </summary>
        private void SetValueWritten(bool written)
        {
            if (written)
            {
                ParameterStatus.SetState(ParameterStateEnum.SuccessfullyWritten);
                SetValueValidity(true);
            }

            IsPreEditActionExecutedAtomizer(false);
            ValueModificationFromUiFlagService.SetModificationFlag(false);
            PendingWriteNotificationService.SetPendingWriteFlag(false);
        }

        /// <summary>
        /// Tells the host whether the written parameter is marked for bulk transfer.
        /// </summary>
        private void UpdateBulkTransferMarking()
        {
            if (IsMarkedForTransferParameterHostCallback == null || !(IsMarkedForBulkTransfer.Data is bool marked))
            {
                return;
            }

            _ = marked
                ? IsMarkedForTransferParameterHostCallback.ParameterMarkedForEditCheckedAsync(this)
                : IsMarkedForTransferParameterHostCallback.ParameterMarkedForEditUncheckedAsync(this);
        }

        /// <summary>Starts the refresh actions in the background.</summary>
        private void ExecuteRefreshActionsIfSpecified()
        {
            _ = InvokeRefreshActionsAsync();
        }

        /// <summary>Puts the write error into the popup balloon.</summary>
        protected void GenerateWriteExceptionMessage(string message)
        {
            if (PopupBalloonInfoData != null)
            {
                PopupBalloonInfoData.BalloonMessage = ErrorMessages.ParameterErrorWriting + "\n\n" + message;
            }

            ParameterStatus.SetState(ParameterStateEnum.ErrorWriting);
        }

        /// <summary>Tells the view the state of the parameter changed.</summary>
        private void RaisePropertyChange()
        {
            OnPropertyChanged(nameof(ParameterStatus));
        }

        private async Task<IList<IAction>> RetrieveActionsAsync(ActionAttributeViewModel actionAttribute)
        {
            if (actionAttribute == null)
            {
                return new List<IAction>();
            }

            return await actionAttribute.GetActions() ?? new List<IAction>();
        }

        /// <summary>
        /// Hands the actions to the host and waits for them. True when they succeeded.
        /// </summary>
        private async Task<bool> InvokeActionsAsync(IList<IAction> actions, AsyncCallback completed)
        {
            if (HostActionNotificationService == null)
            {
                return false;
            }

            var specifier = new ClientInvokeActionSpecifier(string.IsNullOrEmpty(Label) ? BrowseName ?? GetType().Name : Label, actions, this, RendererBehavior);
            var done = new TaskCompletionSource<IAsyncResult>();
            HostActionNotificationService.BeginInvokeActions(specifier, ar => done.TrySetResult(ar), null);
            IAsyncResult result = await done.Task.ConfigureAwait(false);
            if (completed != null)
            {
                completed(result);
                return IsPreEditActionSuccessfullyExecuted;
            }

            return HostActionNotificationService.EndInvokeActions(result)?.IsSuccessful == true;
        }

        /// <summary>
        /// Reads the label and reference identifier of the node.
        /// </summary>
        private void ReadNameAttributes()
        {
            AttributeValue labelAttribute = ReadAttribute("Label");
            Label = labelAttribute?.Value as string ?? BrowseName ?? string.Empty;

            AttributeValue referenceAttribute = ReadAttribute("ReferenceIdentifier");
            IdedValueItemReferenceIdentifier = referenceAttribute?.Value as IdedValueItemReferenceIdentifier;
            ParameterReferenceId = referenceAttribute?.Value?.ToString() ?? BrowsePath;
        }

        private AttributeValue ReadAttribute(string name)
        {
            try
            {
                SingleResult<AttributeValue> result = UidNode.GetAttribute(name);
                return result != null && result.Status != null && result.Status.IsSuccessful ? result.Data : null;
            }
            catch (Exception exception)
            {
                var logEntry = new ParameterLogEntry($"Reading the attribute {name} failed", new List<string> { BrowsePath }, TraceEventType.Warning);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
                return null;
            }
        }

        #endregion
    }
}
