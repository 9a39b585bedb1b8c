/*
 * Builds the root navigation item view model for block-based bulk editing. The constructor hands
 * the menu item list builder, item view model factory and logger to the base class, which rejects
 * nulls, and keeps a block navigation item list provider of its own. CreateItemViewModel takes the
 * block menu information list, menu source type and layout format from an
 * FfConfigureForBulkTransferRootMenuSpecifier. It combines them with the stored dependencies and
 * the caller's arguments into a new BulkEditBlockRootNavigationItemViewModel.
 */
namespace Velledex.DeviceScreens.ViewModel.Factories
{
    using System;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
    using Velledex.DeviceScreens.ViewModel.Specifiers;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public class BulkEditBlockRootNavigationItemViewModelFactory : RootNavigationItemViewModelFactory
    {
        #region variables

        /// <summary>
        /// Set once in the constructor and never null afterwards; handed to every view model this
        /// factory creates.
        /// </summary>
        private readonly IBlockNavigationItemViewModelListProvider blockNavigationItemViewModelListProvider;

        #endregion

        public BulkEditBlockRootNavigationItemViewModelFactory(
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            IBlockNavigationItemViewModelListProvider blockNavigationItemViewModelListProvider,
            INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger)
            : base(navigationMenuItemListBuilder, navigationItemViewModelFactory, logger)
        {
            // The base constructor has already run, so a null list builder, item factory or logger
            // throws before this check is reached.
            if (blockNavigationItemViewModelListProvider == null)
            {
                throw new ArgumentNullException("blockNavigationItemViewModelListProvider");
            }

            this.blockNavigationItemViewModelListProvider = blockNavigationItemViewModelListProvider;
        }

        #region methods

        public override INavigationItemViewModel CreateItemViewModel(
            string label, 
            string navigationItemPath,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isHighLatency,
            bool isExpanded,
            DeviceMenu menu, 
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            Velledex.DeviceUI.UidRenderer.Interfaces.IRendererBehavior rendererBehavior)
        {
            // The as-cast yields null both for a null specifier and for any other specifier type,
            // so either case throws ArgumentException rather than ArgumentNullException, and does
            // so before the null checks below.
            var ffConfigureForBulkTransferRootMenuSpecifier = rootNavigationMenuSpecifier as FfConfigureForBulkTransferRootMenuSpecifier;
            
            if (ffConfigureForBulkTransferRootMenuSpecifier == null)
            {
                throw new ArgumentException("rootNavigationMenuSpecifier is not of Type FfConfigureForBulkTransferRootMenuSpecifier");
            }

            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            // Only the error handler and save/cancel services are checked here; the messenger,
            // menu and remaining arguments pass through to the view model unchecked.
            if (saveCancelServices == null)
            {
                throw new ArgumentNullException("saveCancelServices");
            }

            // The block list, menu source type and layout format come from the specifier, the
            // builder, factory, provider and logger come from this factory's fields, and the rest
            // comes straight from the caller.
            var itemViewModel = new BulkEditBlockRootNavigationItemViewModel(
                label, 
                navigationItemPath, 
                ffConfigureForBulkTransferRootMenuSpecifier.BlockMenuInformationList, 
                this.NavigationItemViewModelFactory, 
                this.NavigationMenuItemListBuilder, 
                this.blockNavigationItemViewModelListProvider, 
                ffConfigureForBulkTransferRootMenuSpecifier.MenuSourceType,
                ffConfigureForBulkTransferRootMenuSpecifier.LayoutFormat,
                menu,
                this.Logger, 
                errorHandler, 
                messenger, 
                isExpanded,
                saveCancelServices,
                displayAreaViewModelFactory, 
                nodeModelHandler,
                nodeViewConfigureRootMenuBuilder,
                help,
                rendererBehavior);

            return itemViewModel;
        }

        #endregion
    }
}
