/*
 * Produces a group container view model for each UID node it is given. It wires in the logger,
 * notification service and layout manager factory from the base class plus this factory's event
 * aggregator. The base constructor has already rejected nulls for those base dependencies before
 * any view model is built.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers
{
    public class GroupContainerViewModelFactory : ContainerViewModelFactory<IUidBase>
    {
        /// <summary>
        /// Shared by reference across every group view model created by this factory instance.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public GroupContainerViewModelFactory(IActionNotificationService hostActionNotificationService,
                                            IContainerDefaultLabelProvider containerDefaultLabelProvider,
                                            ILogger logger, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(hostActionNotificationService, containerDefaultLabelProvider, logger, layoutManagerFactory)
        {
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new GroupContainerViewModel(uidBaseNode, Logger, HostActionNotificationService,
                LayoutManagerFactory,
                _eventAggregator);
        }
    }
}
