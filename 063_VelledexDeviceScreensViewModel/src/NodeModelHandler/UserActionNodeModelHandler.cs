/*
 * Prepares a lockable device node for user actions and records whether it can be edited. For nodes
 * whose data source is online or local it first requires a connected device; it then sets a lock
 * state from the node's SIS flag, the user's write permission and the result of acquiring a device
 * lock. Only the lock-attempt path builds an access control model and a device view through the
 * node model factory. Callers read the outcome through IsLockedAndReadyForEdit and IsUnLocked,
 * while IsInEditState returns true whatever the lock state is. Failures come back as statuses, not
 * exceptions.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
    /// <summary>
    /// Extends the lockable handler base, whose shared properties (LockState, AccessControl,
    /// DeviceView) this class fills in during initialization.
    /// </summary>
    public class UserActionNodeModelHandler : LockableNodeModelHandler, IUserActionNodeModelHandler
    {
        #region Constructors

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        public UserActionNodeModelHandler(
            INodeDetails nodeDetails,
            INodeModelFactory deviceModelFactory,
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
                  deviceModelFactory,
                  modelContext,
                  logger,
                  errorHandler,
                  deviceScreenAccessServices,
                  containerDefaultLabelProvider,
                  deviceTypeInfoProvider,
                  deviceModelAdministrator,
                  deviceConnectionStatusServiceAdministrator) { }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// This method will create required models for device explorer user Interface.
        /// </summary>
        public override async Task<Status> InitializeDataAsync()
        {
            // Every path that reaches the final return assigns this, either after the lock logic
            // or in the catch block.
            Status result = null;
            try
            {
                // Set before any await, so the node counts as initialized even when it returns
                // early on a connection failure or ends in the catch block.
                IsInitialized = true;

                // Data sources other than Online and Local skip the connection check and go
                // straight to lock evaluation.
                if (NodeDetails.NodeViewDataSource == ViewDataSource.Online || NodeDetails.NodeViewDataSource == ViewDataSource.Local)
                {
                    // Get Device Status
                    AmsDeviceConnectionStatus deviceStatus = await DeviceConnectionStatusServiceAdministrator.GetDeviceConnectionStatus(NodeDetails.NodeSystemId, false);
                    // Any state other than Connected returns at once, so no lock is attempted and
                    // no AccessControl or DeviceView is created. The returned status carries the
                    // actual connection state.
                    if (deviceStatus != AmsDeviceConnectionStatus.Connected)
                    {
                        // device is not reachable, report its connection status
                        return new Status(deviceStatus, StatusType.Failed, false);
                    }
                }

                // A SIS-locked node, or a user without write permission, is marked UnAvailable
                // without calling InitLockAsync, and DeviceView stays unassigned.
                var deviceSisLocked = NodeDetails.IsSisLocked;
                if (deviceSisLocked)
                {
                    LockState = DeviceLockState.UnAvailable;
                }
                else if (this.DeviceScreenAccessServices.CanWriteOnDevice(NodeDetails.NodeSystemId, NodeDetails.NodeViewDataSource).Permission != DevicePermission.HasPermission)
                {
                    LockState = DeviceLockState.UnAvailable;
                }
                else
                {
                    // Get Device Lock Status
                    var deviceLockStatus = NodeDetails?.NodeSystemId;
                    // The node's system id serves as the lock identifier for the access control
                    // model, which InitLockAsync then uses.
                    AccessControl = NodeModelFactory.CreateDeviceAccessControlModel(NodeDetails.NodeViewDataSource, deviceLockStatus, ModelContext);

                    Status deviceLockStatusResult = await DeviceModelAdministrator.InitLockAsync(AccessControl);
                    // A lock counts as usable if it succeeded outright, or if the inner statuses
                    // show that the same user already holds it. A null result always leads to
                    // UnAvailable.
                    if (deviceLockStatusResult != null && (deviceLockStatusResult.IsSuccessful || IsNodeAlreadyLockedBySameUser(deviceLockStatusResult.InnerStatuses.ToList())))
                    {
                        LockState = DeviceLockState.LockedAndReadyForEdit;
                    }
                    else
                    {
                        // DeviceView is still created after a failed lock, so the device can be
                        // viewed even though it can't be edited.
                        LockState = DeviceLockState.UnAvailable;
                    }

                    // Get DeviceView Model
                    DeviceView = CreateDeviceView(NodeDetails.NodeViewDataSource);
                }

                // Reached only when no early return or exception happened. The third argument is
                // true here, while the catch block passes false.
                result = new Status(null, StatusType.Failed, true);
            }
            catch (Exception exp)
            {
                // catch any unexpected exceptions and report them.
                result = new Status(null, StatusType.Failed, false);

                string message = $"[{GetType().Name}] Error Initializing Node Models: {exp.Message}";

                // The exception goes to the error handler instead of being rethrown, so callers
                // see only the failed status returned below.
                ErrorHandler.HandleError(GetType().Name, nameof(InitializeDataAsync), message, exp);
            }

            return result;
        }

        /// <summary>
        /// Checked if Widget is in Edit State.
        /// </summary>
        public override bool IsInEditState() => true;

        /// <inheritdoc />
        public override bool IsUnLocked() => LockState == DeviceLockState.Unlocked;

        /// <inheritdoc />
        public bool IsLockedAndReadyForEdit() => LockState == DeviceLockState.LockedAndReadyForEdit;

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Return a CCS.Client view model instance.
        /// </summary>
        /// <param name="nodeViewDataSource">Data source view</param>
        /// <returns>View model</returns>
        private IView CreateDeviceView(ViewDataSource nodeViewDataSource) => NodeModelFactory.CreateDeviceViewModel(EditModeState.None, nodeViewDataSource, NodeDetails.NodeSystemId, ModelContext);

        #endregion Private Methods
    }
}
