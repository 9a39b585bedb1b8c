using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// The post edit actions attribute provider.
/// </summary>
public class PostEditActionsProvider : ActionAttributeProvider
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PostEditActionsProvider"/> class.
    /// </summary>
    /// <param name="publishHandlerFactory">
    /// The publish handler factory.
    /// </param>
    /// <param name="uidContext">
    /// The uid context.
    /// </param>
    /// <param name="logger">
    /// The logger.
    /// </param>
    public PostEditActionsProvider(IPublishHandlerFactory publishHandlerFactory, IReferenceStore uidContext, ILogger logger)
        : base(uidContext, publishHandlerFactory, logger, "PostEditActions", AttributeKeyword.PostEditActions, ActionTypeEnum.PostEditActions)
    {
    }
}
