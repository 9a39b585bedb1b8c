/*
 * Resolves the MinMaxValues attribute of a DD item into a list of scaled minimum/maximum pairs. It
 * extends the item's attribute access key with a MinMaxValues element and asks the EDD service for
 * that key's children. It reads each child's MinValue and MaxValue features and scales both values
 * through the injected scaling resolver. The pairs are then wrapped in one attribute result. A
 * disposed object anywhere in this work gives an empty result list rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class MinMaxValuesResolver : AttributeResolver
    {
        /// <summary>
        /// Converts each raw min and max value to its scaled form; the constructor guarantees it is
        /// never null.
        /// </summary>
        private readonly IScalingValueResolver _scalingValueResolver;

        public MinMaxValuesResolver(
            IEddService eddService, 
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger, 
            IScalingValueResolver scalingValueResolver) 
            : base(eddService, errorHandlerLocator, logger)
        {
            if (scalingValueResolver == null)
            {
                throw new ArgumentNullException(nameof(scalingValueResolver));
            }
            _scalingValueResolver = scalingValueResolver;
        }

        /// <summary>
        /// Matches on the attribute name alone, so the identifier's key is not inspected here.
        /// </summary>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            return attributeName == AttributeNameEnum.MinMaxValues;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // The `as` cast gives null when the identifier is of another type, which turns into an
            // ArgumentException instead of an InvalidCastException.
            var ddItemIdentifier = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (ddItemIdentifier == null)
            {
                throw new ArgumentException("attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
            }

            try
            {
                // Child of the ITEM_ARRAY component - i.e. relative subindex 0
                var keyElementList = new List<ReferenceIdentifierElement>();
                // The identifier's key elements are copied and this element is appended last, so a
                // key [A, B] becomes [A, B, (MinMaxValues, 0)].
                var relativeSubindexKeyElement = new ReferenceIdentifierElement(ItemTypeEnum.MinMaxValues, 0);
                keyElementList.AddRange(ddItemIdentifier.AttributeAccessKey.KeyElements);
                keyElementList.Add(relativeSubindexKeyElement);

                var compoundKey = new CompoundKey(keyElementList);

                var relativeItemIdentifier = new AttributeKeywordReferenceIdentifier(ItemTypeEnum.MinMaxValues, compoundKey);

                var childrenSpecifier = new EddChildrenSpecifier(relativeItemIdentifier, context);

                // The children are enumerated once by the loop below, and each child contributes
                // exactly one pair.
                var children = EddService.GetChildren(childrenSpecifier);

                var maxMinPairsList = new List<MinMaxPair>();
                foreach (var child in children)
                {
                    var childMinFeature = child.LookUpFeature(FeatureType.MinValue);
                    var childMaxFeature = child.LookUpFeature(FeatureType.MaxValue);

                    // A child with only one bound defined fails the whole call with InvalidData,
                    // discarding pairs already built; the disposed-object handler below does not
                    // catch this.
                    if (!(childMinFeature.IsDefined && childMaxFeature.IsDefined))
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidData), "MinMaxValue pair must be defined");
                    }

                    var minValue = childMinFeature.Value;
                    var maxValue = childMaxFeature.Value;

                    // Scaling is keyed on the MinMaxValues child identifier rather than the
                    // original item, and the same specifier serves both bounds.
                    var getValueSpecifier = new GetValueSpecifier(relativeItemIdentifier, null, context.Context);
                    var minimum = _scalingValueResolver.ToScaledValue(getValueSpecifier, context, minValue);
                    var maximum = _scalingValueResolver.ToScaledValue(getValueSpecifier, context, maxValue);

                    var minMaxPair = new MinMaxPair(minimum, maximum);
                    maxMinPairsList.Add(minMaxPair);
                }

                // No children yields a success result whose value is an empty list.
                var attributeResult = new AttributeResult(new ConfigurationStatus(), maxMinPairsList, AttributeNameEnum.MinMaxValues);
                return CreateMultipleResults(attributesSpecifier, attributeResult);
            }
            catch (ObjectDisposedException)
            {
                // Returns no results at all, unlike the units resolver, which reports
                // InvalidHandle in this case.
                return new List<AttributeResult>();
            }
        }
    }
}
