/*
 * Builds the root navigation item for a block-based compare view. The constructor null-checks its
 * shared collaborators once. Each call to CreateCompareItemViewModel then combines them with that
 * call's device and screen services into a new CompareBlockRootNavigationItemViewModel. The call
 * accepts only a CompareBlockBasedRootMenuSpecifier, which is handed on whole to the view model.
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
    public class CompareBlockRootNavigationItemViewModelFactory : ICompareRootNavigationItemViewModelFactory
    {
        /// <summary>
        /// Handed to every view model this factory creates, along with the logger, so all of them
        /// share one builder instance.
        /// </summary>
        private readonly ICompareNavigationMenuItemListBuilder _compareNavigationMenuItemListBuilder;
        private readonly ICompareNavigationItemViewModelFactory _compareNavigationItemViewModelFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// All three arguments must be non-null, and the checks run before any field is set, so a
        /// bad argument throws before the factory holds anything.
        /// </summary>
        public CompareBlockRootNavigationItemViewModelFactory(ICompareNavigationMenuItemListBuilder compageNavigationMenuItemListBuilder,
            ICompareNavigationItemViewModelFactory compareNavigationItemViewModelFactory,
            ILogger logger)
        {
            if (compageNavigationMenuItemListBuilder == null)
                throw new ArgumentNullException("compageNavigationMenuItemListBuilder");
            if (compareNavigationItemViewModelFactory == null)
                throw new ArgumentNullException("compareNavigationItemViewModelFactory");
            if (logger == null)
                throw new ArgumentNullException("logger");

            _compareNavigationMenuItemListBuilder = compageNavigationMenuItemListBuilder;
            _compareNavigationItemViewModelFactory = compareNavigationItemViewModelFactory;
            _logger = logger;
        }

        /// <summary>
        /// Only the specifier, error handler and messenger are checked here; every other argument
        /// is passed on as given, null included.
        /// </summary>
        public INavigationItemViewModel CreateCompareItemViewModel(string label, string navigationItemPath, IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, VelledexProtocol deviceProtocol, bool isHighLatency, bool isExpanded,
            DeviceMenu menu, ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler compareNodeModelHandler, INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuListBuilder, string help, ICompareRendererBehavior compareRendererBehavior, IEventAggregator eventAggregator)
        {
            // The type test comes first, so a null specifier also fails here, raising
            // ArgumentException rather than ArgumentNullException, because an as-cast of null
            // yields null.
            var compareBlockBasedRootMenuSpecifier = rootNavigationMenuSpecifier as CompareBlockBasedRootMenuSpecifier;
            if (compareBlockBasedRootMenuSpecifier == null)
                throw new ArgumentException("rootNavigationMenuSpecifier is not of Type CompareBlockBasedRootMenuSpecifier");

            if (errorHandler == null)
                throw new ArgumentNullException("errorHandler");
            if (messenger == null)
                throw new ArgumentNullException("messenger");

            // The view model receives the cast specifier rather than the interface argument, plus
            // this factory's own logger and compare list builder.
            return new CompareBlockRootNavigationItemViewModel(label, navigationItemPath, _logger, errorHandler,
                messenger, deviceProtocol, saveCancelServices, compareNodeModelHandler,
                displayAreaViewModelFactory, compareBlockBasedRootMenuSpecifier,
                    nodeViewConfigureRootMenuListBuilder, compareRendererBehavior, _compareNavigationMenuItemListBuilder, help,
                    eventAggregator);
        }
    }
}
