/*
 * Supplies the label behaviour for a label resolver base class by overriding three of its hooks.
 * The index label is the item id of the first array or collection element, wrapped in square
 * brackets. The parameter description hook never yields a result. When no label is available, the
 * label is an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public class BracketIndexLabelResolver : LabelResolver
{
    public BracketIndexLabelResolver(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator, ILogger logger)
        : base(eddService, attributeValueErrorHandlerLocator, logger)
    {
    }

    protected override AttributeResult GetIndexInBrackets(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
    {
        // First throws if no element is an Array or Collection. When several match, only the first
        // counts, so an ItemId of 5 gives the label "[5]".
        ReferenceIdentifierElement referenceIdentifierElement = referenceIdentifierElements.First(x => x.ItemType == ItemTypeEnum.Array || x.ItemType == ItemTypeEnum.Collection);
        return new AttributeResult(new ConfigurationStatus(), "[" + referenceIdentifierElement.ItemId + "]", AttributeNameEnum.Label);
    }

    protected override bool GetParameterDescription(
        ReferenceIdentifierElement referenceIdentifierElement,
        EddAttributesSpecifier originalAttributesSpecifier,
        out AttributeResult attributeResult)
    {
        // Returning false with a null result tells the caller that no description was produced
        // here.
        attributeResult = null;
        return false;
    }

    protected override string GetNoLabelAvailableString(string languageName)
    {
        return string.Empty;
    }
}
