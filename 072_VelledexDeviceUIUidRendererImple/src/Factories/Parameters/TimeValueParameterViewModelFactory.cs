/*
 * Creates time value parameter view models from parameter info specifiers, one per call.
 * Construction hands the attribute factory registry, host notification service, transfer-marking
 * callback, both display flags and the logger to the parameter base factory, keeping only the
 * event aggregator here. CreateItemViewModel reads those back through inherited members and adds
 * the specifier's parameter node.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
    public class TimeValueParameterViewModelFactory : ParameterViewModelFactory
    {
        /// <summary>
        /// Shared by every time value parameter view model this factory creates.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public TimeValueParameterViewModelFactory(
            IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry,
                hostActionNotificationService,
                isMarkedForTransferParameterHostCallback,
                shouldShowVerticalParameters,
                isFromModifyCriticalParameterWindow,
                logger)
        {
            _eventAggregator = eventAggregator;
        }

        public override IItemViewModel CreateItemViewModel(IParameterInfoSpecifier parameterInfoSpec)
        {
            // Nothing from the specifier is used apart from ParameterNode, and a null specifier
            // fails here with NullReferenceException.
            return new TimeValueParameterViewModel(AttributeViewModelFactoryRegistry, 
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
