/*
 * Builds plugin view models for UID nodes, each receiving the attribute view model registry,
 * logger and event aggregator held by the factory.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class UidPluginViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;
        private readonly IAttributeViewModelFactoryRegistry _attributeViewModelFactoryRegistry;
        private readonly IEventAggregator _eventAggregator;


        /// <summary>
        /// Takes the concrete AttributeViewModelFactoryRegistry but keeps it through its interface;
        /// the registry and logger are checked in that order, while a null event aggregator is
        /// accepted.
        /// </summary>
        public UidPluginViewModelFactory(AttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, ILogger logger, IEventAggregator eventAggregator)
        {
            if (null == attributeViewModelFactoryRegistry)
            {
                throw new ArgumentNullException("attributeViewModelFactoryRegistry");
            }

            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }

            this._eventAggregator = eventAggregator;
            this._attributeViewModelFactoryRegistry = attributeViewModelFactoryRegistry;
            this._logger = logger;
        }

        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            // Each call yields a new view model that shares the same registry instance with every
            // other view model from this factory.
            return new UidPluginViewModel(this._attributeViewModelFactoryRegistry, uidBaseNode, this._logger, this._eventAggregator);
        }
    }
}
