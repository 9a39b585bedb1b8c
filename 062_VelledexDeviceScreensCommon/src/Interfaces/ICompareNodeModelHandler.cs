using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface containing the compare properties/functionalities
    /// </summary>
    public interface ICompareNodeModelHandler : INodeModelHandler, ILockableNodeModelHandler, IEditableNodeModelHandler
    { 
        /// <summary>
        /// To retrieve DeviceNodeModelHandler for comparison.
        /// </summary>
        INodeModelHandler CompareFromNodeModelHandler { get; }

        /// <summary>
        /// To retrieve DeviceNodeModelHandler for comparison.
        /// </summary>
        INodeModelHandler CompareToNodeModelHandler { get; }

        /// <summary>
        /// Create Compare Uid Renderer
        /// </summary>
        ICompareUidRenderer CreateCompareUidRenderer(object leftNode,
                                                    IHostServices hostServices,
                                                    Protocol deviceProtocol,
                                                    string label,
                                                    bool isResourceDevice,
                                                    ICompareRendererBehavior compareRendererBehavior,
                                                    IEventAggregator eventAggregator);

        /// <summary>
        /// To Update Nodes To Compare Information
        /// </summary>
        /// <param name="nodesToCompareDetailsList">nodesToCompare Details List</param>
        Task UpdateNodesToCompareInformationAsync(List<ISelectedNodeInformation> nodesToCompareDetailsList);
    }   
}
