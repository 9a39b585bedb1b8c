using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// IDeviceModelAdministrator
    /// </summary>
    public interface IDeviceModelAdministrator
    {
        /// <summary>
        /// Determines whether [is any loop warning or critical edited] [the specified device view].
        /// </summary>
        /// <param name="deviceView">The device view.</param>
        /// <returns>true if any Warning or Critical variable has been modified and not yet committed</returns>
        bool IsAnyLoopWarningOrCriticalEdited(IView deviceView);

        /// <summary>
        /// Gets the device icon.
        /// </summary>
        /// <param name="deviceView">The device view scope.</param>
        /// <returns>
        /// returns a byte array if the device icon is found or null
        /// </returns>
        Task<byte[]> GetDeviceIconAsync(IView deviceView);

        /// <summary>
        /// Subscribes the modified variable in creating view.
        /// </summary>
        /// <param name="deviceView">The device view.</param>
        /// <param name="editInProgressNotificationCallback">The edit in progress notification callback.</param>
        /// <returns>Status of the subscription</returns>
        Task<Status> SubscribeToModifiedVariableListAsync(IView deviceView, IEditInProgressNotificationCallback editInProgressNotificationCallback);

        /// <summary>
        /// Unsubscribes from modified variable list.
        /// </summary>
        /// <param name="deviceView">The device view.</param>
        Task<Status> UnsubscribeFromModifiedVariableListAsync(IView deviceView);

        /// <summary>
        /// Initializes the lock.
        /// Usually used in the background, non-UI thread.
        /// </summary>
        /// <param name="accessControl">Device Access Control</param>
        /// <returns>Status of the Lock action</returns>
        Task<Status> InitLockAsync(IAccessControl accessControl);

        /// <summary>
        /// Exits the lock.
        /// Usually used in the background, non-UI thread.
        /// </summary>
        /// <param name="accessControl">Device Access Control</param>
        /// <returns>Status of the unLock action</returns>
        Task<Status> ExitLock(IAccessControl accessControl);

        /// <summary>
        /// Puts the device into edit mode.
        /// Usually used in the background, non-UI thread.
        /// </summary>
        Task<Status> EnterEditMode(IAccessControl accessControl);

        /// <summary>
        /// Aborts the edit mode.
        /// Usually used in the background, non-UI thread.
        /// </summary>
        /// <param name="accessControl">The access control.</param>
        Task<Status> AbortEditMode(IAccessControl accessControl);

        /// <summary>
        /// Exits edit mode.
        /// Should be invoked from the UI thread. If not a dispatch is official console is required to support this function which interacts with Console
        /// </summary>
        /// <param name="accessControl">Device Access Control</param>
        /// <param name="serviceReason">The dynamic vars service reason.</param>
        /// <returns>
        /// ExitEditModeStatus to contain edit mode Status and Error Message (if there is an error)ExitEditModeStatus
        /// </returns>
        Task<ExitEditModeResult> ExitEditMode(IAccessControl accessControl, string serviceReason);

        /// <summary>
        /// Gets the pre commit actions.
        /// </summary>
        /// <param name="deviceView">The device View.</param>
        /// <param name="systemId">The system id for which pre commit actions to retrieve.</param>
        /// <returns>
        /// List of pre commit actions
        /// </returns>
        Task<List<string>> GetPreCommitActions(IView deviceView, SystemId systemId);

        /// <summary>
        /// Gets the post commit actions.
        /// </summary>
        /// <param name="deviceView">The device View.</param>
        /// <param name="systemId">The system id for which post commit actions to retrieve.</param>
        /// <returns>
        /// List of post commit actions
        /// </returns>
        Task<List<string>> GetPostCommitActions(IView deviceView, SystemId systemId);
    }
}
