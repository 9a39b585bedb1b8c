/*
 * Resolves an attribute for an item reached through an attribute access key by combining the
 * item's own value with the values of the containers along its key. GetAttributes first reads the
 * first requested attribute for the target item. If that read succeeds and is true, it walks the
 * key's elements and repeats the query on each container-type element, stopping at the first
 * failure or false. For a Block element it first asks the list dynamic attributes resolver whether
 * the list index two key elements later falls below the list's element count. The result that ends
 * the walk is returned once for each requested attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Status = Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Attribute resolver that allows one attribute to determine the visibility of another attribute.
    /// This is necessary because these can currently only be set with dynamic attributes in EDDL.
    /// </summary>
    public class AggregateVisibilityResolver : AttributeResolver
    {
        /// <summary>
        /// Used only by IsListElementInserted, to read the Visibility result of the list item found
        /// at a Block key position.
        /// </summary>
        private readonly IListDynamicAttributesResolver _listDynamicAttributesResolver;

        /// <summary>
        /// Key elements of these types are queried in turn during the walk in GetAttributes; a
        /// Block element also gets the list bounds check first.
        /// </summary>
        private static readonly IEnumerable<ItemTypeEnum> IndirectVariableContainerTypes = new List<ItemTypeEnum> { ItemTypeEnum.Record, ItemTypeEnum.VariableList,
            ItemTypeEnum.Array, ItemTypeEnum.Collection, ItemTypeEnum.Variable, ItemTypeEnum.Block, ItemTypeEnum.BlockCharacteristic,
            ItemTypeEnum.ResponseCode, ItemTypeEnum.DeviceRevision, ItemTypeEnum.DD };

        public AggregateVisibilityResolver(IListDynamicAttributesResolver listDynamicAttributesResolver,
                                           IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator,
                                           ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
            _listDynamicAttributesResolver = listDynamicAttributesResolver;
        }

        /// <summary>
        /// Returns the same result instance count times, one slot per requested attribute; a count
        /// of zero gives an empty list.
        /// </summary>
        private IEnumerable<AttributeResult> MakeAttributeResults(AttributeResult result, int count)
        {
            List<AttributeResult> results = new List<AttributeResult>();
            for (int i = 0; i < count; ++i)
            {
                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Gets the value of the first attribute of the attribute specifier for the target item it specifies.
        /// </summary>
        private AttributeResult GetAttribute(EddAttributesSpecifier attributesSpecifier)
        {
            AttributeResult result = null;

            // A null reply from the service becomes a NullResult status rather than an exception.
            var attributeResult = EddService.GetAttributes(attributesSpecifier);
            var attribute = attributesSpecifier.Attributes.First();

            if (attributeResult == null)
            {
                var nullStatus = new ConfigurationStatus(Status.StatusCodes.ConfigurationStatusCode.NullResult);
                return new AttributeResult(nullStatus, null, attribute.AttributeName);
            }

            // The reply is materialised once so that FirstOrDefault does not enumerate a lazy
            // sequence again.
            var listResult = attributeResult as IList<AttributeResult> ?? attributeResult.ToList();

            // Only a result whose name matches the first attribute counts; if none matches, the
            // caller gets AttributeUnsupported with a null value.
            result = listResult.FirstOrDefault(rslt => rslt.AttributeName == attribute.AttributeName);

            if (result == null)
            {
                var status = new ConfigurationStatus(Status.StatusCodes.ConfigurationStatusCode.AttributeUnsupported);
                result = new AttributeResult(status, null, attribute.AttributeName);
            }

            return result;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            AttributeResult result = null;
            int count = 0;

            if (attributesSpecifier.DdItemReferenceIdentifier is IDdAttributeAccessIdentifier identifier)
            {
                if (!attributesSpecifier.Attributes.Any())
                {
                    throw new ArgumentException("attributesSpecifier does not contain any attributes");
                }

                // The raw result passes through the base class's error handler before its status
                // is tested.
                result = HandleAttributeResultError(GetAttribute(attributesSpecifier));
                count = attributesSpecifier.Attributes.Count();

                // Convert.ToBoolean of a null value gives false, so a successful result with no
                // value also skips the container walk.
                if (result.Status.IsSuccessful && Convert.ToBoolean(result.Value))
                {
                    // Only the first attribute is passed on to the containers, so every requested
                    // slot ends up carrying that attribute's outcome.
                    var newAttributeSpecifiers = new List<AttributeSpecifier> { attributesSpecifier.Attributes.First() };

                    var refIdBuilder = new ReferenceIdentifierBuilder();
                    // keyIndex counts every key element, not only containers, so that it stays a
                    // true position in KeyElements for IsListElementInserted.
                    var keyIndex = 0;

                    foreach (var referenceIdentifierElement in identifier.AttributeAccessKey.KeyElements)
                    {
                        if (IndirectVariableContainerTypes.Contains(referenceIdentifierElement.ItemType))
                        {
                            // Only Block elements get the bounds check; when it fails, the out
                            // result already holds the reason (null reply, unsupported, out of
                            // range or the list's error status).
                            if (referenceIdentifierElement.ItemType == ItemTypeEnum.Block &&
                                !IsListElementInserted(attributesSpecifier, keyIndex, out result, context))
                            {
                                return MakeAttributeResults(result, count);
                            }

                            // The container reference is built from the original identifier plus
                            // this element's item type and id.
                            var specifier = new EddAttributesSpecifier(
                                (DdItemReferenceIdentifier)refIdBuilder.CreateNonValueAppendedReferenceIdentifier(
                                    attributesSpecifier.DdItemReferenceIdentifier,
                                    referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId),
                                newAttributeSpecifiers, context);

                            // Get the value message from the edd service.
                            result = HandleAttributeResultError(GetAttribute(specifier));

                            // The first container that fails or reads false decides the answer for
                            // the whole item.
                            if (!result.Status.IsSuccessful || !Convert.ToBoolean(result.Value))
                            {
                                return MakeAttributeResults(result, count);
                            }
                        }
                        keyIndex++;
                    }
                    // Here result comes from the last container checked, or from the target itself
                    // if no key element was a container type.
                    return MakeAttributeResults(result, count);
                }
                // Reached when the target's own read failed or was false; that result is returned
                // unchanged.
                return MakeAttributeResults(result, count);
            }

            // Any identifier that does not implement IDdAttributeAccessIdentifier is rejected
            // before the attribute list is checked.
            throw new ArgumentException("attributesSpecifier is not an IDdAttributeAccessIdentifier");
        }

        private bool IsListElementInserted(EddAttributesSpecifier attributesSpecifier, int keyElementIndex, out AttributeResult result, CallHandleContext context)
        {
            // The cast relies on GetAttributes having already matched this identifier to the
            // interface.
            var identifier = (IDdAttributeAccessIdentifier)attributesSpecifier.DdItemReferenceIdentifier;
            var key = identifier.AttributeAccessKey;
            var attribute = attributesSpecifier.Attributes.First();

            // The list index is taken from two positions after the Block element. For example,
            // with a Block at index 1, a three-element key has no index element (3 <= 3), so the
            // result is true with no lookup.
            if (key.KeyElements.Count() <= keyElementIndex + 2)
            {
                // there is no list element key after this one
                result = null;
                return true;
            }

            var keyElement = key.KeyElements.ElementAt(keyElementIndex);

            // The Visibility attribute is queried on the list item at the Block's key position.
            var attributesSpec = new EddAttributesSpecifier((DdItemReferenceIdentifier)(new ReferenceIdentifierBuilder()).CreateNonValueAppendedReferenceIdentifier(attributesSpecifier.DdItemReferenceIdentifier,
                keyElement.ItemType, keyElement.ItemId), new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Visibility) }, context);

            var isVisibleResults = _listDynamicAttributesResolver.GetAttributes(attributesSpec, context);
            if (isVisibleResults == null)
            {
                var nullStatus = new ConfigurationStatus(Status.StatusCodes.ConfigurationStatusCode.NullResult);
                result = new AttributeResult(nullStatus, null, attribute.AttributeName);
                return false;
            }

            var listResults = isVisibleResults as IList<AttributeResult> ?? isVisibleResults.ToList();
            result = listResults.FirstOrDefault(rslt => rslt.AttributeName == AttributeNameEnum.Visibility);
            if (result == null)
            {
                var status = new ConfigurationStatus(Status.StatusCodes.ConfigurationStatusCode.AttributeUnsupported);
                result = new AttributeResult(status, null, attribute.AttributeName);
                return false;
            }

            if (result.Status.IsSuccessful)
            {
                // The Visibility value is unboxed as a uint element count, so any other boxed type
                // throws InvalidCastException.
                var elementCount = (uint)result.Value;
                var nextKeyElement = key.KeyElements.ElementAt(keyElementIndex + 2);
                // For example, with an element count of 4, ItemId 2 lies inside the list and
                // ItemId 4 does not.
                if (nextKeyElement.ItemId < elementCount)
                {
                    // the element lies within the list
                    result = null;
                    return true;
                }

                // An out-of-range index gives a result with a default status and Value false,
                // which makes GetAttributes stop and report false.
                var statusIsVisible = new ConfigurationStatus();
                result = new AttributeResult(statusIsVisible, false, attribute.AttributeName);
                return false;
            }

            // A failed list lookup keeps its status but drops the value and takes the requested
            // attribute's name.
            result = new AttributeResult(result.Status, null, attribute.AttributeName);
            return false;
        }

        /// <summary>
        /// Determines if the current instance of <see cref="AttributeResolver"/> can
        /// resolve the <see cref="IDdAttributeAccessIdentifier"/> provided.
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">Instance of <see cref="IDdAttributeAccessIdentifier"/>.</param>
        /// <returns>
        /// Boolean value indicating if the current instance of <see cref="AttributeResolver"/> can
        /// resolve the provided instance of <see cref="IDdAttributeAccessIdentifier"/>.
        /// </returns>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            bool result;

            switch (ddAttributeAccessIdentifier)
            {
                // A null identifier is rejected outright rather than answered with false.
                case null:
                    throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));

                default:
                    // Only indirect references asking for Visibility are claimed by this
                    // resolver.
                    result = !IsDirectVariableReferenceId(ddAttributeAccessIdentifier);
                    result &= attributeName == AttributeNameEnum.Visibility;
                    break;
            }
            return result;
        }
    }
}
