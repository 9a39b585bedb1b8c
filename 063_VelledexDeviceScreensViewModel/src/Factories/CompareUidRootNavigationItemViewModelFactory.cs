/*
 * Builds the root navigation item for a compare view based on top-level functional groups. The
 * constructor null-checks and stores the compare list builder, the compare item factory, the plain
 * list builder and the logger, and it takes an event aggregator without a check.
 * CreateCompareItemViewModel accepts only a CompareTopLevelBasedRootMenuSpecifier. It unpacks the
 * specifier's two functional groups and its menu source type, then passes them, the stored
 * collaborators and the per-call services into a new CompareUidRootNavigationItemViewModel. It
 * shares its interface with the block-based root factory, and the specifier's concrete type
 * decides which of the two a call can succeed with.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
using Velledex.DeviceScreens.ViewModel.Specifiers;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using VelledexProtocol = Velledex.Utilities.Common.Protocol;

namespace Velledex.DeviceScreens.ViewModel.Factories
{
    public class CompareUidRootNavigationItemViewModelFactory : ICompareRootNavigationItemViewModelFactory
    {
        private readonly ICompareNavigationMenuItemListBuilder _compareNavigationMenuItemListBuilder;
        /// <summary>
        /// Unlike the block-based root factory, this one hands the compare item factory on to the
        /// view model it creates.
        /// </summary>
        private readonly ICompareNavigationItemViewModelFactory _compareNavigationItemViewModelFactory;
        private readonly ILogger _logger;
        private readonly INavigationMenuItemListBuilder _navigationMenuItemListBuilder;
        private readonly IEventAggregator _eventAggregator;


        /// <summary>
        /// The first four arguments are checked in order, so when several are null the exception
        /// names the first; for example, a null compare list builder is reported before a null
        /// logger.
        /// </summary>
        public CompareUidRootNavigationItemViewModelFactory(ICompareNavigationMenuItemListBuilder compageNavigationMenuItemListBuilder,
            ICompareNavigationItemViewModelFactory compareNavigationItemViewModelFactory,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            ILogger logger, IEventAggregator eventAggregator)
        {
            if (compageNavigationMenuItemListBuilder == null)
                throw new ArgumentNullException("compageNavigationMenuItemListBuilder");
            if (compareNavigationItemViewModelFactory == null)
                throw new ArgumentNullException("compareNavigationItemViewModelFactory");
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (navigationMenuItemListBuilder == null)
                throw new ArgumentNullException("navigationMenuItemListBuilder");

            _compareNavigationMenuItemListBuilder = compageNavigationMenuItemListBuilder;
            _compareNavigationItemViewModelFactory = compareNavigationItemViewModelFactory;
            _navigationMenuItemListBuilder = navigationMenuItemListBuilder;
            _logger = logger;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Only the specifier, error handler and messenger are checked here; the remaining
        /// arguments are passed on unchecked.
        /// </summary>
        public INavigationItemViewModel CreateCompareItemViewModel(string label, string navigationItemPath, IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, VelledexProtocol deviceProtocol, bool isHighLatency, bool isExpanded,
            DeviceMenu menu, ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler, INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help, ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator)
        {
            // As in the block-based factory, a null specifier fails this type test and raises
            // ArgumentException.
            var compareTopLevelBasedRootMenuSpecifier = rootNavigationMenuSpecifier as CompareTopLevelBasedRootMenuSpecifier;
            if (compareTopLevelBasedRootMenuSpecifier == null)
                throw new ArgumentException("rootNavigationMenuSpecifier is not of Type CompareTopLevelBasedRootMenuSpecifier");

            if (errorHandler == null)
                throw new ArgumentNullException("errorHandler");
            if (messenger == null)
                throw new ArgumentNullException("messenger");

            // The view model gets the specifier's three values, not the specifier itself.
            // isExpanded is passed before isHighLatency, the reverse of this method's parameter
            // order; both are bool, so the compiler would not catch a swap of the two.
            return new CompareUidRootNavigationItemViewModel(label, navigationItemPath, compareTopLevelBasedRootMenuSpecifier.TopLevelFunctionalGroup,
                compareTopLevelBasedRootMenuSpecifier.CompareToTopLevelFunctionalGroup, _compareNavigationItemViewModelFactory,
                _compareNavigationMenuItemListBuilder, compareTopLevelBasedRootMenuSpecifier.MenuSourceType, _logger, errorHandler, messenger,
                deviceProtocol, isExpanded,isHighLatency, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, nodeViewConfigureRootMenuBuilder,
                compareRendererBehavior, _navigationMenuItemListBuilder, help, eventAggregator);
        }
    }
}
