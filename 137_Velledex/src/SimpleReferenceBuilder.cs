/*
 * Builds a plain Reference for Variable containers. Build checks both arguments, looks up the
 * provider by the referenced item's resolved type, creates the DD item, and wraps it with an
 * identifier made from the attribute access key under the parent.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class SimpleReferenceBuilder : ReferenceBuilderBase
{
    public SimpleReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        // Variable is the only container kind this builder claims.
        var containerItemTypes = new List<ItemTypeEnum>
        {
            ItemTypeEnum.Variable
        };
        SetContainerItemTypes(containerItemTypes);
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

        // The provider is chosen by the resolved type of the referenced item, not by the Variable
        // container kind.
        IDdItemProvider ddItemProvider =
            ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);

        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        return new Reference(ddItemProvider.CreateDdItemReferenceIdentifier(eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey, parentReferenceIdentifier), ddItem);
    }
}
