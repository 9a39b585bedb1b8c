/*
 * Creates the root navigation item view model for a UID top-level menu. It relies on the base
 * class for a non-null menu item list builder, item view model factory and logger, and keeps an
 * event aggregator of its own. CreateItemViewModel accepts only a TopLevelBasedRootMenuSpecifier
 * and rejects null values for the collaborators it checks. It builds a
 * UidRootNavigationItemViewModel from the specifier's top-level functional group, layout format
 * and menu source type, the stored dependencies and the caller's arguments.
 */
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
    /// This class handles the creation of root Uid top-level menu item navigation view model items.
    /// </summary>
    public class UidRootNavigationItemViewModelFactory : RootNavigationItemViewModelFactory
    {
        /// <summary>
        /// Held here because the base constructor takes no event aggregator; it is not null-checked
        /// and is passed unchanged to each created view model.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        #region constructors
        public UidRootNavigationItemViewModelFactory(
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger,
            IEventAggregator eventAggregator)
            : base(navigationMenuItemListBuilder, navigationItemViewModelFactory, logger)
        {
            _eventAggregator = eventAggregator;
        }

        #endregion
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
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuListBuilder,
            string help,
            IRendererBehavior rendererBehavior)
        {
            // The as-cast turns both a null specifier and a specifier of another type into null,
            // so both throw ArgumentException before any argument is null-checked.
            var topLevelBasedRootMenuSpecifier = rootNavigationMenuSpecifier as TopLevelBasedRootMenuSpecifier;

            if (topLevelBasedRootMenuSpecifier == null)
            {
                throw new ArgumentException("rootNavigationMenuSpecifier is not of Type TopLevelBasedRootMenuSpecifier");
            }

            // The checks run in order: error handler, messenger, save/cancel services, display
            // area factory, node model handler. The first null found decides the exception's
            // parameter name.
            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (saveCancelServices == null)
            {
                throw new ArgumentNullException("saveCancelServices");
            }

            if (displayAreaViewModelFactory == null)
            {
                throw new ArgumentNullException("displayAreaViewModelFactory");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            // The menu, help text, renderer behaviour, root menu builder, label and path are
            // passed through without checks, and isHighLatency is forwarded to the view model.
            var itemViewModel = new UidRootNavigationItemViewModel(
                label,
                navigationItemPath,
                topLevelBasedRootMenuSpecifier.TopLevelFunctionalGroup,
                topLevelBasedRootMenuSpecifier.LayoutFormat,
                rendererBehavior,
                topLevelBasedRootMenuSpecifier.MenuSourceType,
                this.NavigationMenuItemListBuilder,
                this.NavigationItemViewModelFactory,
                Logger,
                errorHandler,
                messenger,
                isExpanded,
                isHighLatency,
                menu,
                saveCancelServices,
                displayAreaViewModelFactory,
                nodeModelHandler,
                nodeViewConfigureRootMenuListBuilder,
                help,
                _eventAggregator);

            // A new instance on every call; the factory keeps no reference to it.
            return itemViewModel;
        }
        #endregion
    }
}
