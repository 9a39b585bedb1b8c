/*
 * Abstract base for factories that build root navigation item view models. The constructor rejects
 * a null menu item list builder, item view model factory or logger and stores them in protected
 * read-only fields, so derived factories can rely on all three being set. Each subclass implements
 * CreateItemViewModel and decides which root menu specifier type it accepts and which arguments it
 * checks.
 */
namespace Velledex.DeviceScreens.ViewModel.Factories
{
    using System;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public abstract class RootNavigationItemViewModelFactory : IRootNavigationItemViewModelFactory
    {
        #region variables

        /// <summary>
        /// Shared with derived classes; guaranteed non-null after construction because the
        /// constructor throws otherwise.
        /// </summary>
        protected readonly INavigationMenuItemListBuilder NavigationMenuItemListBuilder;

        protected readonly INavigationItemViewModelFactory NavigationItemViewModelFactory;

        protected readonly Velledex.CCS.Common.Logging.Interfaces.ILogger Logger;
        #endregion

        /// <summary>
        /// Derived constructors call this first, so these checks run before any check in a subclass
        /// constructor body.
        /// </summary>
        protected RootNavigationItemViewModelFactory(
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger)
        {
            if (navigationMenuItemListBuilder == null)
            {
                throw new ArgumentNullException("navigationMenuItemListBuilder");
            }
            if (navigationItemViewModelFactory == null)
            {
                throw new ArgumentNullException("navigationItemViewModelFactory");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.NavigationMenuItemListBuilder = navigationMenuItemListBuilder;
            this.NavigationItemViewModelFactory = navigationItemViewModelFactory;
            this.Logger = logger;
        }

        #region methods

        /// <summary>
        /// Implementations combine the caller's per-item values passed here with the fields above
        /// into a new view model.
        /// </summary>
        public abstract INavigationItemViewModel CreateItemViewModel(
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
            IRendererBehavior rendererBehavior);

        #endregion
    }
}
