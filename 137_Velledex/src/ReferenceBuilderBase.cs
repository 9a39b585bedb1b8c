/*
 * Shared base for reference builders. It stores the locator used to find DD item providers and the
 * container kinds a subclass registers. Subclasses call SetContainerItemTypes in their constructor
 * and implement Build. BuildCompoundKey prefixes an extra key element for builders that need one.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public abstract class ReferenceBuilderBase : IReferenceBuilder
{
    /// <summary>
    /// Stays null until a subclass calls SetContainerItemTypes. The given sequence is stored as is
    /// and is not copied.
    /// </summary>
    private IEnumerable<Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum> containerItemTypes;

    protected IDdItemProviderLocator ddItemProviderLocator;

    /// <summary>
    /// Throws ArgumentNullException on a null locator, before any subclass constructor body runs.
    /// </summary>
    protected ReferenceBuilderBase(IDdItemProviderLocator ddItemProviderLocator)
    {
        if (ddItemProviderLocator is null)
        {
            throw new ArgumentNullException(nameof(ddItemProviderLocator));
        }

        this.ddItemProviderLocator = ddItemProviderLocator;
    }

    public IEnumerable<Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum> ContainerItemTypes => containerItemTypes;

    protected void SetContainerItemTypes(IEnumerable<Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum> containerItemTypes)
    {
        this.containerItemTypes = containerItemTypes;
    }

    public abstract Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier);

    /// <summary>
    /// Builds a key whose first element is (itemTypeEnum, attributeId), followed by every element
    /// of the reference's attribute access key in their existing order. For example, with an access
    /// key of [A, B] the result is [(type, id), A, B].
    /// </summary>
    protected CompoundKey BuildCompoundKey(EddServiceReference eddServiceReference,
        ItemTypeEnum itemTypeEnum, uint attributeId)
    {
        if (eddServiceReference is null)
        {
            throw new ArgumentNullException(nameof(eddServiceReference));
        }

        var compositeRef = new List<ReferenceIdentifierElement>
        {
            new ReferenceIdentifierElement(itemTypeEnum, attributeId)
        };

        compositeRef.AddRange(eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements);

        return new CompoundKey(compositeRef);
    }
}
