namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceModel.Core.Interfaces;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.LanguageResource;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Bootstrapping;
    using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Interfaces;

    /// <summary>
    /// Handles the models of a device node (online, offline, template, conventional ...): locks the
    /// device, makes its view (the edit view while the device is locked for edit, so that the screen's
    /// edits are written there), enters edit mode when an edit starts and leaves it through the device
    /// model administrator, and follows the modified-variable list.
    /// </summary>
    public class DeviceNodeModelHandler : EditableNodeModelHandler, IDeviceNodeModelHandler
    {
        /// <summary>The event aggregator the renderers are made with.</summary>
        protected readonly IEventAggregator EventAggregator;

        /// <summary>
        /// Initializes the handler of a device node.
        /// </summary>
        public DeviceNodeModelHandler(INodeDetails nodeDetails, INodeModelFactory nodeModelFactory, IModelContext modelContext, ILogger logger,
            IDeviceScreenErrorHandler errorHandler, IDeviceScreenAccessServices deviceScreenAccessServices, IContainerDefaultLabelProvider containerDefaultLabelProvider,
            IDeviceTypeInfoProvider deviceTypeInfoProvider, IDeviceModelAdministrator deviceModelAdministrator,
            IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator, IEventAggregator eventAggregator)
            : base(nodeDetails, nodeModelFactory, modelContext, logger, errorHandler, deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider,
                  deviceModelAdministrator, deviceConnectionStatusServiceAdministrator)
        {
            this.EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Locks the device where the user may write to it, makes the node's renderer bootstrapper
        /// (a handler of a derived type has its fields set by then) and view, reads its icon and
        /// follows its modified-variable list.
        /// </summary>
        public override async Task<Status> InitializeDataAsync()
        {
            try
            {
                lock (this.IsInitializedLockObject)
                {
                    this.IsInitialized = true;
                }

                this.AccessControl = this.NodeModelFactory.CreateDeviceAccessControlModel(this.NodeDetails.NodeViewDataSource, this.NodeDetails.NodeSystemId, this.ModelContext);
                IDevicePermissionResult permission = this.DeviceScreenAccessServices.CanWriteOnDevice(this.NodeDetails.NodeSystemId, this.NodeDetails.NodeViewDataSource);
                if (this.AccessControl != null && permission.Permission == DevicePermission.HasPermission)
                {
                    Status lockStatus = await this.DeviceModelAdministrator.InitLockAsync(this.AccessControl).ConfigureAwait(false);
                    bool locked = lockStatus != null && (lockStatus.IsSuccessful || this.IsNodeAlreadyLockedBySameUser(lockStatus.InnerStatuses.ToList()));
                    this.LockState = locked ? DeviceLockState.LockedAndReadyForEdit : DeviceLockState.LockedNotForEdit;
                }
                else
                {
                    this.LockState = DeviceLockState.NoPermissionToLock;
                }

                this.CreateBootstrapper();
                this.EditModeState = EditModeState.None;
                this.DeviceView = this.CreateDeviceView();
                this.DeviceIcon = await this.DeviceModelAdministrator.GetDeviceIconAsync(this.DeviceView).ConfigureAwait(false);
                await this.DeviceModelAdministrator.SubscribeToModifiedVariableListAsync(this.DeviceView, this).ConfigureAwait(false);

                return new Status(null, StatusType.Ok, true);
            }
            catch (Exception ex)
            {
                string message = "[" + this.GetType().Name + "] Error Initializing Node Models: " + ex.Message;
                this.ErrorHandler.HandleError(this.GetType().Name, "InitializeDataAsync", message, ex);
                return new Status(ex, StatusType.Exception, false);
            }
        }

        /// <summary>
        /// Takes a node's new details; a node of another system is initialized again, the same node
        /// gets its view made again.
        /// </summary>
        public async Task UpdateNodeDetailsAsync(INodeDetails nodeDetails)
        {
            if (nodeDetails == null)
            {
                throw new ArgumentNullException(nameof(nodeDetails));
            }

            lock (this.NodeDetailsLockObject)
            {
                if (this.NodeDetails.NodeSystemId != nodeDetails.NodeSystemId)
                {
                    this.NodeDetails = nodeDetails;
                    this.IsInitialized = false;
                }
                else
                {
                    this.NodeDetails = nodeDetails;
                    this.DeviceView = this.CreateDeviceView();
                }
            }

            if (!this.IsInitialized)
            {
                await this.InitializeDataAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Enters edit mode on the device (also when this user is in edit mode already).
        /// </summary>
        public override async Task<Status> EnterEditModeAsync()
        {
            if (this.AccessControl == null)
            {
                return new Status(null, StatusType.CriticalError, false);
            }

            Status status = await this.DeviceModelAdministrator.EnterEditMode(this.AccessControl).ConfigureAwait(false);
            if (status != null && (status.IsSuccessful || this.IsNodeAlreadyInEditModeBySameUser(status.InnerStatuses.ToList())))
            {
                this.EditModeState = EditModeState.Editing;
            }

            return status;
        }

        /// <summary>
        /// Leaves edit mode writing the edits (commit) with the given reason; a commit the device
        /// refuses keeps the edit mode, so that the edits can be corrected or cancelled.
        /// </summary>
        public override async Task<List<ExitEditModeResultWrapper>> SaveChangesAsync(string serviceReason)
        {
            ExitEditModeResult result = await this.DeviceModelAdministrator.ExitEditMode(this.AccessControl, serviceReason).ConfigureAwait(false);
            if (result?.Status != null && result.Status.IsSuccessful)
            {
                this.LeaveEditMode();
            }
            return new List<ExitEditModeResultWrapper> { new ExitEditModeResultWrapper(this.NodeDetails, result, this.Logger) };
        }

        /// <summary>
        /// Leaves edit mode dropping the edits.
        /// </summary>
        public override async Task<Status> CancelChangesAsync()
        {
            Status status = await this.DeviceModelAdministrator.AbortEditMode(this.AccessControl).ConfigureAwait(false);
            this.LeaveEditMode();
            return status;
        }

        /// <summary>Gets a value indicating whether a critical or loop-warning variable was edited.</summary>
        public override bool AnyModifiedCriticalOrLoopWarning()
        {
            return this.DeviceModelAdministrator.IsAnyLoopWarningOrCriticalEdited(this.DeviceView);
        }

        /// <summary>Gets the actions to run before the commit.</summary>
        public override Task<List<string>> GetPreCommitActions()
        {
            return this.DeviceModelAdministrator.GetPreCommitActions(this.DeviceView, this.NodeDetails.NodeSystemId);
        }

        /// <summary>Gets the actions to run after the commit.</summary>
        public override Task<List<string>> GetPostCommitActions()
        {
            return this.DeviceModelAdministrator.GetPostCommitActions(this.DeviceView, this.NodeDetails.NodeSystemId);
        }

        /// <summary>Gets a value indicating whether the node is being edited.</summary>
        public override bool IsInEditState()
        {
            return this.EditModeState == EditModeState.Editing || this.EditInProgress;
        }

        /// <summary>Gets a value indicating whether the device is not locked.</summary>
        public override bool IsUnLocked()
        {
            return this.LockState == DeviceLockState.Unlocked;
        }

        /// <summary>
        /// Makes the renderer behavior and the renderer bootstrapper for the node's protocol and
        /// data source.
        /// </summary>
        protected override void CreateBootstrapper()
        {
            try
            {
                lock (this.NodeDetailsLockObject)
                {
                    this.RendererBehavior = new RendererBehavior(false, true, true);
                    this.RendererBootstrapper = new RendererBootstrapper(this.Logger, this.ContainerDefaultLabelProvider, this.DeviceTypeInfoProvider,
                        this.TickMarksCountOverrideService, this.EventAggregator, this.NodeDetails.DeviceProtocol, this.NodeDetails.NodeViewDataSource);
                }
            }
            catch (Exception e)
            {
                string exceptionMsg = string.Format(DeviceScreenResource.ErrorOnMethod, "CreateBootstrapper");
                this.ErrorHandler.HandleError(this.GetType().Name, "CreateBootstrapper", exceptionMsg, e);
            }
        }

        /// <summary>
        /// An edit reported by the modified-variable list starts the edit mode the save commits.
        /// </summary>
        public override void Notify(bool isEditInProgress)
        {
            if (isEditInProgress)
            {
                this.EnterEditModeAsync().GetAwaiter().GetResult();
            }

            base.Notify(isEditInProgress);
        }

        private void LeaveEditMode()
        {
            this.EditModeState = EditModeState.None;
            this.ResetEditInProgressFlag();
        }

        /// <summary>
        /// Makes the node's view: the edit view while the device is locked for edit, else the read view.
        /// </summary>
        private IView CreateDeviceView()
        {
            EditModeState viewState = this.LockState == DeviceLockState.LockedAndReadyForEdit ? EditModeState.Editing : EditModeState.None;
            return this.NodeModelFactory.CreateDeviceViewModel(viewState, this.NodeDetails.NodeViewDataSource, this.NodeDetails.NodeSystemId, this.ModelContext);
        }
    }
}
