/*
 * Creates compare navigation items that are built from UID layouts. The constructor keeps a UID
 * item list provider, a navigation list builder, a logger and an event aggregator. CreateViewModel
 * validates its input, then passes these and the per-call services into a new
 * CompareUidNavigationItemViewModel, together with the factory itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Factories
{
    public class CompareUidNavigationItemViewModelFactory : ICompareNavigationItemViewModelFactory
    {
        private readonly IUidItemListProvider _uidItemListProvider;
        private readonly ILogger _logger;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Protected, so derived factories can read the builder that is handed to each created view
        /// model.
        /// </summary>
        protected readonly INavigationMenuItemListBuilder NavigationMenuItemListBuilder;

        /// <summary>
        /// Only the provider and the logger are null-checked; the list builder and the event
        /// aggregator are stored as given, null included.
        /// </summary>
        public CompareUidNavigationItemViewModelFactory(IUidItemListProvider uidItemListProvider,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            ILogger logger,
            IEventAggregator eventAggregator)
        {
            if (uidItemListProvider == null)
                throw new ArgumentNullException("uidItemListProvider");
            if (logger == null)
                throw new ArgumentNullException("logger");

            _uidItemListProvider = uidItemListProvider;
            _logger = logger;
            _eventAggregator = eventAggregator;

            NavigationMenuItemListBuilder = navigationMenuItemListBuilder;
        }

        public INavigationItemViewModel CreateViewModel(string label, string navigationItemPath, string blockTypeIndexInfo,
            IEnumerable<IUidLayout> uidLayoutCollection, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, string help)
        {
            // Because of IsNullOrEmpty, an empty label throws ArgumentNullException just as a null
            // one does.
            if (string.IsNullOrEmpty(label))
                throw new ArgumentNullException("label");
            if (errorHandler == null)
                throw new ArgumentNullException("errorHandler");
            if (uidLayoutCollection == null)
                throw new ArgumentNullException("uidLayoutCollection");
            // Any reads at most one element, so a lazily built sequence is enumerated once here,
            // before the same sequence is passed on.
            if(!uidLayoutCollection.Any())
                throw new ArgumentException("The collection does not contain any IUidLayout objects!", "uidLayoutCollection");
            if (messenger == null)
                throw new ArgumentNullException("messenger");

            // Passing this gives the created item a reference to this same factory instance.
            return new CompareUidNavigationItemViewModel(label, navigationItemPath, blockTypeIndexInfo, uidLayoutCollection,
                _uidItemListProvider, this, _logger, errorHandler, messenger, saveCancelServices,
                nodeModelHandler, NavigationMenuItemListBuilder, help, _eventAggregator);
        }
    }
}
