using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to create ICompareNodeModelHandler
    /// </summary>
    public interface ICompareNodeModelHandlerFactory
    {
        /// <summary>
        /// Create CompareNodeModelHandler from node details.
        /// </summary>
        /// <param name="nodeDetail">INodeDetails of the node to compare from</param>
        /// <param name="compareToNodeDetailsList">List of INodeDetails of the nodes to compare to</param>
        /// <returns>ICompareNodeModelHandler</returns>
        ICompareNodeModelHandler CreateCompareNodeModelHandler(INodeDetails nodeDetail, List<INodeDetails> compareToNodeDetailsList);

        /// <summary>
        /// Create CompareNodeModelHandler from existing node model handlers.
        /// </summary>
        /// <param name="compareFromNodeModelHandler">IDeviceNodeModelHandler to compare from</param>
        /// <param name="compareToNodeModelHandler">IDeviceNodeModelHandler to compare to</param>
        /// <returns>ICompareNodeModelHandler</returns>
        ICompareNodeModelHandler CreateCompareNodeModelHandler(IDeviceNodeModelHandler compareFromNodeModelHandler, IDeviceNodeModelHandler compareToNodeModelHandler);
    }
}
