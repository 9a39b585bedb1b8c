/*
 * Creates time parameter view models from parameter info specifiers. The constructor forwards the
 * attribute factory registry, notification service, transfer-marking callback, vertical-display
 * flag, critical-parameter-window flag and logger to the parameter base factory, and keeps the
 * event aggregator itself. Each created view model gets all of these together with the specifier's
 * parameter node.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
    public class TimeParameterViewModelFactory : ParameterViewModelFactory
    {
        /// <summary>
        /// The same aggregator reference is handed to every time parameter view model this factory
        /// makes.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public TimeParameterViewModelFactory(
            IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, 
                shouldShowVerticalParameters, isFromModifyCriticalParameterWindow, logger)
        {
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IParameterInfoSpecifier parameterInfoSpec)
        {
            // Only ParameterNode is read from the specifier; a null specifier throws
            // NullReferenceException here.
            return new TimeParameterViewModel(AttributeViewModelFactoryRegistry, 
                                               HostActionNotificationService, 
                                               IsMarkedForTransferParameterHostCallback, 
                                               parameterInfoSpec.ParameterNode,
                                               ShouldShowVerticalParameters,
                                               Logger,
                                               _eventAggregator,
                                               IsFromModifyCriticalParameterWindow);
        }

       
    }
}
