/*
 * Builds ParameterReference objects for the children of Parameter and CriticalParameters
 * containers. Build picks a provider from the referenced item's resolved type and creates the
 * item. It forms the identifier from the access key already carried by the service reference's
 * identifier, not from a compound key built here. It also attaches the item's symbol name.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

public class ParameterReferenceBuilder : ReferenceBuilderBase
{

    public ParameterReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        // These two container types are the only ones this builder is registered for.
        List<ItemTypeEnum> sourceReferenceItemTypeCollection = new List<ItemTypeEnum>()
        {
            ItemTypeEnum.Parameter,
            ItemTypeEnum.CriticalParameters
        };

        SetContainerItemTypes(sourceReferenceItemTypeCollection);
    }

    public override Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (eddServiceReference == null)
        {
            throw new ArgumentNullException(nameof(eddServiceReference));
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        IDdItemProvider ddItemProvider = ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);
        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // AttributeAccessKey is reused as it stands, so no index or member feature is read and
        // BuildCompoundKey is not called.
        DdItemReferenceIdentifier ddItemReferenceIdentifier = ddItemProvider.CreateDdItemReferenceIdentifier(eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey, parentReferenceIdentifier);

        // Feature - FDIFeatureName.
        IFeature nameFeature = eddServiceReference.LookUpFeature(FeatureType.SymbolName);

        // The name is the text form of the SymbolName feature's value and is passed to the
        // reference.
        return new ParameterReference(ddItemReferenceIdentifier, ddItem, nameFeature.Value.ToString());
    }
   
}
