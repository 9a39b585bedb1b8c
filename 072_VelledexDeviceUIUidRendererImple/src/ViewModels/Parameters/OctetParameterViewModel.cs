/*
 * View model for an octet parameter. It has no members beyond its constructor and relies entirely
 * on the dynamic format string parameter view model it derives from.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// Gives octet parameters a type of their own, while all of their behaviour comes from the
    /// dynamic format string base class.
    /// </summary>
    public class OctetParameterViewModel : DynamicFormatStringParameterViewModel
    {
        /// <summary>
        /// Every argument goes straight to the base constructor, unchanged and in the same order.
        /// </summary>
        public OctetParameterViewModel(
             IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
             IActionNotificationService hostActionNotificationService,
             IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
             IParameterBase uid,
             bool shouldShowVerticalParameters,
             ILogger logger,
             IEventAggregator eventAggregator,
             bool isFromModifyCriticalParameterWindow) :
             base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {

        }
    }
}
