using Velledex.CCS.Client.Interfaces;
using System.Threading.Tasks;
using Velledex.CCS.Common.Status;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface extends INodeModelHandler with edit parameter access.
    /// </summary>
    public interface IEditableNodeModelHandler : INodeModelHandler, ILockableNodeModelHandler
    {
        /// <summary>
        /// To get ChangeInModifiedParameterListNotificationCallback.
        /// </summary>
        IEditInProgressNotificationCallback ChangeInModifiedParameterListNotificationCallback { get; set; }

        /// <summary>
        /// To EnterEditMode.
        /// </summary>
        /// <returns>Status</returns>
        Task<Status> EnterEditModeAsync();

        /// <summary>
        /// To SaveChanges.
        /// </summary>
        /// <param name="serviceReason">string</param>
        /// <returns>List of ExitEditModeResultWrapper</returns>
        Task<List<ExitEditModeResultWrapper>> SaveChangesAsync(string serviceReason);

        /// <summary>
        /// To CancelChanges.
        /// </summary>
        /// <returns>Status</returns>
        Task<Status> CancelChangesAsync();

        /// <summary>
        /// To HasPermissionToSaveChanges.
        /// </summary>
        /// <param name="reason">string</param>
        /// <returns>true or false</returns>
        bool HasPermissionToSaveChanges(out string reason);

        /// <summary>
        /// To get AnyModifiedCriticalOrLoopWarning.
        /// </summary>
        /// <returns>true or false</returns>
        bool AnyModifiedCriticalOrLoopWarning();

        /// <summary>
        /// To GetPreCommitActions.
        /// </summary>
        Task<List<string>> GetPreCommitActions();

        /// <summary>
        /// To GetPostCommitActions.
        /// </summary>
        Task<List<string>> GetPostCommitActions();
    }
}
