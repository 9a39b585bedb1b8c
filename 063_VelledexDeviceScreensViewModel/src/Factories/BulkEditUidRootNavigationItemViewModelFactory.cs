namespace Velledex.DeviceScreens.ViewModel.Factories
{
    using System;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
    using Velledex.DeviceScreens.ViewModel.Specifiers;

    using Velledex.Utilities.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;


    /// <summary>
    /// The bulk edit UID navigation item view model factory.
    /// Creates bulk edit view models.
    /// </summary>
    public class BulkEditUidRootNavigationItemViewModelFactory : UidRootNavigationItemViewModelFactory
    {
        /// <summary>
        /// This keeps its own copy of the aggregator because the base class field is private.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditUidRootNavigationItemViewModelFactory"/> class.
        /// </summary>
        /// <param name="navigationMenuItemListBuilder">
        /// The navigation menu item list builder.
        /// </param>
        /// <param name="navigationItemViewModelFactory">
        /// The navigation item view model factory.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        public BulkEditUidRootNavigationItemViewModelFactory(
            INavigationMenuItemListBuilder navigationMenuItemListBuilder, 
            INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger,
            IEventAggregator eventAggregator)
            : base(navigationMenuItemListBuilder, navigationItemViewModelFactory, logger, eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }           

        /// <summary>
        /// Creates item view models.
        /// </summary>
        /// <param name="label">
        /// The label.
        /// </param>
        /// <param name="navigationItemPath">
        /// The navigation item path.
        /// </param>
        /// <param name="rootNavigationMenuSpecifier">
        /// The root navigation menu specifier.
        /// </param>
        /// <param name="errorHandler">
        /// The error handler.
        /// </param>
        /// <param name="messenger">
        /// The messenger.
        /// </param>
        /// <param name="isHighLatency">
        /// The is high latency.
        /// </param>
        /// <param name="isExpanded">
        /// The is expanded.
        /// </param>
        /// <param name="menu">
        /// The menu.
        /// </param>
        /// <param name="saveCancelServices">
        /// The save cancel services.
        /// </param>
        /// <param name="displayAreaViewModelFactory">
        /// The display area view model factory.
        /// </param>
        /// <param name="nodeModelHandler">
        /// The node Model Handler.
        /// </param>
        /// <param name="nodeViewConfigureRootMenuBuilder">
        /// The node View Configure Root Menu Builder.
        /// </param>
        /// <returns>
        /// The <see cref="INavigationItemViewModel"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// error handler in null
        /// </exception>
        /// <exception cref="ArgumentException">
        /// rootNavigationMenuSpecifier is not of Type HartConfigureForBulkTransferRootMenuSpecifier
        /// </exception>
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
            IRendererBehavior rendererBehavior)
        {
            // A soft cast is used so that a null or a different specifier type both give the
            // ArgumentException below.
            var cbrRootNavigationMenuSpecifier =
                rootNavigationMenuSpecifier as HartConfigureForBulkTransferRootMenuSpecifier;

            if (cbrRootNavigationMenuSpecifier == null)
            {
                throw new ArgumentException("rootNavigationMenuSpecifier is not of Type HartConfigureForBulkTransferRootMenuSpecifier");
            }

            // Only errorHandler is checked. Unlike the base class, saveCancelServices, messenger
            // and the other services may be null here and are passed on as they are.
            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            // isHighLatency is not passed to the bulk edit root item. The parameter model provider
            // and the top-level group come from the HART bulk-transfer specifier.
            var itemViewModel = new BulkEditUidRootNavigationItemViewModel(
                label, 
                navigationItemPath, 
                cbrRootNavigationMenuSpecifier.TopLevelFunctionalGroup,
                cbrRootNavigationMenuSpecifier.ParameterModelProvider,
                this.NavigationMenuItemListBuilder, 
                this.NavigationItemViewModelFactory, 
                cbrRootNavigationMenuSpecifier.MenuSourceType,
                cbrRootNavigationMenuSpecifier.LayoutFormat,
                rendererBehavior,
                this.Logger,
                errorHandler, 
                messenger,
                isExpanded,
                menu,
                saveCancelServices,
                displayAreaViewModelFactory, 
                nodeModelHandler, 
                nodeViewConfigureRootMenuBuilder,
                help,
                _eventAggregator);

            return itemViewModel;
        }
    }
}
