/*
 * Binds one application-specific UIP action item to a button: the caption and initial enabled
 * state come from the item, and pressing the button asks the UIP to run the item's action id.
 */
using System;
using System.Windows.Threading;
using Fdi.Dtm.Ui;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Common;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
    /// <summary>
    /// The button of one of the UIP's own (application-specific) actions, captioned with the
    /// item's label; it runs the action through the UIP's application-specific actions.
    /// </summary>
    public class ApplicationSpecificUipActionViewModel : UipActionViewModel
    {
        private readonly IApplicationSpecificActions _applicationSpecificActions;

        /// <summary>
        /// The base call runs before the body, so it reads the item through ?. and ?? (a null item
        /// gives a null caption and a disabled button), and the null item is then rejected by the
        /// check below with ArgumentNullException.
        /// </summary>
        public ApplicationSpecificUipActionViewModel(SystemId systemId, IUipInstanceId uipInstanceId, ApplicationSpecificActionItem actionItem, IApplicationSpecificActions applicationSpecificActions, IUipErrorCallback uipErrorCallback, Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService)
            : base(systemId, uipInstanceId, actionItem?.Label, actionItem?.Enabled ?? false, uipErrorCallback, dispatcher, logger, uipErrorCodeMessageService)
        {
            ActionItem = actionItem ?? throw new ArgumentNullException(nameof(actionItem));
            _applicationSpecificActions = applicationSpecificActions ?? throw new ArgumentNullException(nameof(applicationSpecificActions));
        }

        public ApplicationSpecificActionItem ActionItem { get; }

        protected override UipErrorCodes FailureErrorCode => UipErrorCodes.ErrorExecutingUipCustomAction;

        protected override void Execute()
        {
            // A failure here is reported as ErrorExecutingUipCustomAction by the base class.
            _applicationSpecificActions.Execute(ActionItem.ActionId);
        }
    }
}
