/*
 * Resolves the IndexedItemType attribute for Variable items. It reads the item's Label attribute,
 * treats the last returned value as a numeric item id, looks that item up relative to the same
 * reference and reports the lookup's resolved item type. Unlike the name resolver, only a disposed
 * session is converted to a status; argument errors and other lookup failures reach the caller as
 * exceptions.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using System.Linq;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// IndexedItemTypeResolver
    /// </summary>
    public class IndexedItemTypeResolver : AttributeResolver
    {
        public IndexedItemTypeResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, Velledex.CCS.Common.Logging.Interfaces.ILogger logger) : base(eddService, errorHandlerLocator, logger) { }

        /// <summary>
        /// Can resolve.
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">dd attribute access identifier</param>
        /// <param name="attributeName">attribute name</param>
        /// <returns>bool</returns>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Selection depends only on the attribute name.
            return attributeName == AttributeNameEnum.IndexedItemType;
        }

        /// <summary>
        /// Get attributes
        /// </summary>
        /// <param name="attributesSpecifier">attribute specifier</param>
        /// <param name="context">call handle context</param>
        /// <returns>attribute resuts</returns>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            DdItemReferenceIdentifier parentItem;
            parentItem = attributesSpecifier.DdItemReferenceIdentifier;

            if (parentItem == null)
            {
                throw new ArgumentException("attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
            }

            // Non-Variable items are rejected with an exception rather than an empty or NotFound
            // result.
            if (parentItem.ResolvedItemType != ItemTypeEnum.Variable)
            {
                throw new ArgumentException("attributesSpecifier.DdItemReferenceIdentifier is not a Variable");
            }

            IEnumerable<AttributeResult> labelResult;
            try
            {
                var typeAttributes = new List<AttributeSpecifier>();
                var typeSpecifier = new AttributeSpecifier(AttributeNameEnum.Label);
                typeAttributes.Add(typeSpecifier);
                var typeAttributesSpecifier = new EddAttributesSpecifier(parentItem, typeAttributes, context);
                // ToList enumerates the Label results once, before Last is taken from them.
                labelResult = EddService.GetAttributes(typeAttributesSpecifier).ToList();

                // The last Label value, not the first, is converted to a uint id. An empty result
                // makes Last throw InvalidOperationException, which this method does not catch.
                // The id is resolved against the original reference, and the ResolvedItemType of
                // the lookup becomes the attribute value.
                var typeId = EddService.GetItemById(attributesSpecifier.DdItemReferenceIdentifier, Convert.ToUInt32(labelResult.Last().Value), context).EddServiceReferenceIdentifier.ResolvedItemType;

                var result = new AttributeResult(new ConfigurationStatus(), typeId, AttributeNameEnum.IndexedItemType);
                // The specifier and this single result are passed to CreateMultipleResults to
                // build the returned sequence.
                return CreateMultipleResults(attributesSpecifier, result);
            }
            catch (ObjectDisposedException)
            {
                // A disposed session yields one SessionClosed result with a null value.
                var result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.SessionClosed), null, AttributeNameEnum.IndexedItemType);
                return new List<AttributeResult>{result};
            }
        }
    }
}
