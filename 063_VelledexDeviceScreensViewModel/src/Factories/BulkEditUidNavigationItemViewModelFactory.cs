/*
 * Creates navigation item view models for bulk editing of UID items. It extends
 * UidNavigationItemViewModelFactory, whose constructor null-checks the UID item list provider and
 * logger. It adds an injected menu item list builder and keeps its own reference to the event
 * aggregator. CreateViewModel replaces the base behaviour entirely: it requires a bulk edit
 * specifier and builds a BulkEditUidNavigationItemViewModel from that specifier's values plus the
 * stored dependencies.
 */
namespace Velledex.DeviceScreens.ViewModel.Factories
{
    using System;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
    using Velledex.Utilities.Common.Interfaces;
    public class BulkEditUidNavigationItemViewModelFactory : UidNavigationItemViewModelFactory
    {
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Not null-checked. The base factory builds a fresh list builder on each call, but this
        /// single instance is shared by every view model created here.
        /// </summary>
        protected readonly INavigationMenuItemListBuilder NavigationMenuItemListBuilder;

        public BulkEditUidNavigationItemViewModelFactory(
            IUidItemListProvider uidItemListProvider,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            ILogger logger,
            IEventAggregator eventAggregator)
            : base(uidItemListProvider, logger, eventAggregator)
        {
            // The base class keeps its event aggregator private, so a copy is stored here; neither
            // class rejects a null value.
            _eventAggregator = eventAggregator;
            this.NavigationMenuItemListBuilder = navigationMenuItemListBuilder;
        }

        public override INavigationItemViewModel CreateViewModel(
            INavigationItemVmCreationSpecifier specifier)
        {
            // A null specifier fails this type test too, so it surfaces as ArgumentException, not
            // the base class's ArgumentNullException.
            if (!(specifier is IBulkEditNavigationItemVmCreationSpecifier))
            {
                throw new ArgumentException("specifier is not of type IBulkEditNavigationItemVmCreationSpecifier");
            }

            var bulkEditNavigationItemVmCreationSpecifier = (IBulkEditNavigationItemVmCreationSpecifier)specifier;

            // Compared with the base factory, this also passes the UID specifier and parameter
            // model list provider taken from the bulk edit specifier.
            var itemViewModel = new BulkEditUidNavigationItemViewModel(
                bulkEditNavigationItemVmCreationSpecifier.UidSpecifier,
                bulkEditNavigationItemVmCreationSpecifier.ParameterModelListProvider,
                bulkEditNavigationItemVmCreationSpecifier.Label,
                bulkEditNavigationItemVmCreationSpecifier.NavigationItemPath,
                bulkEditNavigationItemVmCreationSpecifier.UidLayout,
                this.UidItemListProvider,
                bulkEditNavigationItemVmCreationSpecifier.NavigationItemViewModelFactory,
                bulkEditNavigationItemVmCreationSpecifier.LayoutFormat,
                this.Logger,
                bulkEditNavigationItemVmCreationSpecifier.ErrorHandler,
                bulkEditNavigationItemVmCreationSpecifier.Messenger,
                bulkEditNavigationItemVmCreationSpecifier.RootMenuLabel,
                bulkEditNavigationItemVmCreationSpecifier.RootMenu,
                bulkEditNavigationItemVmCreationSpecifier.SaveCancelServices,
                bulkEditNavigationItemVmCreationSpecifier.NodeModelHandler,
                this.NavigationMenuItemListBuilder,
                bulkEditNavigationItemVmCreationSpecifier.Help,
                bulkEditNavigationItemVmCreationSpecifier.NodeId,
                _eventAggregator);

            return itemViewModel;
        }
    }
}
