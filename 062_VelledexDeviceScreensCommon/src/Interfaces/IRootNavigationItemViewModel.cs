using Velledex.DeviceScreens.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Top of a navigation tree for one device menu. It owns a display area and can rebuild its
    /// children.
    /// </summary>
    public interface IRootNavigationItemViewModel : INavigationItemViewModel, INavigationItemViewModelInitializer, IMessengerMember, System.IDisposable
    {
        INodeModelHandlerFactory NodeModelHandlerFactory { get; set; }

        /// <summary>
        /// Gets the RootMenu Type
        /// </summary>
        DeviceMenu RootMenuType { get; }

        IDisplayAreaViewModel DisplayAreaViewModel { get; }

        /// <summary>
        /// Functional group browse path of this root item.
        /// </summary>
        string FgBrowsePath { get; set; }

        /// <summary>
        /// Rebuilds the children, for example after the node view changes, and returns a status
        /// instead of throwing.
        /// </summary>
        Task<CCS.Common.Status.Status> ReInitializeChildrenAsync();

        /// <summary>
        /// Loads the tree of this root for the selected node and selects the selection's navigation path.
        /// </summary>
        Task LoadTreeChildren(ISelectedNodeInformation selectedNodeInformation);
    }
}
