/*
 * Builds action view models for UID nodes. The factory keeps the host action notification service,
 * logger and event aggregator given at construction, and hands all three, with the node, to each
 * new ActionViewModel.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class ActionViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;
        private readonly IActionNotificationService _actionNotificationService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Only the notification service and logger are required; a null event aggregator is
        /// accepted and stored as given.
        /// </summary>
        public ActionViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger, IEventAggregator eventAggregator)
        {
            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException("hostActionNotificationService");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _eventAggregator = eventAggregator;
            _actionNotificationService = hostActionNotificationService;
            _logger = logger;
        }

        /// <summary>
        /// Each call builds a new view model; the node is passed on without any type check here.
        /// </summary>
        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new ActionViewModel(uidBaseNode, _actionNotificationService, _logger, _eventAggregator);
        }
    }
}
