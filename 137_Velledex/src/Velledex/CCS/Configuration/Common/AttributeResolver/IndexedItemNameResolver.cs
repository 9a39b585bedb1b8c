/*
 * Resolves the IndexedItemName attribute by chaining two EddService lookups. A Variable's Label
 * attribute value is read as a numeric id, and that id, optionally qualified by struct and
 * struct-member ids from the access key, keys an ItemType item. That item's Type feature becomes
 * the result text. Items that are not Variables get an empty-string success. Failures after the
 * null check become a status rather than an exception, so callers receive exactly one result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// IndexedItemNameResolver
    /// </summary>
    public class IndexedItemNameResolver : AttributeResolver
    {
        public IndexedItemNameResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger) { }

        /// <summary>
        /// Can resolve.
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">dd attribute access identifier</param>
        /// <param name="attributeName">attribute name</param>
        /// <returns>bool</returns>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Only the attribute name decides the match; the access identifier is not consulted.
            return attributeName == AttributeNameEnum.IndexedItemName;
        }

        /// <summary>
        /// Get attributes
        /// </summary>
        /// <param name="attributesSpecifier">attribute specifier</param>
        /// <param name="context">call handle context</param>
        /// <returns>attribute resuts</returns>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            AttributeResult attributeResult;

            if (attributesSpecifier == null)
            {
                // This check sits outside the try block, so a null specifier is the one case that
                // reaches the caller as an exception.
                throw new ArgumentNullException("attributesSpecifier");
            }

            ////If from Item Array
            try
            {
                AttributeResult[] labelResult;
                uint typeId;
                List<ReferenceIdentifierElement> compoundElements;

                // Only Variable items are resolved; every other item type falls to the default
                // branch.
                switch (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType)
                {
                    case ItemTypeEnum.Variable:
                        var labelSpecifier = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.Label) };
                        var labelAttributesSpecifier = new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier, labelSpecifier, context);
                        // A second EddService call fetches just the Label attribute for the same
                        // item, and the first result's value is used as the type id below.
                        labelResult = EddService.GetAttributes(labelAttributesSpecifier).ToArray();

                        // A missing, failed or null Label ends the case with NotFound through the
                        // break in the else branch, which skips building the key.
                        if (labelResult.Any() && labelResult[0].Status.IsSuccessful && labelResult[0].Value != null)
                        {
                            typeId = Convert.ToUInt32(labelResult[0].Value);
                            compoundElements = new List<ReferenceIdentifierElement>();
                        }
                        else
                        {
                            attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.NotFound), null, AttributeNameEnum.IndexedItemName);
                            break;
                        }

                        var ident = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;
                        if (ident == null)
                        {
                            // This throw is inside the try, so the general catch below turns it
                            // into a NotFound result instead of letting it escape.
                            throw new ArgumentException("attributesSpecifier.DdItemReferenceIdentifier is not an IDdAttributeAccessIdentifier");
                        }
                       
                        var oStruct = ident.AttributeAccessKey.KeyElements.FirstOrDefault(o => o.ItemType == ItemTypeEnum.DdStructRef);
                        var oStructMember = ident.AttributeAccessKey.KeyElements.FirstOrDefault(o => o.ItemType == ItemTypeEnum.DdStructMemberRef);

                        // Struct qualifiers are added only when both references are present; with
                        // only one, the key carries just the type id. Example: struct id 10,
                        // member id 3 and label 5 give [DdStructRef 10, DdStructMemberRef 3,
                        // ItemType 5], while without both the key is [ItemType 5].
                        if (oStruct != null && oStructMember != null)
                        {
                            compoundElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.DdStructRef, oStruct.ItemId));
                            compoundElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.DdStructMemberRef, oStructMember.ItemId));
                        }

                        compoundElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.ItemType, typeId));
                        var compoundKey = new CompoundKey(compoundElements);

                        // The compound key is looked up as an ItemType item and its Type feature
                        // is read. Any exception from the lookup or the feature access ends in
                        // NotFound through the general catch.
                        var typeFeature = EddService.GetItemById(new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.ItemType, compoundKey), context).LookUpFeature(FeatureType.Type);

                        // The feature value is converted with ToString, so on this path the result
                        // value is always text.
                        attributeResult = new AttributeResult(new ConfigurationStatus(), typeFeature.Value.ToString(), AttributeNameEnum.IndexedItemName);
                        break;
                    default:
                        // Non-Variable items succeed with an empty string rather than reporting
                        // NotFound.
                        attributeResult = new AttributeResult(new ConfigurationStatus(), "", AttributeNameEnum.IndexedItemName);
                        break;
                }
            }
            catch (ObjectDisposedException)
            {
                // A disposed object is reported as SessionClosed; C# requires this specific catch
                // to precede the general one.
                attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.SessionClosed), null, AttributeNameEnum.IndexedItemName);
            }
            catch (Exception)
            {
                // Any other failure becomes NotFound, including an unconvertible label value and
                // the ArgumentException raised above.
                attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.NotFound), null, AttributeNameEnum.IndexedItemName);
            }

            // Each path assigns attributeResult exactly once, so the list always holds a single
            // entry.
            return new List<AttributeResult> { attributeResult };
        }

    }
}
