using Velledex.VELRANEX.Common.Actions;
using Velledex.VELRANEX.Common.Logging.Interfaces;
using Velledex.VELRANEX.Configuration.Interfaces.Specifiers;
using Velledex.VELRANEX.InformationModel.Framework.Core;

/// <summary>
/// Exposes refresh actions under the name "RefreshActions"; all behaviour comes from the base
/// class.
/// </summary>
public class RefreshActionsAttributeProvider : ActionAttributeProvider
{
    public RefreshActionsAttributeProvider(IPublishHandlerFactory publishCallbackService, IUidContext uidContext, ILogger logger)
      : base(uidContext, publishCallbackService, logger, "RefreshActions", AttributeKeyword.RefreshActions, ActionTypeEnum.Refresh)
    {
    }
}
