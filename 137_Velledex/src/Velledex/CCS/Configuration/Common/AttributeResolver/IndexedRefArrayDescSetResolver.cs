/*
 * Builds the indexed reference array description set for a variable item. GetAttributes first asks
 * the EDD service for that variable's NumberOfElements and turns the count into a two-element
 * compound key. It then asks the service for the children under that key. Each child's index,
 * symbol name and description become one IndexedReferenceArrayDescription, and the list goes back
 * through the base class's CreateMultipleResults. A disposed service yields one result with an
 * ObjectDisposedException status instead of an exception.
 */
using System;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class IndexedRefArrayDescSetResolver
      : AttributeResolver
    {
        public IndexedRefArrayDescSetResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Matches on the attribute name only; the identifier argument is not inspected.
            return attributeName == AttributeNameEnum.IndexedReferenceArrayDescriptionSet;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            DdItemReferenceIdentifier ddId = attributesSpecifier.DdItemReferenceIdentifier;
            // Both checks run before the try block, so their ArgumentExceptions reach the caller
            // instead of becoming a status result.
            if (ddId == null)
            {
                throw new ArgumentException($"{nameof(attributesSpecifier)}.{nameof(attributesSpecifier.DdItemReferenceIdentifier)} is not an {nameof(IDdAttributeAccessIdentifier)}");
            }

            if (ddId.ResolvedItemType != ItemTypeEnum.Variable)
            {
                throw new ArgumentException(
                    $"{nameof(attributesSpecifier)}.{nameof(attributesSpecifier.DdItemReferenceIdentifier)} is not a {nameof(ItemTypeEnum.Variable)}");
            }

            try
            {
                var attributeSpecifiers = new List<AttributeSpecifier>();
                // Only NumberOfElements is requested, with the same identifier and call context,
                // and its value drives the child lookup below.
                var numItemsSpecifier = new AttributeSpecifier(AttributeNameEnum.NumberOfElements);
                attributeSpecifiers.Add(numItemsSpecifier);
                EddAttributesSpecifier childAttributesSpecifier = new EddAttributesSpecifier(ddId, attributeSpecifiers, context);
                var sizeAttributeResult = EddService.GetAttributes(childAttributesSpecifier).ToList();
                // The last returned value is the element count, so a count of 8 gives the key
                // Array 8 followed by Member 0. An empty result makes Last throw
                // InvalidOperationException, which the catch below does not handle.
                var compoundKeyElements = new List<ReferenceIdentifierElement>
                                          {
                                              new ReferenceIdentifierElement(ItemTypeEnum.Array, Convert.ToUInt32(sizeAttributeResult.Last().Value)),
                                              new ReferenceIdentifierElement(ItemTypeEnum.Member, 0)
                                          };
                CompoundKey compoundKey = new CompoundKey(compoundKeyElements);
                EddChildrenSpecifier childrenSpecifier = new EddChildrenSpecifier(
                    new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Member, compoundKey), context);
                IEnumerable<EddServiceReference> descObjects = EddService.GetChildren(childrenSpecifier);
                IList<IndexedReferenceArrayDescription> descriptions = new List<IndexedReferenceArrayDescription>();
                foreach (var descObject in descObjects)
                {
                    var index = descObject.LookUpFeature(FeatureType.Index);
                    var nameFeature = descObject.LookUpFeature(FeatureType.SymbolName);
                    var descFeature = descObject.LookUpFeature(FeatureType.Description);

                    // Undefined or null name and description features fall back to empty strings,
                    // so every child still yields an entry.
                    String name = (nameFeature.IsDefined && nameFeature.Value != null) ? nameFeature.Value.ToString() : "";

                    string desc = (descFeature.IsDefined && descFeature.Value != null) ? descFeature.Value.ToString() : "";

                    // Unlike name and description, the index value is used as is, and
                    // Convert.ToUInt32 maps a null value to 0.
                    descriptions.Add(new IndexedReferenceArrayDescription(Convert.ToUInt32(index.Value), name, desc));
                }

                // Success carries a default ConfigurationStatus, and the list keeps the order in
                // which GetChildren returned the children.
                var result = new AttributeResult(new ConfigurationStatus(), descriptions, AttributeNameEnum.IndexedReferenceArrayDescriptionSet);

                return CreateMultipleResults(attributesSpecifier, result);
            }
            catch (ObjectDisposedException)
            {
                // The value is null here, and the single result is built directly rather than
                // through CreateMultipleResults.
                var result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposedException), null, AttributeNameEnum.IndexedReferenceArrayDescriptionSet);

                return new List<AttributeResult> { result };
            }
        }
    }
}
