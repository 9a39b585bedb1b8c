/*
 * Creates UintArithmeticParameterViewModel instances from parameter info specifiers. The
 * constructor sends the registry, notification service, transfer-marking callback, both display
 * flags and the logger to the parameter base factory, and keeps the event aggregator. Each call
 * then builds a view model from these plus two values read from the specifier.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters
{
    public class UintArithmeticParameterViewModelFactory : ParameterViewModelFactory
    {
        /// <summary>
        /// One aggregator reference is passed to every view model this factory produces.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public UintArithmeticParameterViewModelFactory(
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
            // Unlike the time and visible factories, this one also passes the specifier's
            // VariableType, so the view model receives both the variable type and the parameter
            // node. A null specifier throws NullReferenceException when these are read.
            return new UintArithmeticParameterViewModel(AttributeViewModelFactoryRegistry, 
                                                        HostActionNotificationService, 
                                                        IsMarkedForTransferParameterHostCallback,
                                                        parameterInfoSpec.VariableType, 
                                                        parameterInfoSpec.ParameterNode,
                                                        ShouldShowVerticalParameters, 
                                                        Logger,
                                                        _eventAggregator,
                                                        IsFromModifyCriticalParameterWindow);
        }
    }
}
