/*
 * Creates table container view models from UID nodes, one per call. Each gets the base-class
 * logger, notification service and layout manager factory together with the event aggregator held
 * by this factory. No per-node state is kept, so one factory can serve many tables.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers
{
    public class TableContainerViewModelFactory : ContainerViewModelFactory<IUidBase>
    {
        /// <summary>
        /// Passed by reference to each table view model, so all of them use one aggregator.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public TableContainerViewModelFactory(IActionNotificationService hostActionNotificationService,
                                            IContainerDefaultLabelProvider containerDefaultLabelProvider,
                                            ILogger logger, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(hostActionNotificationService, containerDefaultLabelProvider, logger, layoutManagerFactory)
        {
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new TableContainerViewModel(uidBaseNode, Logger, HostActionNotificationService, LayoutManagerFactory,
                _eventAggregator);
        }
    }
}
