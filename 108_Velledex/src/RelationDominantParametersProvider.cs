using Velledex.VELRANEX.Configuration.Interfaces.Specifiers;
using Velledex.VELRANEX.InformationModel.Framework.Core;

/// <summary>
/// Dominant-parameters list of a relation, exposed as "RelationDominantParameters".
/// </summary>
public class RelationDominantParametersProvider : RelationAttributeProviderBase
{
    public RelationDominantParametersProvider(IUidContext uidContext, IPublishHandlerFactory publishCallbackService, IReferenceFilter referenceFilter)
      : base("RelationDominantParameters", AttributeKeyword.RelationDominantParameters, uidContext, publishCallbackService, referenceFilter)
    {
    }
}
