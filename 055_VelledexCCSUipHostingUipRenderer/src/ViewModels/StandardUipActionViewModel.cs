/*
 * Buttons for the FDI standard actions: the action id fixes both the caption and the error code,
 * and pressing the button passes the id to the UIP's standard actions. The derived OK button takes
 * its enabled state from the UIP's own OK item.
 */
using System;
using System.Windows.Threading;
using Fdi.Dtm.Ui;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Common;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Resources;

namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
    /// <summary>
    /// The button of one FDI standard action (OK, Cancel, Apply, Help, Close); it runs the action
    /// through the UIP's standard actions.
    /// </summary>
    public class StandardUipActionViewModel : UipActionViewModel
    {
        private readonly IStandardActions _standardActions;

        /// <summary>
        /// GetLabel is static because it is evaluated in the base constructor call, before this
        /// instance's own fields are set.
        /// </summary>
        public StandardUipActionViewModel(SystemId systemId, IUipInstanceId uipInstanceId, StandardActionId actionId, IStandardActions standardActions, bool isEnabled, IUipErrorCallback uipErrorCallback, Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService)
            : base(systemId, uipInstanceId, GetLabel(actionId), isEnabled, uipErrorCallback, dispatcher, logger, uipErrorCodeMessageService)
        {
            _standardActions = standardActions ?? throw new ArgumentNullException(nameof(standardActions));
            ActionId = actionId;
        }

        public StandardActionId ActionId { get; }

        protected override UipErrorCodes FailureErrorCode
        {
            get
            {
                // Only Ok, Apply and Help have their own codes; any other id, Cancel included,
                // reports ErrorExecutingCloseAction.
                switch (ActionId)
                {
                    case StandardActionId.Ok: return UipErrorCodes.ErrorExecutingOkAction;
                    case StandardActionId.Apply: return UipErrorCodes.ErrorExecutingApplyAction;
                    case StandardActionId.Help: return UipErrorCodes.ErrorExecutingHelpAction;
                    default: return UipErrorCodes.ErrorExecutingCloseAction;
                }
            }
        }

        protected override void Execute()
        {
            _standardActions.Execute(ActionId);
        }

        private static string GetLabel(StandardActionId actionId)
        {
            // Unlike the error codes, Cancel gets its own caption here; any id not listed is
            // captioned Close.
            switch (actionId)
            {
                case StandardActionId.Ok: return UipHostingResource.UipActionOK;
                case StandardActionId.Cancel: return UipHostingResource.Cancel;
                case StandardActionId.Apply: return UipHostingResource.UipActionApply;
                case StandardActionId.Help: return UipHostingResource.UipActionHelp;
                default: return UipHostingResource.UipActionClose;
            }
        }
    }

    /// <summary>
    /// The OK button the panel adds when the UIP offers both OK and Cancel: it applies the UIP's
    /// changes and closes it (the UIP's OK action), enabled as the UIP's OK item is.
    /// </summary>
    public class StandardOkUipActionViewModel : StandardUipActionViewModel
    {
        /// <summary>
        /// Enabled comes from the first Ok item in ActionItemSet, so a null set or no Ok item gives
        /// a disabled button; a null standardActions also yields false here but is then rejected
        /// with ArgumentNullException by the base constructor.
        /// </summary>
        public StandardOkUipActionViewModel(SystemId systemId, IUipInstanceId uipInstanceId, IStandardActions standardActions, IUipErrorCallback uipErrorCallback, Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService)
            : base(systemId, uipInstanceId, StandardActionId.Ok, standardActions, standardActions?.ActionItemSet?.Find(a => a.ActionId == StandardActionId.Ok)?.Enabled ?? false, uipErrorCallback, dispatcher, logger, uipErrorCodeMessageService)
        {
        }
    }
}
