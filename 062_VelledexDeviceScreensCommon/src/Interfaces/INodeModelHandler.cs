using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Owns a node's device view, icon and renderer bootstrapper. It is disposable, so the owner
    /// must dispose it to release the view.
    /// </summary>
    public interface INodeModelHandler : System.IDisposable, IItemViewModelDataInitialization
    {
        /// <summary>
        /// Gets node details for which model is created
        /// </summary>
        INodeDetails NodeDetails { get; }

        /// <summary>
        /// Gets the device view object
        /// </summary>
        CCS.Client.Interfaces.IView DeviceView { get; }

        /// <summary>
        /// Gets the device icon as byte stream
        /// </summary>
        byte[] DeviceIcon { get; }

        /// <summary>
        /// Determines whether the Device View is in Edit State
        /// </summary>
        /// <returns>true if the Device View is in Edit State, else false</returns>
        bool IsInEditState();

        /// <summary>
        /// determines whether the AccessState of the Device View is Unlocked
        /// </summary>
        /// <returns>true if the AccessState is Unlocked, else returns false</returns>
        bool IsUnLocked();

        /// <summary>
        /// Gets the Renderer bootstrapper object.
        /// </summary>
        IRendererBootstrapper RendererBootstrapper { get; }
        /// <summary>
        /// Settable so the renderer behavior can be changed after the handler is created.
        /// </summary>
        IRendererBehavior RendererBehavior { get; set; }
    }
}
