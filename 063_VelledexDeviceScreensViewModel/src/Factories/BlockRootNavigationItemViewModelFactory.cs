/*
 * Creates a block-based root navigation item view model. It requires a block-based specifier,
 * which supplies the layout format, menu source type and child item view models. These are
 * combined with the call's arguments and the dependencies held by the base factory.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
using Velledex.DeviceScreens.ViewModel.Specifiers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;

namespace Velledex.DeviceScreens.ViewModel.Factories
{
    public class BlockRootNavigationItemViewModelFactory : RootNavigationItemViewModelFactory
    {
        /// <summary>
        /// Hands all three dependencies to the base class; the create method later reads them back
        /// through inherited members rather than keeping its own copies.
        /// </summary>
        public BlockRootNavigationItemViewModelFactory(INavigationMenuItemListBuilder navigationMenuItemListBuilder, INavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger) : base(navigationMenuItemListBuilder, navigationItemViewModelFactory, logger)
        { }
        public override INavigationItemViewModel CreateItemViewModel(string label, string navigationItemPath, IRootNavigationMenuSpecifier rootNavigationMenuSpecifier, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, bool isHighLatency, bool isExpanded, DeviceMenu menu, ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory, INodeModelHandler nodeModelHandler, INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder, string help, IRendererBehavior rendererBehavior)
        {
            // The as-cast yields null both for a null specifier and for any other specifier type,
            // so the single check below rejects both cases with the same ArgumentException.
            var blockBasedRootMenuSpecifier = rootNavigationMenuSpecifier as BlockedBasedRootMenuSpecifier;
            if (blockBasedRootMenuSpecifier == null)
                throw new ArgumentException("rootNavigationMenuSpecifier is not of Type BlockedBasedConfigureRootMenuSpecifier");
            // Only these four dependencies are checked; menu, displayAreaViewModelFactory,
            // nodeModelHandler, help and rendererBehavior reach the view model without a null
            // check here.
            if (errorHandler == null)
                throw new ArgumentNullException(nameof(errorHandler));
            if (messenger == null)
                throw new ArgumentNullException(nameof(messenger));
            if (saveCancelServices == null)
                throw new ArgumentNullException(nameof(saveCancelServices));
            if (nodeViewConfigureRootMenuBuilder == null)
                throw new ArgumentNullException(nameof(nodeViewConfigureRootMenuBuilder));

            // The list builder, item factory and logger come from the base class, while layout,
            // source type and child items come from the specifier.
            return new BlockRootNavigationItemViewModel(label, navigationItemPath, blockBasedRootMenuSpecifier.LayoutFormat, rendererBehavior, blockBasedRootMenuSpecifier.MenuSourceType, menu, blockBasedRootMenuSpecifier.NavigationItemViewModels, NavigationMenuItemListBuilder, NavigationItemViewModelFactory, Logger, errorHandler, messenger, isExpanded, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, nodeViewConfigureRootMenuBuilder, help);
        }
    }
}
