/*
 * Provides the float variant of the arithmetic parameter view model and adds no members of its
 * own.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class FloatArithmeticParameterViewModel : ArithmeticParameterViewModel
    {
        /// <summary>
        /// Passes every argument, including variableType, to ArithmeticParameterViewModel
        /// unchanged, so all behaviour, validation and attribute handling come from that base
        /// class.
        /// </summary>
        public FloatArithmeticParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, VariableTypeEnum variableType, IParameterBase uid, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
                              : base(attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, variableType, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {

        }
    }
}
