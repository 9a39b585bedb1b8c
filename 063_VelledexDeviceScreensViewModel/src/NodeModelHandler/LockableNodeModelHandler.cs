using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
    /// <summary>
    /// Adds device lock checks and lock release to the node handler, and keeps the connection
    /// status administrator for subclasses.
    /// </summary>
    public abstract class LockableNodeModelHandler : NodeModelHandler, ILockableNodeModelHandler
    {
        protected readonly IDeviceConnectionStatusServiceAdministrator DeviceConnectionStatusServiceAdministrator;

        /// <summary>
        /// Creates an instance of LockableNodeModelHandler class.
        /// </summary>
        /// <param name="nodeDetails">Node details object.</param>
        /// <param name="nodeModelFactory">Node model factory object.</param>
        /// <param name="modelContext">Client model context object.</param>
        /// <param name="logger">Logger object.</param>
        protected LockableNodeModelHandler(INodeDetails nodeDetails, INodeModelFactory nodeModelFactory, IModelContext modelContext, ILogger logger
            , IDeviceScreenErrorHandler errorHandler, IDeviceScreenAccessServices deviceScreenAccessServices, IContainerDefaultLabelProvider containerDefaultLabelProvider, 
            IDeviceTypeInfoProvider deviceTypeInfoProvider,
            IDeviceModelAdministrator deviceModelAdministrator,
            IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator)
            : base(nodeDetails, nodeModelFactory, modelContext, logger, errorHandler, deviceScreenAccessServices, containerDefaultLabelProvider, deviceTypeInfoProvider,
                  deviceModelAdministrator)
        {
            DeviceConnectionStatusServiceAdministrator = deviceConnectionStatusServiceAdministrator;
        }

        /// <summary>
        /// Checks weather the node is already locked by same user or not
        /// </summary>
        /// <param name="innerLockStatuses">List of internal statuses</param>
        /// <returns>boolean value(true or false)</returns>
        protected bool IsNodeAlreadyLockedBySameUser(List<Status> innerLockStatuses)
        {
            // Any single DeviceLockedBySameController entry is enough; an empty list means not
            // locked by this controller.
            bool isLocked = false;

            innerLockStatuses.ForEach(
                status =>
                {
                    // A nullable cast is used so that non-matching StatusData gives null rather
                    // than an exception.
                    var informationModelStatus = status.StatusData as InformationModelStatus?;

                    //Check whether node already locked
                    if ((informationModelStatus != null) &&
                        (informationModelStatus.Value == InformationModelStatus.DeviceLockedBySameController))
                    {
                        isLocked = true;
                    }
                });

            return isLocked;
        }

        /// <summary>
        /// Exits the lock asynchronously and returns the exit lock operation status.
        /// </summary>
        /// <returns>Returns the exit lock operation status</returns>
        public virtual async Task<Status> ExitLockAsync()
        {
            Status status;
            try
            {
                // With no AccessControl there is no lock to release, so a critical error status is
                // returned without calling the administrator.
                if (AccessControl == null)
                {
                    status = new Status(null, StatusType.CriticalError, true);
                }
                else
                {
                    status = await DeviceModelAdministrator.ExitLock(AccessControl);
                }
            }
            catch (Exception ex)
            {
                // Failures come back as an Exception status rather than being thrown, so callers
                // must check the returned status.
                status = new Status(ex, StatusType.Exception, false);
            }

            return status;
        }
    }
}
