/*
 * Turns a UID node into a window container view model. It supplies the logger, notification
 * service and layout manager factory checked by the base constructor, along with the event
 * aggregator stored here. Each call returns a fresh view model and changes no factory state.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers
{
    public class WindowContainerViewModelFactory : ContainerViewModelFactory<IUidBase>
    {
        /// <summary>
        /// The same aggregator reference goes to every window view model this factory creates.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public WindowContainerViewModelFactory(IActionNotificationService hostActionNotificationService,
                                            IContainerDefaultLabelProvider containerDefaultLabelProvider,
                                            ILogger logger, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator)
            : base(hostActionNotificationService, containerDefaultLabelProvider, logger, layoutManagerFactory)
        {
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new WindowContainerViewModel(uidBaseNode, Logger, HostActionNotificationService, LayoutManagerFactory,
                _eventAggregator);
        }
    }
}
