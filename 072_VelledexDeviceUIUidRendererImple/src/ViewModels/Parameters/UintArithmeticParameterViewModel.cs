namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Interfaces;

    /// <summary>Defines the <see cref="UintArithmeticParameterViewModel" /> class.</summary>
    public class UintArithmeticParameterViewModel : ArithmeticParameterViewModel
    {
        /// <summary>Initializes a new instance of the <see cref="UintArithmeticParameterViewModel" /> class.</summary>
        /// <param name="attributeFactory">The attributeFactory<see cref="IAttributeViewModelFactoryRegistry" />.</param>
        /// <param name="hostActionNotificationService">The hostActionNotificationService<see cref="IActionNotificationService" />.</param>
        /// <param name="isMarkedForTransferParameterHostCallback">The isMarkedForTransferParameterHostCallback<see cref="IIsMarkedForTransferParameterHostCallback" />.</param>
        /// <param name="variableType">The variableType<see cref="VariableTypeEnum" />.</param>
        /// <param name="uid">The uid<see cref="IParameterBase" />.</param>
        /// <param name="shouldShowVerticalParameters">The shouldShowVerticalParameters<see cref="bool" />.</param>
        /// <param name="logger">The logger<see cref="ILogger" />.</param>
        /// <param name="eventAggregator">The eventAggregator<see cref="IEventAggregator" />.</param>
        /// <param name="isFromModifyCriticalParameterWindow">The isFromModifyCriticalParameterWindow<see cref="bool" />.</param>
        public UintArithmeticParameterViewModel(
            IAttributeViewModelFactoryRegistry attributeFactory,
            IActionNotificationService hostActionNotificationService,
            IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            VariableTypeEnum variableType,
            IParameterBase uid,
            bool shouldShowVerticalParameters,
            ILogger logger,
            IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow
        )
            : base(
                  attributeFactory,
                  hostActionNotificationService,
                  isMarkedForTransferParameterHostCallback,
                  variableType,
                  uid,
                  shouldShowVerticalParameters,
                  logger,
                  eventAggregator,
                  isFromModifyCriticalParameterWindow)
        {
        }
    }
}
