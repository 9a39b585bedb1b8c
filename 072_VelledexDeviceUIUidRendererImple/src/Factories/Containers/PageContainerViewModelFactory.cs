/*
 * Builds page container view models from UID nodes. Unlike the other container factories shown, it
 * keeps its own reference to the default label provider and passes it to each page view model.
 * That provider goes along with the base-class logger, notification service and layout manager
 * factory and an event aggregator.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers
{
    public class PageContainerViewModelFactory : ContainerViewModelFactory<IUidBase>
    {
        private readonly IContainerDefaultLabelProvider _containerDefaultLabelProvider;
        private readonly IEventAggregator _eventAggregator;

        public PageContainerViewModelFactory(
            IActionNotificationService hostActionNotificationService,
            IContainerDefaultLabelProvider containerDefaultLabelProvider,
            ILogger logger, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(hostActionNotificationService, containerDefaultLabelProvider, logger, layoutManagerFactory)
        {
            // A null label provider makes construction fail with ArgumentNullException, so every
            // page view model this factory creates receives a non-null provider.
            if (containerDefaultLabelProvider == null)
            {
                throw new ArgumentNullException("containerDefaultLabelProvider");
            }
            _containerDefaultLabelProvider = containerDefaultLabelProvider;
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new PageContainerViewModel(uidBaseNode, Logger, HostActionNotificationService,
                _containerDefaultLabelProvider, LayoutManagerFactory,
                _eventAggregator);
        }
    }
}
