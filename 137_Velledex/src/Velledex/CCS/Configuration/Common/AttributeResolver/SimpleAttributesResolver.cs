/*
 * Answers attribute requests for EDD items by forwarding them to the EDD service and passing each
 * returned result through the base class's error handling. CanResolve accepts any attribute in the
 * non-aggregate list for any identifier, but accepts the aggregate ones (Validity, EVENT_OBJECT)
 * only when the base class reports a direct variable reference. For complex accessors,
 * GetAttributes answers VariableType locally as BitEnumerated and queries only the other
 * attributes. A disposed context turns the whole request into ItemNotFound results rather than an
 * exception.
 */
namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Fdi.Core;

    /// <inheritdoc />
    public class SimpleAttributesResolver : AttributeResolver
    {
        /// <summary>
        /// The supported non aggregate attributes.
        /// </summary>
        private static readonly List<AttributeNameEnum> SupportedNonAggregateAttributes = new List<AttributeNameEnum>
        {
            AttributeNameEnum.ScalingFactor,
            AttributeNameEnum.MinValue,
            AttributeNameEnum.MinValue,
            AttributeNameEnum.MaxValue,
            AttributeNameEnum.MaxValue,
            AttributeNameEnum.LOCKED,
            AttributeNameEnum.POST_FUNCTIONS,
            AttributeNameEnum.PROCESSVAR_DATAINDEX,
            AttributeNameEnum.OFFSET_VALUES,
            AttributeNameEnum.GRAPH_ANNOTATION,
            AttributeNameEnum.VariableType,
            AttributeNameEnum.Label,
            AttributeNameEnum.UNIT_RELATION,
            AttributeNameEnum.TIME_LENGTH,
            AttributeNameEnum.TIME_VALUE_ARRAY,
            AttributeNameEnum.DATE_FORMAT,
            AttributeNameEnum.NUMBER_FORMAT,
            AttributeNameEnum.EnumeratedItemSet,
            AttributeNameEnum.RESPONSE_CODES,
            AttributeNameEnum.MASK,
            AttributeNameEnum.STRING_ENCODING_FORMAT,
            AttributeNameEnum.EDIT_DISPLAY,
            AttributeNameEnum.Class,
            AttributeNameEnum.MenuStyle,
            AttributeNameEnum.Uuid
        };

        /// <summary>
        /// The aggregate attributes.
        /// </summary>
        private static readonly List<AttributeNameEnum> AggregateAttributes = new List<AttributeNameEnum>
        {
            AttributeNameEnum.Validity,
            AttributeNameEnum.EVENT_OBJECT
        };

        /// <inheritdoc />
        public SimpleAttributesResolver(IEddService           eddService,
                                        IAttributeValueErrorHandlerLocator errorHandlerLocator,
                                        ILogger               logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <inheritdoc />
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            // Non-aggregate attributes are accepted before the identifier kind is checked, so any
            // identifier passes for them.
            if (SupportedNonAggregateAttributes.Contains(attributeName))
            {
                return true;
            }

            // Aggregate attributes are only resolved for direct variable references
            if (!this.IsDirectVariableReferenceId(ddAttributeAccessIdentifier))
            {
                // Aggregate attributes requested through any other kind of identifier are
                // declined.
                return false;
            }

            return AggregateAttributes.Contains(attributeName);
        }

        /// <inheritdoc />
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            List<AttributeResult> results;

            try
            {
                List<AttributeSpecifier> remainingSpecifiers = new List<AttributeSpecifier>();
                List<AttributeResult> presetResults = new List<AttributeResult>();
                EddAttributesSpecifier querySpecifier;

                // Only complex accessors take the split path; every other item type sends the
                // caller's specifier to the EDD service unchanged.
                if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.COMPLEX_ACCESSOR)
                {
                    // The type is known without querying the EDD
                    foreach (AttributeSpecifier attributeSpecifier in attributesSpecifier.Attributes)
                    {
                        if (attributeSpecifier.AttributeName == AttributeNameEnum.VariableType)
                        {
                            // The preset result carries a default (successful) status and is not
                            // passed through error handling.
                            presetResults.Add(new AttributeResult(new ConfigurationStatus(), VariableTypeEnum.BitEnumerated, AttributeNameEnum.VariableType));
                        }
                        else
                        {
                            // Each forwarded specifier is rebuilt from the attribute name alone.
                            remainingSpecifiers.Add(new AttributeSpecifier(attributeSpecifier.AttributeName));
                        }
                    }

                    // The reduced specifier keeps the original item identifier but takes the
                    // context passed to this method.
                    querySpecifier = new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier, remainingSpecifiers, context);
                }
                else
                {
                    querySpecifier = attributesSpecifier;
                }

                // Handle errors to construct final result
                results = new List<AttributeResult>();

                // The EDD call is skipped when nothing is left to query, for example a
                // complex-accessor request for VariableType alone.
                if (querySpecifier.Attributes.Any())
                {
                    foreach (AttributeResult resolvedResult in this.EddService.GetAttributes(querySpecifier))
                    {
                        // Each EDD result goes through the base class's error handling before it
                        // is collected, so the handled result is what the caller sees.
                        AttributeResult result = this.HandleAttributeResultError(resolvedResult);
                        results.Add(result);
                    }
                }

                // Preset results are appended after the EDD results, so the output order can
                // differ from the request order. For example, a complex-accessor request for
                // [VariableType, Label] returns [Label, VariableType].
                results.AddRange(presetResults);
            }
            catch (ObjectDisposedException)
            {
                // Context disposed:
                // Return empty results with Eddstatus for each of the request
                results = new List<AttributeResult>();

                // The original specifier's list is used, so even a VariableType that would have
                // been preset gets an ItemNotFound result with a null value.
                foreach (AttributeSpecifier current in attributesSpecifier.Attributes)
                {
                    AttributeResult result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ItemNotFound), null, current.AttributeName);
                    results.Add(result);
                }
            }

            return results;
        }
    }
}
