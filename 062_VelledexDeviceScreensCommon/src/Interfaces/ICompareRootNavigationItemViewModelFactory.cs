using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to Create roots navigation item view model for configure tree
    /// </summary>
    public interface ICompareRootNavigationItemViewModelFactory
    {
        /// <summary>
        /// To create the navigation item view model.
        /// </summary>
        /// <returns>INavigationItemViewModel</returns>
        INavigationItemViewModel CreateCompareItemViewModel(string label,
                                                            string navigationItemPath,
                                                            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
                                                            IDeviceScreenErrorHandler errorHandler,
                                                            IDeviceMessenger messenger,
                                                            Protocol deviceProtocol,
                                                            bool isHighLatency,
                                                            bool isExpanded,
                                                            DeviceMenu menu,
                                                            ISaveCancelServices saveCancelServices,
                                                            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
                                                            INodeModelHandler compareNodeModelHandler,
                                                            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuListBuilder,
                                                            string help,
                                                            ICompareRendererBehavior compareRendererBehavior,
                                                            IEventAggregator eventAggregator);        
    }
}
