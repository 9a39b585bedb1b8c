namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Fdi.Core;
    using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
    using Velledex.CCS.Configuration.Constants;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;

    #endregion

    /// <summary>
    ///     AttributeResolver to resolve the BitEnumerated information.
    /// </summary>
    /// <remarks>
    ///     The label of a bit item is obtained from the child item whose symbol number
    ///     matches the item id of the given bit item identifier.
    /// </remarks>
    public class BitLabelResolver : BitAttrbuteResolver
    {
        /// <summary>
        ///     Parameterized constructor for BitEnumitem attribute resolver.
        /// </summary>
        public BitLabelResolver(
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger) : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        ///     Determines of the AttributeName and IDdAttributeAccessIdentifier for a given
        ///     AttributeSpecifier is supported by the resolver.
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">is the IDdAttributeAccessIdentifier for a given <code>AttributeSpecifier</code></param>
        /// <param name="attributeName">is the <code>AttributeName</code> of a given <code>AttributeSpecifier</code></param>
        /// <returns>True - If resolver supports both the IDdAttributeAccessIdentifier and AttributeName; False - Otherwise</returns>
        public override bool CanResolve(
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            AttributeNameEnum attributeName)
        {
            // Only bit items reached through an item reference are handled, and only for the bit
            // label attribute. An empty key element list makes Last() throw rather than return
            // false.
            return ddAttributeAccessIdentifier.AttributeAccessKey
                       .KeyElements.Last()
                       .ItemType == ItemTypeEnum.ItemRef &&
                   attributeName == AttributeNameEnum.Label;
        }

        /// <summary>
        ///     Gets label string for a given BitItem identifier.
        /// </summary>
        /// <param name="attributesSpecifier">
        /// Resolver will get the DD item reference identifier and attribute name information through
        /// <code>attributesSpecifier</code>
        ///  It is used to obtain all bit items for a given parent bit enumerated and compare their symbol numbers
        /// to find the label for the given bit item.
        /// </param>
        /// <param name="context">
        /// <code>CallHandleContext context</code> of the call.
        /// </param>
        /// <returns>
        /// A list of <code>AttributeResult</code> holding the label of the given bit item.
        /// </returns>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // The identifier must also carry an attribute access key, because its last key
            // element's item id is the symbol number searched for below.
            var bitItemIdentifier = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;

            if (bitItemIdentifier == null)
            {
                throw new ArgumentException("attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
            }

            AttributeResult finalResult;
            object attributeValue = null;
            Status status;
            IEnumerable<EddServiceReference> bitEnumeratedItems;

            // This fills bitEnumeratedItems with the sibling bit items of the parent bit
            // enumerated. On failure, that status is passed on unchanged with a null value.
            status = GetBitEnumeratedItems(attributesSpecifier, bitItemIdentifier, out bitEnumeratedItems, context);

            if (!status.IsSuccessful)
            {
                // A result is still built for the first requested attribute name, so callers
                // always get results rather than an exception.
                return CreateMultipleResults(attributesSpecifier,
                    new AttributeResult(status, attributeValue, attributesSpecifier.Attributes.First().AttributeName));
            }

            // The enumerator is disposed by the using block even when the loop returns early from
            // inside.
            using (var enumeratedItems = bitEnumeratedItems.GetEnumerator())
            {
                while (enumeratedItems.MoveNext())
                {
                    var item = enumeratedItems.Current;
                    var symbolNumberFeature = item.LookUpFeature(FeatureType.Value);

                    // Items without a symbol number are skipped. Convert.ToUInt32 throws if a
                    // defined value is negative or not numeric.
                    if (symbolNumberFeature.IsDefined
                        && Convert.ToUInt32(symbolNumberFeature.Value) == bitItemIdentifier.AttributeAccessKey.KeyElements.Last().ItemId)
                    {
                        var labelFeature = item.LookUpFeature(FeatureType.Description);

                        // A matching item without a label ends the search straight away with
                        // DataElementNotDefined. Later items are not looked at.
                        if (!labelFeature.IsDefined)
                        {
                            status = new ConfigurationStatus(StatusCodes.CommonStatus.DataElementNotDefined);
                            return CreateMultipleResults(attributesSpecifier,
                            new AttributeResult(status, attributeValue, attributesSpecifier.Attributes.First().AttributeName));
                        }

                        // The first match wins, so duplicate symbol numbers resolve to the
                        // earliest item in enumeration order.
                        attributeValue = labelFeature.Value;
                        break;
                    }
                } // end of while loop
            }

            // Reaching here with success and no value means no item matched, for example when the
            // list is empty. That is reported as a bit string failure and logged.
            if (status.IsSuccessful && attributeValue == null)
            {
                status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BitStringRequestFailure);
                var logEntry = new LogEntry($"Unable to get label for {bitItemIdentifier.GetAttributeAccessKeyAsString()}", TraceEventType.Error);
                Logger.Log(logEntry);
            }

            // The label, or the failing status, is keyed to the first attribute name in the
            // specifier.
            finalResult = new AttributeResult(status, attributeValue, attributesSpecifier.Attributes.First().AttributeName);

            return CreateMultipleResults(attributesSpecifier, finalResult);
        }
    }
}
