/*
 * Creates plain UID navigation item view models from a creation specifier. The constructor
 * requires a UID item list provider and logger, and stores an event aggregator without checking
 * it. On each call, CreateViewModel builds a new NavigationMenuItemListBuilder from the stored
 * provider, the specifier's own item view model factory and the logger. It then passes that
 * builder, together with the specifier's values, into a new UidNavigationItemViewModel. Protected
 * properties expose the provider and logger so subclasses that override CreateViewModel can reuse
 * them.
 */
namespace Velledex.DeviceScreens.ViewModel.Factories
{
    using System;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
    using Velledex.DeviceScreens.ViewModel.Navigation.ListBuilders;
    using Velledex.Utilities.Common.Interfaces;
    public class UidNavigationItemViewModelFactory : INavigationItemViewModelFactory
    {
        private readonly IUidItemListProvider uidItemListProvider;
        private readonly ILogger logger;
        private readonly IEventAggregator _eventAggregator;


        public UidNavigationItemViewModelFactory(
            IUidItemListProvider uidItemListProvider,
            ILogger logger,
            IEventAggregator eventAggregator)
        {
            if (uidItemListProvider == null)
            {
                throw new ArgumentNullException("uidItemListProvider");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.uidItemListProvider = uidItemListProvider;
            this.logger = logger;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Read-only access for subclasses, since the backing field is private.
        /// </summary>
        protected IUidItemListProvider UidItemListProvider
        {
            get
            {
                return this.uidItemListProvider;
            }
        }

        protected ILogger Logger
        {
            get
            {
                return this.logger;
            }
        }

        /// <summary>
        /// Virtual so subclasses can supply a different view model type; an override replaces this
        /// whole body.
        /// </summary>
        public virtual INavigationItemViewModel CreateViewModel(
            INavigationItemVmCreationSpecifier specifier)
        {
            if (specifier == null)
            {
                throw new ArgumentNullException("specifier");
            }

            // A fresh builder on each call, tied to the factory the specifier names, so view
            // models created from different specifiers never share a builder.
            var navigationMenuItemListBuilder = new NavigationMenuItemListBuilder(this.uidItemListProvider, specifier.NavigationItemViewModelFactory, this.logger);
            var itemViewModel = new UidNavigationItemViewModel(
                specifier.Label,
                specifier.NavigationItemPath,
                specifier.UidLayout,
                this.uidItemListProvider,
                specifier.NavigationItemViewModelFactory,
                specifier.LayoutFormat,
                this.logger,
                specifier.ErrorHandler,
                specifier.Messenger,
                specifier.RootMenuLabel,
                specifier.RootMenu,
                specifier.SaveCancelServices,
                specifier.NodeModelHandler,
                navigationMenuItemListBuilder,
                specifier.Help,
                specifier.NodeId,
                _eventAggregator);

            return itemViewModel;
        }
    }
}
