using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Floating-point arithmetic parameter; all behaviour comes from ArithmeticParameterViewModel,
    /// and variableType is passed through to it unchanged.
    /// </summary>
    public class DoubleArithmeticParameterViewModel : ArithmeticParameterViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleArithmeticParameterViewModel" /> class.
        /// </summary>
        /// <param name="attributeFactory">Attribute Factory.</param>
        /// <param name="hostActionNotificationService">Notification service for the host.</param>
        /// <param name="isMarkedForTransferParameterHostCallback">Is marked for transfer parameter host callback.</param>
        /// <param name="variableType">Underlying .Net type of the parameter.</param>
        /// <param name="uid">The Parameter.</param>
        /// <param name="shouldShowVerticalParameters">If set to <c>true</c> always show vertical parameters. Defaults to <c>false</c>.</param>
        /// <param name="logger">An Ilogger implementation for logging errors.</param>
        /// <param name="eventAggregator">Event aggregator.</param>
        /// <param name="isFromModifyCriticalParameterWindow">if Double Arithmetic parameter is from modifies critical parameters window true or else false</param>
        public DoubleArithmeticParameterViewModel(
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
                isFromModifyCriticalParameterWindow
            )
        {
        }
    }
}
