using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface is used for managing the compare screen view.
    /// </summary>
    public interface IDeviceScreenUiViewModel : IDeviceScreenViewModel, IMessengerMember, IEditInProgressNotificationCallback, System.IDisposable
    {
        /// <summary>
        /// This property is used to get the rendered errors.
        /// </summary>
        List<IDeviceScreenError> RendererErrorList { get; }

        /// <summary>
        /// To copy all device parameters to offline device for selected tree item
        /// </summary>
        Task CopyAllToLeftAsync();

        /// <summary>
        /// To copy all offline device parameters to device for selected tree item.
        /// </summary>
        Task CopyAllToRightAsync();

        /// <summary>
        /// To Activate Copy All Buttons
        /// </summary>
        /// <param name="isEnabled">true or false</param>
        void ActivateCopyAllButtons(bool isEnabled);

        /// <summary>
        /// To retrieve NodeModelHandler.
        /// </summary>
        INodeModelHandler GetNodeModelHandler();

        /// <summary>
        /// To get DeviceModelProvider.
        /// </summary>
        IDeviceModelProvider DeviceModelProvider { get; }

        /// <summary>
        /// Gets or sets the Navigation Control ViewModel.
        /// </summary>
        INavigationControlViewModel NavigationControlViewModel { get; set; }

        /// <summary>
        /// Loads the node data that the screen needs and reports the outcome as a Status instead of
        /// throwing. Callers should check the returned Status before they use the node model
        /// handler.
        /// </summary>
        Task<Status> InitializeNodeDataAsync();

        /// <summary>
        /// Reloads the node data of a screen that has already been initialized. Like
        /// initialization, it reports the outcome as a Status.
        /// </summary>
        Task<Status> RefresheNodeDataAsync();

        /// <summary>
        /// Set to true when the node handlers could not be initialized. Code that depends on the
        /// node model handler should check this flag first, because a failed setup leaves the
        /// handler unusable.
        /// </summary>
        bool NodeHandlersInitializationFailed { get; set; }

        /// <summary>
        /// Set the node for time control.
        /// </summary>
        /// <param name="selectedLabel">selected label</param>
        /// <param name="sysId">SystemId</param>
        void SetNodeForTimeControl(string selectedLabel, SystemId sysId);
    }
}
