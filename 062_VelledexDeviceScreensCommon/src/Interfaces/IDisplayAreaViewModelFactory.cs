using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to create the display area view model using the factory
    /// </summary>
    public interface IDisplayAreaViewModelFactory
    {
        /// <summary>
        /// Create a classic visual design library renderer
        /// This renderer has two major parts, the top is the IDeviceTabViewModel and the 
        /// bottom is the DeviceRenderViewModel
        /// </summary>
        /// <param name="rendererBootstrapper">IRendererBootstrapper</param>
        /// <param name="nodeModelHandler">INodeModelHandler</param>
        /// <param name="rendererBehavior">IRendererBehavior</param>
        /// <returns>IDisplayAreaViewModel</returns>
        IDisplayAreaViewModel CreateClassicDisplayArea(IRendererBootstrapper rendererBootstrapper, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior);

        /// <summary>
        /// To create CompareDisplayArea.
        /// </summary>
        /// <param name="isResourceDevice">true or false</param>
        /// <param name="deviceProtocol">Protocol</param>
        /// <param name="nodeModelHandler">INodeModelHandler</param>
        /// <param name="compareRendererBehavior">An instance of ICompareRendererBehavior</param>
        /// <param name="eventAggregator">An instance of IEventAggregator</param>
        /// <returns>IDisplayAreaViewModel</returns>
        IDisplayAreaViewModel CreateCompareDisplayArea(bool isResourceDevice, Protocol deviceProtocol, INodeModelHandler nodeModelHandler, ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator);

        /// <summary>
        /// To create BulkEditDisplayArea.
        /// </summary>
        /// <param name="rendererBootstrapper">IRendererBootstrapper</param>
        /// <param name="nodeModelHandler">INodeModelHandler</param>
        /// <param name="rendererBehavior">IRendererBehavior</param>
        /// <returns>IDisplayAreaViewModel</returns>
        IDisplayAreaViewModel CreateBulkEditDisplayArea(IRendererBootstrapper rendererBootstrapper, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior);  

        /// <summary>
        /// To get the classic DisplayArea.
        /// </summary>
        /// <param name="menu">An instance of DeviceMenu</param>
        /// <param name="rendererBootstrapper">IRendererBootstrapper</param>
        /// <param name="nodeModelHandler">An instance of INodeModelHandler.</param>
        /// <param name="rendererBehavior">An instance of IRendererBehavior.</param>
        /// <returns>An instance of IDisplayAreaViewModel</returns>
        IDisplayAreaViewModel GetNodeDisplayArea(Velledex.DeviceScreens.Interfaces.DeviceMenu menu, IRendererBootstrapper rendererBootstrapper, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior);

        /// <summary>
        /// To get the CompareRenderer DisplayArea.
        /// </summary>
        /// <param name="menu">An instance of DeviceMenu</param>
        /// <param name="isResourceDevice">true or false</param>
        /// <param name="deviceProtocol">Protocol</param>
        /// <param name="nodeModelHandler">An instance of INodeModelHandler.</param>
        /// <param name="compareRendererBehavior">An instance of ICompareRendererBehavior.</param>
        /// <param name="eventAggregator">An instance of IEventAggregator.</param>
        /// <returns>An instance of IDisplayAreaViewModel</returns>
        IDisplayAreaViewModel GetCompareNodeDisplayArea(Velledex.DeviceScreens.Interfaces.DeviceMenu menu, bool isResourceDevice, Protocol deviceProtocol, INodeModelHandler nodeModelHandler, ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator);
    }
}
