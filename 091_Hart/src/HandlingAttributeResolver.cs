/*
 * Resolves the Handling attribute through the base resolver's GetHandling. It fills in a default
 * only when the read succeeded but gave no value: Read for block characteristics and ReadWrite for
 * every other item type. Failures and explicit values pass through unchanged, and the result is
 * always a single-element list.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;

public class HandlingAttributeResolver : HandlingResolver
{
    public HandlingAttributeResolver(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator, ILogger logger)
        : base(eddService, attributeValueErrorHandlerLocator, logger)
    {
    }

    public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
    {
        if (attributesSpecifier == null)
        {
            throw new System.ArgumentNullException("attributesSpecifier");
        }

        AttributeResult attribute = base.GetHandling(attributesSpecifier);

        // Both conditions must hold, so a failed status keeps its null value and its error instead
        // of being given a default.
        if (attribute.Status.IsSuccessful && attribute.Value == null)
        {
            ConfigurationStatus status = new ConfigurationStatus();

            // Only BlockCharacteristic items are restricted to Read by default; all other resolved
            // item types become ReadWrite.
            if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.BlockCharacteristic)
            {
                attribute = new AttributeResult(status, AttributeHandlingEnum.Read, attribute.AttributeName);
            }
            else
            {
                attribute = new AttributeResult(status, AttributeHandlingEnum.ReadWrite, attribute.AttributeName);
            }
        }

        return new List<AttributeResult> { attribute };
    }
}
