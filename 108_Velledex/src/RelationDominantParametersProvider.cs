/*
 * Binds the relation base class to the RelationDominantParameters attribute name and keyword;
 * reading, subscribing and unsubscribing all come unchanged from the base.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;

public class RelationDominantParametersProvider : RelationAttributeProviderBase
{
    public RelationDominantParametersProvider(IReferenceStore uidContext, IPublishHandlerFactory publishCallbackService, IReferenceFilter referenceFilter)
      : base("RelationDominantParameters", AttributeKeyword.RelationDominantParameters, uidContext, publishCallbackService, referenceFilter)
    {
    }
}
