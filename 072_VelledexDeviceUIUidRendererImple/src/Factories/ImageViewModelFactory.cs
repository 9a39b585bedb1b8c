/*
 * Creates an image view model for a UID node, supplying it with the attribute view model registry,
 * the host notification service, the sub-window launch callback, the logger and the event
 * aggregator held by this factory. All of these are fixed at construction and shared by every view
 * model the factory produces.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class ImageViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;
        private readonly IAttributeViewModelFactoryRegistry _attributeViewModelFactoryRegistry;
        private readonly IActionNotificationService _hostActionNotificationService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Not validated, so it may be null; it is handed unchanged to each created view model and
        /// is also readable through the property below.
        /// </summary>
        private ISubWindowLaunchNotificationCallback _subWindowLaunchNotificationCallback;

        public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback
        {
            get { return _subWindowLaunchNotificationCallback; }
        }

        /// <summary>
        /// Validates the registry, then the notification service, then the logger, throwing
        /// ArgumentNullException for the first null one; the callback and event aggregator are
        /// accepted as null.
        /// </summary>
        public ImageViewModelFactory(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, IActionNotificationService hostActionNotificationService, ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback, ILogger logger, IEventAggregator eventAggregator)
        {
            if (null == attributeViewModelFactoryRegistry)
            {
                throw new ArgumentNullException("attributeViewModelFactoryRegistry");
            }

            if (null == hostActionNotificationService)
            {
                throw new ArgumentNullException("hostActionNotificationService");
            }

            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }

            this._eventAggregator = eventAggregator;
            this._attributeViewModelFactoryRegistry = attributeViewModelFactoryRegistry;
            this._hostActionNotificationService = hostActionNotificationService;
            this._subWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
            this._logger = logger;
        }

        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            // A new view model per call; the node is not checked here.
            return new ImageViewModel(this._attributeViewModelFactoryRegistry, uidBaseNode, this._hostActionNotificationService, this._subWindowLaunchNotificationCallback, this._logger, this._eventAggregator);
        }
    }
}
