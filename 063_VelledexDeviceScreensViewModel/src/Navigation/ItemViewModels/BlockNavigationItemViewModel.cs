/*
 * Defines a block navigation item under the UID root navigation model, rendered with the layout
 * format and renderer behavior the caller supplies. The constructor passes every dependency
 * straight to UidRootNavigationItemViewModel and then turns off the selectable and main-menu
 * flags.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;

using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;

using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

using Velledex.Utilities.Common.Interfaces;
using BlockFormat = Velledex.DeviceUI.UidRenderer.Interfaces.LayoutFormat;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{
    /// <summary>
    /// Declares IUidRendererLayout but adds no members for it, so whatever that interface requires
    /// has to come from the base class.
    /// </summary>
    public class BlockNavigationItemViewModel : UidRootNavigationItemViewModel, IUidRendererLayout
    {
        /// <summary>
        /// The base takes the renderer behavior right after the layout format, while this
        /// constructor takes it near the end. Only the order of this signature differs from the
        /// base call, so reordering parameters here affects callers but not what the base receives.
        /// BlockFormat is an alias for LayoutFormat.
        /// </summary>
        public BlockNavigationItemViewModel(string label,
                                            string navigationItemPath,
                                            ITopLevelFunctionalGroup topLevelFunctionalGroup,
                                            BlockFormat layoutFormat,
                                            MenuSourceType menuSourceType,
                                            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
                                            INavigationItemViewModelFactory navigationItemViewModelFactory,
                                            ILogger logger,
                                            IDeviceScreenErrorHandler deviceScreenErrorHandler,
                                            IDeviceMessenger messenger,
                                            bool isExpanded,
                                            DeviceMenu menu,
                                            ISaveCancelServices saveCancelServices,
                                            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
                                            INodeModelHandler nodeModelHandler,
                                            string help, IRendererBehavior rendererBehavior,
                                            IEventAggregator eventAggregator) : base(label,
                                                                                     navigationItemPath,
                                                                                     topLevelFunctionalGroup,
                                                                                     layoutFormat,
                                                                                     rendererBehavior,
                                                                                     menuSourceType,
                                                                                     navigationMenuItemListBuilder,
                                                                                     navigationItemViewModelFactory,
                                                                                     logger,
                                                                                     deviceScreenErrorHandler,
                                                                                     messenger,
                                                                                     isExpanded,
                                                                                     menu,
                                                                                     saveCancelServices,
                                                                                     displayAreaViewModelFactory,
                                                                                     nodeModelHandler,
                                                                                     help,
                                                                                     eventAggregator)
        {
            // These flags are set after the base constructor has finished, so they replace
            // whatever values the base assigned. The block therefore ends up neither selectable
            // nor a main menu, whatever the base defaults are.
            this.CanBeSelected = false;
            this.IsMainMenu = false;
        }
    }
}
