/*
 * Integer version of the arithmetic parameter view model. It adds no state or behaviour of its own
 * and passes its variable type and every other argument unchanged to the arithmetic base class.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Only the concrete type differs from the base class, so code can create or tell apart integer
    /// parameters by this type.
    /// </summary>
    public class IntegerArithmeticParameterViewModel : ArithmeticParameterViewModel
    {
        /// <summary>
        /// Each argument is passed straight to the base constructor in the same order, including
        /// the variable type that the base class receives.
        /// </summary>
        public IntegerArithmeticParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory,
                                    IActionNotificationService hostActionNotificationService,
                                    IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
                                    VariableTypeEnum variableType,
                                    IParameterBase uid,
                                    bool shouldShowVerticalParameters,
                                    ILogger logger,
                                    IEventAggregator eventAggregator,
                                    bool isFromModifyCriticalParameterWindow) :
                                base(attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, variableType, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {

        }
    }
}
