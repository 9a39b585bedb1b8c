/*
 * Binds the relation base class to the RelationDependentParameters attribute name and keyword;
 * reading, subscribing and unsubscribing all come unchanged from the base.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;

public class RelationDependentParametersProvider : RelationAttributeProviderBase
{
    public RelationDependentParametersProvider(IReferenceStore uidContext, IPublishHandlerFactory publishCallbackService, IReferenceFilter referenceFilter)
      : base("RelationDependentParameters", AttributeKeyword.RelationDependentParameters, uidContext, publishCallbackService, referenceFilter)
    {
    }
}
