/*
 * Creates edit-display container view models from UID nodes, building a new one on every call.
 * Each gets the node, the base class's logger, notification service and layout manager factory,
 * and the event aggregator kept here.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers
{
    public class EditDisplayContainerViewModelFactory : ContainerViewModelFactory<IUidBase>
    {
        /// <summary>
        /// One aggregator is shared by all view models this factory creates, since the same
        /// reference is passed each time.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public EditDisplayContainerViewModelFactory(IActionNotificationService hostActionNotificationService,
                                            IContainerDefaultLabelProvider containerDefaultLabelProvider,
                                            ILogger logger, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(hostActionNotificationService, containerDefaultLabelProvider, logger, layoutManagerFactory)
        {
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new EditDisplayContainerViewModel(uidBaseNode, Logger, HostActionNotificationService,
                LayoutManagerFactory,
                _eventAggregator);
        }
    }
}
