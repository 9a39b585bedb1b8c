using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// An attribute resolver for the bit Help Attribute
    /// Inherits from the BitAttributeResolver class
    /// </summary>
    public class BitHelpResolver : BitAttrbuteResolver
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eddService">IEddService interface used to lookup part of the device description tree</param>
        /// <param name="errorHandlerLocator"> IAttributeValueErrorHandlerLocator  to handle errors</param>
        /// <param name="logger">ILogger interface used to log message</param>
        public BitHelpResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Method to determine if an attribute can be resolved from this resolver
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">The attribute identified DDI used to find the item</param>
        /// <param name="attributeName">The requested attribute</param>
        /// <returns>True if can be resolved, false if cannot be resolved</returns>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // The key must end in a Bit element, whose ItemId is matched later against each item's
            // key.
            if (ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.Bit)
            {
                return attributeName == AttributeNameEnum.Help;
            }

            return false;
        }

        /// <summary>
        /// Gets the help attribute of a bit
        /// </summary>
        /// <param name="attributesSpecifier">The specifier used to determine what attributes are wanted</param>
        /// <param name="context">An invocation context used to track relationships between client and server</param>
        /// <returns>An attribute result collection</returns>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // This cast is checked before any lookup, so a wrong identifier type throws instead of
            // returning a failed result.
            var ddAttributeAccessIdentifier = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;

            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentException(
                    "attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
            }

            object referenceValue = null;
            IEnumerable<EddServiceReference> eddServiceReferences;
            Status status;

            status = GetBitEnumeratedItems(attributesSpecifier, ddAttributeAccessIdentifier, out eddServiceReferences, context);

            if (status.IsSuccessful)
            {
                foreach (EddServiceReference eddServiceReference in eddServiceReferences)
                {
                    IFeature itemKeyFeature = eddServiceReference.LookUpFeature(FeatureType.Value);

                    // The first item whose key equals the bit's ItemId wins, and any later
                    // duplicates are ignored.
                    if (itemKeyFeature.IsDefined &&
                        ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemId == Convert.ToUInt32(itemKeyFeature.Value))
                    {
                        IFeature helpFeature = eddServiceReference.LookUpFeature(FeatureType.Help);

                        if (helpFeature.IsDefined)
                        {
                            referenceValue = helpFeature.Value;
                        }
                        else
                        {
                            // A missing help feature keeps the status successful, so the check
                            // after the loop turns it into UnableToLookupHelp.
                            status = new ConfigurationStatus(StatusCodes.CommonStatus.Success);
                        }

                        break;
                    }
                }

                // This also catches the case where no item matched the bit. Help that is defined
                // but holds null is reported the same way.
                if (status.IsSuccessful && referenceValue == null)
                {
                    status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnableToLookupHelp);
                    LogEntry logEntry = new LogEntry($"Unable to get help for {ddAttributeAccessIdentifier.GetAttributeAccessKeyAsString()}", TraceEventType.Error);
                    Logger.Log(logEntry);
                }
            }

            // The result is named after the first requested attribute, so an empty attribute list
            // makes First() throw.
            AttributeResult attributeResult = new AttributeResult(status, referenceValue, attributesSpecifier.Attributes.First().AttributeName);

            return CreateMultipleResults(attributesSpecifier, attributeResult);
        }
    }
}
