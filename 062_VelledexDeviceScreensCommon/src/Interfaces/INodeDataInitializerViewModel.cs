using System.Threading.Tasks;
using Velledex.CCS.Common.Status;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// A node selection view model whose data is loaded after construction.
    /// </summary>
    public interface INodeDataInitializerViewModel
    {
        /// <summary>
        /// Loads the node data the view model shows.
        /// </summary>
        /// <returns>The status of the load.</returns>
        Task<Status> InitializeDataAsync();
    }
}
