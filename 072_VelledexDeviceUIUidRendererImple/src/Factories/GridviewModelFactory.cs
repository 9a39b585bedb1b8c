/*
 * Builds a grid view model for a UID node, giving each one the same host notification service,
 * logger and event aggregator captured at construction.
 */
using System;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Grid;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class GridViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;
        private IActionNotificationService _hostActionNotificationService;
        private readonly IEventAggregator _eventAggregator;

        
        
        /// <summary>
        /// Checks the logger first, so when both it and the notification service are null the
        /// exception names logger; the event aggregator is stored without a check and may be null.
        /// </summary>
        public GridViewModelFactory(IActionNotificationService hostActionNotificationService, ILogger logger, IEventAggregator eventAggregator)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }

            this._logger = logger;

            if (null == hostActionNotificationService)
            {
                throw new ArgumentNullException("hostActionNotificationService");
            }

            this._hostActionNotificationService = hostActionNotificationService;

            this._eventAggregator = eventAggregator;
            
        }

        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            // Each call makes a new view model; the node itself is passed through unchecked.
            return new GridViewModel(this._hostActionNotificationService, uidBaseNode, this._logger,_eventAggregator);
        }
    }
}
