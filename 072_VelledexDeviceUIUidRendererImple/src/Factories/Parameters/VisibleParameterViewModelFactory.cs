/*
 * Creates visible parameter view models from parameter info specifiers. The constructor forwards
 * the attribute factory registry, host notification service, transfer-marking callback,
 * vertical-display flag, critical-parameter-window flag and logger to the parameter base factory,
 * and stores the event aggregator here. Each call combines those inherited values with the
 * specifier's parameter node in a new VisibleParameterViewModel.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
    public class VisibleParameterViewModelFactory : ParameterViewModelFactory
    {
        /// <summary>
        /// The same aggregator reference reaches every visible parameter view model built by this
        /// factory.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public VisibleParameterViewModelFactory(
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
            // Only ParameterNode is taken from the specifier; a null specifier throws
            // NullReferenceException at this point.
            return new VisibleParameterViewModel(AttributeViewModelFactoryRegistry, 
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
