/*
 * Turns one enumerator entry into an EnumerationReference. The constructor registers EnumeratorV4
 * as the only container item type this builder serves. Build reads the entry's numeric value and
 * optional help text from the service reference's features. It then asks the locator for the
 * Enumeration item provider and combines a Variable-typed compound key with the parent identifier
 * into the reference's identifier.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

public class EnumerationReferenceBuilder : ReferenceBuilderBase
{
    public EnumerationReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        List<ItemTypeEnum> sourceReferenceItemTypeCollection = new List<ItemTypeEnum>()
        {
            ItemTypeEnum.EnumeratorV4 // this must be V4 to be able to work with live and wrapper versions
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

        // Starts as an empty string, so an enumerator without help text gets "" as its
        // description, not null.
        string enumeratorItemDescription = "";
        IFeature featureEnumValue = eddServiceReference.LookUpFeature(FeatureType.Value);
        // Convert.ToUInt32 turns a null feature value into 0 and throws on negative or
        // out-of-range numbers, so the enumerator value must fit 0..4294967295.
        uint enumValue = Convert.ToUInt32(featureEnumValue.Value);

        IFeature helpFeature = eddServiceReference.LookUpFeature(FeatureType.Help);
        if (helpFeature.IsDefined)
        {
            enumeratorItemDescription = helpFeature.Value.ToString();
        }

        // The provider comes from the fixed Enumeration type, not from the reference's resolved
        // item type as in the other builders here.
        IDdItemProvider ddItemProvider = ddItemProviderLocator.GetDdItemProvider(ItemTypeEnum.Enumeration);
        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // Construct the Key ItemTypeEnum.Variable.
        CompoundKey enumeratorAccessKey = BuildCompoundKey(eddServiceReference, ItemTypeEnum.Variable, enumValue);
        // The same enumValue is both the last part of the access key and the value stored on the
        // reference.
        return new EnumerationReference(ddItemProvider.CreateDdItemReferenceIdentifier(enumeratorAccessKey, parentReferenceIdentifier), ddItem, enumValue, enumeratorItemDescription);
    }
}
