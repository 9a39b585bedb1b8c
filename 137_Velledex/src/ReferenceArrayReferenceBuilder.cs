/*
 * Builds ReferenceArrayReference objects for the elements of ReferenceArray and ArrayParameter
 * containers. The constructor checks the locator and keeps its own copy of it. Build uses that
 * copy to pick a provider from the element's resolved item type. The identifier comes from the
 * access key the service reference already carries, and the element's symbol name is attached.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

public class ReferenceArrayReferenceBuilder : ReferenceBuilderBase
{
    private readonly IDdItemProviderLocator _ddItemProviderLocator;

    public ReferenceArrayReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        // The locator is checked here even though it has already been passed to the base
        // constructor.
        if (ddItemProviderLocator == null)
        {
            throw new ArgumentNullException(nameof(ddItemProviderLocator));
        }

        List<ItemTypeEnum> sourceReferenceItemTypeCollection = new List<ItemTypeEnum>()
        {
            ItemTypeEnum.ReferenceArray,
            ItemTypeEnum.ArrayParameter
        };

        SetContainerItemTypes(sourceReferenceItemTypeCollection);
        // Build reads this private copy, not the inherited field used by the other builders.
        _ddItemProviderLocator = ddItemProviderLocator;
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

        IDdItemProvider ddItemProvider = _ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);
        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // As in ParameterReferenceBuilder, the reference's own AttributeAccessKey is combined with
        // the parent, with no index looked up.
        DdItemReferenceIdentifier ddItemReferenceIdentifier = ddItemProvider.CreateDdItemReferenceIdentifier(eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey, parentReferenceIdentifier);

        // Feature - FDIFeatureName.
        IFeature nameFeature = eddServiceReference.LookUpFeature(FeatureType.SymbolName);

        // The element's SymbolName text becomes the reference's name.
        return new ReferenceArrayReference(ddItemReferenceIdentifier, ddItem, nameFeature.Value.ToString());
    }
   
}
