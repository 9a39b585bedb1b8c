/*
 * Builds a CollectionReference for Collection containers. It creates the DD item and its
 * identifier in the same way as the other builders, and also records the member name feature as
 * the collection's name.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class CollectionReferenceBuilder : ReferenceBuilderBase
{
    /// <summary>
    /// Hides the inherited protected field of the same name. Both fields hold the same locator, and
    /// Build reads this one.
    /// </summary>
    private readonly IDdItemProviderLocator ddItemProviderLocator;

    public CollectionReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        if (ddItemProviderLocator is null)
        {
            throw new ArgumentNullException(nameof(ddItemProviderLocator));
        }

        SetContainerItemTypes(new List<ItemTypeEnum>
        {
            ItemTypeEnum.Collection
        });

        this.ddItemProviderLocator = ddItemProviderLocator;
    }

    public override Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (eddServiceReference is null)
        {
            throw new ArgumentNullException(nameof(eddServiceReference));
        }

        if (parentReferenceIdentifier is null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        IDdItemProvider ddItemProvider =
            ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);

        var ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        DdItemReferenceIdentifier identifier = ddItemProvider
            .CreateDdItemReferenceIdentifier(eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey,
                parentReferenceIdentifier);

        // The member name is taken as a string through ToString, whatever type the feature value
        // has.
        var collectionName = eddServiceReference.LookUpFeature(FeatureType.MemberName).Value.ToString();

        // The name is stored next to the identifier, and the identifier itself is not derived from
        // it.
        return new CollectionReference(identifier, ddItem, collectionName);
    }
}
