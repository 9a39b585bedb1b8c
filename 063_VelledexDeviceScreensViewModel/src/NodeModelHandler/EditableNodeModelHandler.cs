/*
 * Abstract base that adds an editing workflow to a lockable node handler. Derived classes supply
 * entering edit mode, saving with a service reason, cancelling, pre- and post-commit actions and
 * bootstrapper creation. This class provides the shared pieces: a write-permission check, a scan
 * of inner statuses for an existing edit session by the same user, and edit-progress notification.
 * It implements the notification callback itself, so one handler can forward progress changes to
 * another through its callback property.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Common;
using Velledex.CCS.Common.Status.StatusCodes;

namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
    public abstract class EditableNodeModelHandler : LockableNodeModelHandler, IEditableNodeModelHandler, IEditInProgressNotificationCallback
    {
        /// <summary>
        /// Target that Notify forwards edit-progress changes to; while null, Notify only records
        /// the state.
        /// </summary>
        private IEditInProgressNotificationCallback _editInProgressNotificationCallback;

        public IEditInProgressNotificationCallback ChangeInModifiedParameterListNotificationCallback
        {
            get => _editInProgressNotificationCallback;
            set => _editInProgressNotificationCallback = value;
        }

        protected EditableNodeModelHandler(
            INodeDetails nodeDetails, 
            INodeModelFactory nodeModelFactory, 
            IModelContext modelContext, 
            ILogger logger, 
            IDeviceScreenErrorHandler errorHandler, 
            IDeviceScreenAccessServices deviceScreenAccessServices, 
            IContainerDefaultLabelProvider containerDefaultLabelProvider, 
            IDeviceTypeInfoProvider deviceTypeInfoProvider,
            IDeviceModelAdministrator deviceModelAdministrator,
            IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator)
            : base(
                nodeDetails, 
                nodeModelFactory, 
                modelContext, 
                logger, 
                errorHandler, 
                deviceScreenAccessServices, 
                containerDefaultLabelProvider, 
                deviceTypeInfoProvider,
                deviceModelAdministrator,
                deviceConnectionStatusServiceAdministrator)
        {
        }

        public abstract bool AnyModifiedCriticalOrLoopWarning();

        public abstract Task<Status> EnterEditModeAsync();

        public abstract Task<List<ExitEditModeResultWrapper>> SaveChangesAsync(string serviceReason);

        public abstract Task<Status> CancelChangesAsync();

        protected abstract void CreateBootstrapper();

        public abstract Task<List<string>> GetPreCommitActions();

        public abstract Task<List<string>> GetPostCommitActions();

        public bool HasPermissionToSaveChanges(out string reason)
        {
            reason = DeviceScreenResource.UserHasNoWritePermission;

            // Permission is evaluated for this node's system id and view data source.
            var result = DeviceScreenAccessServices.CanWriteOnDevice(NodeDetails.NodeSystemId, NodeDetails.NodeViewDataSource);

            // Only DevicePermission.HasPermission grants saving; every other permission value returns
            // false.
            bool permission = (DevicePermission.HasPermission == result.Permission);
            // The reason string is taken from the access result whether or not permission is
            // granted, so callers get an explanation in both cases.
            reason = DeviceScreenAccessServices.GetPermissionString(result.Reason);
            return permission;
        }

        /// <summary>
        /// Returns true if at least one status reports UserAlreadyInEditMode; an empty list returns
        /// false. Every entry is visited, because the ForEach has no early exit.
        /// </summary>
        protected bool IsNodeAlreadyInEditModeBySameUser(List<Status> innerEditModeStatuses)
        {
            bool editInProgress = false;

            innerEditModeStatuses.ForEach(
                status =>
                {
                    // The nullable cast yields null when StatusData is null or of another type, so
                    // such entries are skipped instead of throwing.
                    var informationModelStatus = status.StatusData as InformationModelStatus?;

                    //Check whether node already in edit mode
                    if (( informationModelStatus != null) &&
                        (informationModelStatus.Value == InformationModelStatus.UserAlreadyInEditMode))
                    {
                        editInProgress = true;
                    }
                });

            return editInProgress;
        }

        /// <summary>
        /// Notifies callback about edit mode in progress/complete
        /// </summary>
        /// <param name="isEditInProgress">Is edit currently in progress</param>
        public virtual void Notify(bool isEditInProgress)
        {
            // The write to EditInProgress happens under the shared lock object so it is serialized
            // with other code that locks on it.
            lock (EditInProgressLockObject)
            {
                EditInProgress = isEditInProgress;
            }
            // The callback runs after the lock is released, so its work never holds
            // EditInProgressLockObject.
            ChangeInModifiedParameterListNotificationCallback?.Notify(EditInProgress);
        }
    }
}
