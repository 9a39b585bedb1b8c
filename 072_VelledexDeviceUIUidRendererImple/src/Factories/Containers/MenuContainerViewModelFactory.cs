/*
 * Creates menu container view models from UID nodes. Besides the base-class dependencies and an
 * event aggregator, each one also receives the device protocol and a reference to this factory
 * itself. The protocol and aggregator are fixed at construction, so every menu from one factory
 * gets the same ones.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers
{
    public class MenuContainerViewModelFactory : ContainerViewModelFactory<IUidBase>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly Protocol _deviceProtocol;

        public MenuContainerViewModelFactory(
            IActionNotificationService hostActionNotificationService,
            IContainerDefaultLabelProvider containerDefaultLabelProvider,
            Protocol deviceProtocol,
            ILogger logger, 
            ILayoutManagerFactory layoutManagerFactory, 
            IEventAggregator eventAggregator)
            : base(hostActionNotificationService, containerDefaultLabelProvider, logger, layoutManagerFactory)
        {
            _eventAggregator = eventAggregator;
            _deviceProtocol = deviceProtocol;
        }

        public override IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            // Passing this hands the new menu view model the factory that created it, alongside
            // the shared dependencies and the device protocol.
            return new MenuContainerViewModel(uidBaseNode, Logger, HostActionNotificationService, this, LayoutManagerFactory,
                _eventAggregator, _deviceProtocol);
        }
    }
}
