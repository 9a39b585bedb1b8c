/*
 * Builds a dialog container view model for any UID node. Each one gets the node, the logger,
 * notification service and layout manager factory from the base class, and the event aggregator
 * held here. The label provider is checked by the base but is not passed to the dialog view model.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers
{
    public class DialogContainerViewModelFactory : ContainerViewModelFactory<IUidBase>
    {
        /// <summary>
        /// Every dialog view model made by one instance of this factory receives this same
        /// aggregator reference.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public DialogContainerViewModelFactory(
            IActionNotificationService hostActionNotificationService,
            IContainerDefaultLabelProvider containerDefaultLabelProvider,
            ILogger logger, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(hostActionNotificationService, containerDefaultLabelProvider, logger, layoutManagerFactory)
        {
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new DialogContainerViewModel(uidBaseNode,
                                                Logger,
                                                HostActionNotificationService,
                                                LayoutManagerFactory,
                                                _eventAggregator);
        }
    }
}
