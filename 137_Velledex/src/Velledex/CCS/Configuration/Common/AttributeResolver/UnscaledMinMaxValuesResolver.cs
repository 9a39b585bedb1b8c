/*
 * Builds the UnscaledMinMaxValues attribute from the EDD's min/max children. It extends the item's
 * attribute access key with a MinMaxValues element, asks the EDD service for that keyword's
 * children, and reads each child's MinValue and MaxValue features into a MinMaxPair. The resulting
 * list is wrapped in one successful result and handed to the base class's CreateMultipleResults.
 */
namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using System;
    using System.Collections.Generic;

    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Fdi.Core;

    /// <inheritdoc />
    public class UnscaledMinMaxValuesResolver : AttributeResolver
    {
        /// <inheritdoc />
        public UnscaledMinMaxValuesResolver(IEddService                     eddService,
                                            IAttributeValueErrorHandlerLocator errorHandlerLocator,
                                            ILogger                         logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <inheritdoc />
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // The identifier is ignored; only the attribute name decides.
            return attributeName == AttributeNameEnum.UnscaledMinMaxValues;
        }

        /// <inheritdoc />
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            var attributeAccessId = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;

            // Only attribute access identifiers carry the AttributeAccessKey needed to build the
            // children key.
            if (attributeAccessId == null)
            {
                throw new ArgumentException("attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
            }

            // query for children minValue and maxValue
            List<ReferenceIdentifierElement> childrenKeyElements = new List<ReferenceIdentifierElement>();

            ReferenceIdentifierElement referenceIdentifierElement = new ReferenceIdentifierElement(ItemTypeEnum.MinMaxValues, 0u);

            childrenKeyElements.AddRange(attributeAccessId.AttributeAccessKey.KeyElements);
            // The new element goes after the existing key elements. For example, a key [A, B]
            // becomes [A, B, MinMaxValues/0].
            childrenKeyElements.Add(referenceIdentifierElement);

            CompoundKey childrenKey = new CompoundKey(childrenKeyElements);

            EddChildrenSpecifier childrenSpecifier =
                new EddChildrenSpecifier(
                                         new AttributeKeywordReferenceIdentifier(ItemTypeEnum.MinMaxValues, childrenKey),
                                         context
                                        );

            IEnumerable<EddServiceReference> children = this.EddService.GetChildren(childrenSpecifier);

            List<MinMaxPair> minMaxPairs = new List<MinMaxPair>();

            // query children to construct unscaled minMaxValues
            foreach (EddServiceReference child in children)
            {
                var minFeature = child.LookUpFeature(FeatureType.MinValue);
                var maxFeature = child.LookUpFeature(FeatureType.MaxValue);

                // A child missing either bound aborts the whole call with ItemAttributeNotDefined,
                // and no partial list is returned.
                if (!minFeature.IsDefined || !maxFeature.IsDefined)
                {
                    throw new StatusException(
                                       new ConfigurationStatus(StatusCodes.ConfigurationStatusCode
                                                                          .ItemAttributeNotDefined),
                                       "MinMaxValue pair must be defined");
                }

                MinMaxPair minMaxPair = new MinMaxPair(minFeature.Value, maxFeature.Value);
                minMaxPairs.Add(minMaxPair);
            }

            // With no children, the list is empty but the status is still successful.
            AttributeResult result = new AttributeResult(new ConfigurationStatus(), minMaxPairs, AttributeNameEnum.UnscaledMinMaxValues);

            return this.CreateMultipleResults(attributesSpecifier, result);
        }
    }
}
