/*
 * Gives bit attribute resolvers one shared lookup. It turns an attribute access key into a key for
 * the item's bit-sequence children by swapping the final key element, then asks the EDD service
 * for those children. The outcome comes back as a status, and the children come back through an
 * out parameter. Derived resolvers then search the returned references themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public abstract class BitAttrbuteResolver : AttributeResolver
    {
        protected BitAttrbuteResolver(
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// The get bit enumerated items for bit enumerated items.
        /// </summary>
        /// <param name="attributesSpecifier">
        /// The attributes specifier.
        /// </param>
        /// <param name="ddAttributeAccessIdentifier">
        /// The DDAttributeAccessIdentifier for attributes.
        /// </param>
        /// <param name="eddServiceReferences">
        /// The EDD service references for bit enumerated items.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <returns>
        /// Returns the Status of GetBitEnumeratedItems.
        /// </returns>
        protected Status GetBitEnumeratedItems(
            EddAttributesSpecifier attributesSpecifier,
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            out IEnumerable<EddServiceReference> eddServiceReferences,
            CallHandleContext context)
        {
            Status status = null;
            IEnumerable<EddServiceReference> eddServiceReferenceElements = null;
            
            try
            {
                // Counts the key elements to find the index of the last one; an empty key gives 0,
                // so the index -1 below throws ArgumentOutOfRangeException, which is not caught
                // here.
                var nextLastOrder =
                    ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Count();
                var elements = new List<ReferenceIdentifierElement>();
                elements.AddRange(ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements);
                // Copies the key into a new list and replaces only its last element, so the
                // caller's key is left as it was; for a key A, B, C the new key is A, B, then a
                // BitSequenceSpecifier element with id 0.
                elements[nextLastOrder - 1] = new ReferenceIdentifierElement(
                    ItemTypeEnum.BitSequenceSpecifier,
                    0u);
                var nextAttributeAccessKey = new CompoundKey(elements);
                var nextEddChildSpecifier = new EddChildrenSpecifier(
                    new AttributeKeywordReferenceIdentifier(
                        ItemTypeEnum.BitSequenceSpecifier,
                        nextAttributeAccessKey), context);
                // The children of that bit-sequence key are the references the caller searches;
                // any exception from this call other than ObjectDisposedException reaches the
                // caller.
                eddServiceReferenceElements = EddService.GetChildren(nextEddChildSpecifier);
                status = new ConfigurationStatus();
                // A null answer from the service becomes AssertionFailed, while an empty sequence
                // keeps the default status.
                if (eddServiceReferenceElements == null)
                {
                    status = new ConfigurationStatus(ConfigurationStatusCode.AssertionFailed);
                }

                eddServiceReferences = eddServiceReferenceElements;
            }
            catch (ObjectDisposedException)
            {
                // A disposed service yields a status instead of an exception, and the out
                // parameter is set to null here so it is assigned on every return path.
                status = new ConfigurationStatus(CommonStatus.AccessToResourceDisposedException);
                eddServiceReferences = null;
            }

            return status;
        }
    }
}
