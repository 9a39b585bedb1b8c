/*
 * Builds graph view models for UID nodes. It hands the action notification service, logger, event
 * aggregator and graph axis resolver captured at construction to each new GraphViewModel together
 * with the node.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class GraphViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;
        private IActionNotificationService _actionNotificationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGraphAxisResolver _axisResolver;

        /// <summary>
        /// The logger is checked and stored before the notification service is checked, so a null
        /// service still throws; the event aggregator and axis resolver are stored without checks.
        /// </summary>
        public GraphViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger, IEventAggregator eventAggregator, IGraphAxisResolver axisResolver)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;

            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException("hostActionNotificationService");
            }

            _actionNotificationService = hostActionNotificationService;
            _eventAggregator = eventAggregator;
            _axisResolver = axisResolver;
        }

        /// <summary>
        /// Each node gets its own new GraphViewModel, while all of them share this factory's
        /// service, resolver and aggregator instances.
        /// </summary>
        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new GraphViewModel(_actionNotificationService, uidBaseNode, _logger, _eventAggregator, _axisResolver);
        }
    }
}
