using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface containing the BasicDevice properties/methods/events for renderer base.
    /// </summary>
    public interface IDeviceNodeModelHandler : INodeModelHandler
    {
        /// <summary>
        /// To UpdateNodeDetails.
        /// </summary>
        /// <param name="nodeDetails">INodeDetails</param>
        Task UpdateNodeDetailsAsync(INodeDetails nodeDetails);
    }
}
