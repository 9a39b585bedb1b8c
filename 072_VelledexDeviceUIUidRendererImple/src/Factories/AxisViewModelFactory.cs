/*
 * Builds axis view models for UID nodes, passing the attribute view model factory registry, logger
 * and event aggregator fixed at construction into each new AxisViewModel along with the node.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class AxisViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;
        private readonly IAttributeViewModelFactoryRegistry _attributeViewModelFactoryRegistry;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The registry and logger must be non-null, while the event aggregator is stored without a
        /// check.
        /// </summary>
        public AxisViewModelFactory(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, ILogger logger, IEventAggregator eventAggregator)
        {
            if (attributeViewModelFactoryRegistry == null)
            {
                throw new ArgumentNullException("attributeViewModelFactoryRegistry");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _attributeViewModelFactoryRegistry = attributeViewModelFactoryRegistry;
            _logger = logger;
            _eventAggregator = eventAggregator;
        }

        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            // Because of the as cast, a node that is not an IUidAxis reaches AxisViewModel as null
            // rather than throwing here.
            return new AxisViewModel(_attributeViewModelFactoryRegistry, uidBaseNode as IUidAxis, _logger, _eventAggregator);
        }
    }
}
