/*
 * Exposes refresh actions as the RefreshActions attribute by passing that name, keyword and action
 * type to the action attribute base class, which does all the work.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;

public class RefreshActionsAttributeProvider : ActionAttributeProvider
{
    public RefreshActionsAttributeProvider(IPublishHandlerFactory publishCallbackService, IReferenceStore uidContext, ILogger logger)
      : base(uidContext, publishCallbackService, logger, "RefreshActions", AttributeKeyword.RefreshActions, ActionTypeEnum.RefreshActions)
    {
    }
}
