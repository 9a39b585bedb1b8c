using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Implementation;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// A node containing the parameters of a device along with the descriptive knowledge about device parameters.
    /// </summary>
    public class DeviceNode : AccessControlNode, IDeviceNode
    {
        /// <summary>
        /// The object used to synchronize access to all of the instance data in this object.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// DeviceActivityTracker.
        /// </summary>
        private ActivityDispatcher2 deviceActivityTracker;

        /// <summary>
        /// A component used to track device activity.
        /// </summary>
        public ActivityDispatcher2 DeviceActivityTracker
        {
            get { return deviceActivityTracker; }
            private set { deviceActivityTracker = value; }
        }

        /// <summary>
        /// The current state to determine if the device is in Direct Access mode or not.
        /// </summary>
        private DeviceNodeState diagnosticsState = DeviceNodeState.Normal;

        /// <summary>
        /// Constructs the node from the pieces needed to make it.  Not for instantiation outside this library.
        /// </summary>
        /// <param name="nodeData">The node data either built from scratch or from existing data.</param>
        /// <param name="nodeBuilder">The class used to build nodes from node data.</param>
        /// <param name="referenceProviderManager">The class used to build reference providers.</param>
        /// <param name="attributeProviderManager">The class used to build attribute providers.</param>
        /// <param name="addressSpace">The address space of which the node is part of.</param>
        /// <param name="logger">The logger to use.</param>
        /// <param name="notificationService">The notification service to use to notify everyone about state changes.</param>
        /// <param name="parameterNodeBrowsePathBuilder">The parameter node browse path builder to use.</param>
        /// <param name="diagnosticsHelper">The provider of the device activity tracker.</param>
        public DeviceNode(
            NodeData nodeData,
            INodeBuilder nodeBuilder,
            IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager,
            IAddressSpace addressSpace,
            ILogger logger,
            INotificationService notificationService,
            IParameterBrowsePathBuilder parameterNodeBrowsePathBuilder,
            ActivityTrackerProvider diagnosticsHelper)
            : base(
                  nodeData,
                  nodeBuilder,
                  referenceProviderManager,
                  attributeProviderManager,
                  addressSpace,
                  logger,
                  notificationService,
                  parameterNodeBrowsePathBuilder)
        {
            // One tracker is made per node here, and the private setter is used nowhere else, so
            // it is never replaced afterwards. diagnosticsHelper must not be null.
            this.DeviceActivityTracker = diagnosticsHelper.MakeDeviceActivityTracker();
        }
        /// <summary>
        /// Puts the Device in Direct Access mode. The user must hold the lock on the Device.
        /// </summary>
        public void EnterDirectAccess(IUserContext userContext)
        {
            lock (this.syncRoot)
            {
                // Entry is allowed only from Normal, so a node in DeletingDevice or already in
                // DirectAccess is refused with InvalidState. The state is checked before the lock
                // owner, so a wrong-state call reports InvalidState even when the caller does not
                // hold the lock.
                if (this.diagnosticsState != DeviceNodeState.Normal)
                {
                    throw new StatusException(
                        new Status(StatusCodes.InformationModelStatus.InvalidState, StatusType.Default, false),
                        string.Format("Error Entering Direct Access Mode in Device Node.  State invalid {0}", this.diagnosticsState));
                }

                // A null holder means nobody holds the lock, and that is refused the same as
                // another user holding it. userContext must not be null, because IsEqual is called
                // on it.
                var lockHolder = this.GetLockStatus().UserContext;

                if ((lockHolder == null) || (!userContext.IsEqual(lockHolder)))
                {
                    throw new StatusException(
                        new Status(StatusCodes.InformationModelStatus.NotLockOwner, StatusType.Default, false),
                        string.Format("Error Entering Direct Access Mode in Device Node.  User invalid {0}, Lock Holder: {1}", userContext, lockHolder));
                }

                // Set only after both checks pass and while syncRoot is held, so a refused call
                // leaves the state unchanged.
                this.diagnosticsState = DeviceNodeState.DirectAccess;

            }
        }

        /// <summary>
        /// Takes the Device out of Direct Access mode. The user must hold the lock on the Device.
        /// </summary>
        public void ExitDirectAccess(IUserContext userContext)
        {
            lock (this.syncRoot)
            {
                // Only DirectAccess can be left here, so a node in DeletingDevice is refused
                // with InvalidState. On any refusal the state stays as it was.
                if (this.diagnosticsState != DeviceNodeState.DirectAccess)
                {
                    throw new StatusException(
                        new Status(StatusCodes.InformationModelStatus.InvalidState, StatusType.Default, false),
                        string.Format("Error Exiting Direct Access Mode in Device Node.  State invalid {0}", this.diagnosticsState));
                }

                var lockHolder = this.GetLockStatus().UserContext;
                if ((lockHolder == null) || (!userContext.IsEqual(lockHolder)))
                {
                    throw new StatusException(
                        new Status(StatusCodes.InformationModelStatus.NotLockOwner, StatusType.Default, false),
                        string.Format("Error Exiting Direct Access Mode in Device Node.  User invalid {0}, Lock Holder: {1}", userContext, lockHolder));
                }

                this.diagnosticsState = DeviceNodeState.Normal;
            }
        }

        /// <summary>
        /// Checks that the Device is in Direct Access mode and that the user holds the lock on the Device.
        /// </summary>
        public Status ValidateEnterDirectAccess(IUserContext userContext)
        {
            // Starts as the success status, and each failing check below replaces it.
            Status status = new Status(null, StatusType.Default, true);
            lock (this.syncRoot)
            {
                if (this.diagnosticsState != DeviceNodeState.DirectAccess)
                {
                    status = new Status(StatusCodes.InformationModelStatus.InvalidState, StatusType.Default, false);
                }

                var lockHolder = this.GetLockStatus().UserContext;

                // This check runs after the state check, so when both fail it is the NotLockOwner
                // status that is returned.
                if ((lockHolder == null) || (!userContext.IsEqual(lockHolder)))
                {
                    status = new Status(StatusCodes.InformationModelStatus.NotLockOwner, StatusType.Default, false);
                }
            }

            return status;
        }

        /// <summary>
        /// Moves the Device from Normal mode to Device Diagnostics mode and reports the outcome.
        /// </summary>
        public Status StartDirectAccess()
        {
            Status status;
            lock (this.syncRoot)
            {
                // Only Normal changes the state, and the other two outcomes leave diagnosticsState
                // untouched.
                DeviceNodeState diagState = diagnosticsState;

                if (diagState == DeviceNodeState.Normal)
                {
                    diagnosticsState = DeviceNodeState.DeletingDevice;
                    status = new Status(null, StatusType.Default, true);
                }
                else if (diagState == DeviceNodeState.DirectAccess)
                {
                    status = new Status(StatusCodes.InformationModelStatus.DeviceInDirectAccess, StatusType.Default, false);
                }
                else
                {
                    // A repeat call while already in DeletingDevice is reported as
                    // AlreadyActive. It carries the same final flag as the success status, not the
                    // false flag used for DirectAccess.
                    status = new Status(StatusCodes.InformationModelStatus.AlreadyActive, StatusType.Default, true);
                }
            }
            return status;
        }

        /// <summary>
        /// Returns if the Device Node is in Direct Access Mode or Device Diagnostic Mode or Normal Mode.
        /// </summary>
        public DeviceNodeState GetNodeState()
        {
            DeviceNodeState state;

            lock (this.syncRoot)
            {
                // Read under syncRoot so that a value written by Enter, Exit or StartDirectAccess
                // on another thread is seen.
                state = this.diagnosticsState;
            }

            return state;
        }

        /// <summary>
        /// This method overrides the base class Unlock(). Ignores unlock requests from the user when in Direct Access mode.
        /// </summary>
        public override IAsyncResult BeginUnlock(CallContext callContext, AsyncCallback callback, object state)
        {
            Status lastStatus = null;
            // Only DirectAccess blocks unlocking, so Normal and DeletingDevice go on to the
            // base unlock.
            lock (this.syncRoot)
            {
                if (this.diagnosticsState == DeviceNodeState.DirectAccess)
                {
                    lastStatus = new Status(StatusCodes.InformationModelStatus.DeviceInDirectAccess, StatusType.Default, false);

                }
            }

            // The refusal comes back as an already-completed async result carrying
            // DeviceInDirectAccess, so callers still finish through the usual Begin/End pattern.
            // Both this path and the base call run after syncRoot is released.
            if (lastStatus != null)
            {
                var asyncResult = new AsyncResult<Status>(callback, state);
                asyncResult.SetAsCompleted(lastStatus, null, true);

                return asyncResult;
            }

            return base.BeginUnlock(callContext, callback, state);

        }

        /// <summary>The device's activity tracker.</summary>
        IActionController IDeviceNode.Session => DeviceActivityTracker;

        /// <summary>Enters Direct Access mode (EnterDirectAccess).</summary>
        void IDeviceNode.Lock(IUserContext userContext) => EnterDirectAccess(userContext);

        /// <summary>Leaves Direct Access mode (ExitDirectAccess).</summary>
        void IDeviceNode.Unlock(IUserContext userContext) => ExitDirectAccess(userContext);

        /// <summary>Moves the device out of Normal mode (StartDirectAccess).</summary>
        Status IDeviceNode.Status() => StartDirectAccess();

        /// <summary>The device's mode (GetNodeState).</summary>
        DeviceNodeState IDeviceNode.NodeState() => GetNodeState();

        /// <summary>Whether the user may use Direct Access (ValidateEnterDirectAccess).</summary>
        Status IDeviceNode.GetStatus(IUserContext userContext) => ValidateEnterDirectAccess(userContext);
    }
}
