/*
 * Resolves the Validity attribute for an item reached through an attribute access key. It combines
 * the EDD service's validity for the item itself with the validity of each container along the
 * key. GetAttributes queries the item first, then walks the key elements in order, building a
 * reference to each container type and querying it again, and stops at the first failed or false
 * result. A List element is first checked against the list's dynamic attributes, so an element
 * beyond the list's reported bound ends the walk with a successful false. Whatever result ends the
 * walk is copied once per requested attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Events;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class AggregateValidityResolver : AttributeResolver
    {
        /// <summary>
        /// Used as the diagnostic collector key and passed into each recorded
        /// GetEddAttributesEvent.
        /// </summary>
        private readonly SystemId _sId;

        private readonly IListDynamicAttributesResolver _listDynamicAttributesResolver;

        /// <summary>
        /// Key element types that get their own validity query during the walk in GetAttributes; an
        /// element of any other type is skipped but still advances the key index.
        /// </summary>
        private static readonly IEnumerable<ItemTypeEnum> IndirectVariableContainerTypes = new List<ItemTypeEnum>
        {
            ItemTypeEnum.VariableEntry,
            ItemTypeEnum.Record,
            ItemTypeEnum.Array,
            ItemTypeEnum.Collection,
            ItemTypeEnum.Command,
            ItemTypeEnum.List,
            ItemTypeEnum.File,
            ItemTypeEnum.BlockA,
            ItemTypeEnum.BlockB,
            ItemTypeEnum.BlockC
        };

        public AggregateValidityResolver(
            SystemId sId,
            IListDynamicAttributesResolver listDynamicAttributesResolver,
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
            _sId = sId;
            _listDynamicAttributesResolver = listDynamicAttributesResolver;
        }

        /// <summary>
        /// Adds the same result instance count times, giving one entry per requested attribute;
        /// e.g. three requested attributes and a false validity give three references to that one
        /// result, and a count of zero gives an empty list.
        /// </summary>
        private IEnumerable<AttributeResult> MakeAttributeResults(AttributeResult result, int count)
        {
            var resultList = new List<AttributeResult>();
            for (var i = 0; i < count; i++)
            {
                resultList.Add(result);
            }

            return resultList;
        }

        /// <summary>
        /// Returns the EDD entry whose name matches the first requested attribute. A null reply
        /// maps to DataNotAvailable and no matching entry maps to StatusNotAvailable, both named
        /// after that first attribute; an ObjectDisposedException maps to ServerNotConnected named
        /// Validity.
        /// </summary>
        private AttributeResult GetAttribute(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException("attributesSpecifier");
            }

            AttributeResult result;
            try
            {
                // Call in to EDD API to get the aggregate validity status
                var latencyItem = new LatencyItem();
                latencyItem.Start();
                // The GUID makes the tag unique per call; the diagnostic event is built before the
                // Pop, so it is given the context while this tag is still on it.
                context.Context.Push(string.Format("AggregateValidity:GetAttribute:{0}", Guid.NewGuid()));
                var attributes = EddService.GetAttributes(attributesSpecifier);
                // The latency measured covers only the EDD service call.
                latencyItem.Stop();

                var eddEvent = new GetEddAttributesEvent(attributesSpecifier, _sId, context.Context, latencyItem);
                DiagnosticCollector.StaticRecord(_sId.ToString(), eddEvent);

                context.Context.Pop();

                // Get first attribute from the list - only the first one is used for obtaining attribute name for all returned responses
                var attribute = attributesSpecifier.Attributes.First();

                if (attributes == null)
                {
                    return new AttributeResult(
                        new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DataNotAvailable),
                        null,
                        attribute.AttributeName);
                }

                // In reality only returns one attribute result so use FirstOrDefault
                var returnedAttribute = attributes.ToList().FirstOrDefault(rslt => rslt.AttributeName == attribute.AttributeName);

                // Handle null responses (yup that can happen)
                if (returnedAttribute == null)
                {
                    result = new AttributeResult(
                        new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.StatusNotAvailable),
                        null,
                        attribute.AttributeName);
                }
                else
                {
                    result = returnedAttribute;
                }
            }
            catch (ObjectDisposedException)
            {
                result = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ServerNotConnected), null, AttributeNameEnum.Validity);
            }

            return result;
        }

        /// <summary>
        /// Requires an attribute access identifier and at least one attribute; otherwise it throws
        /// ArgumentException before any EDD call is made.
        /// </summary>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // See in attributesSpecifier is a IDdAttributeAccessIdentifier
            var attributeIdentifier = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;

            // Exception if its not an attribute access
            if (attributeIdentifier == null)
            {
                throw new ArgumentException("attributesSpecifier is not an IDdAttributeAccessIdentifier");
            }

            // Exception if there are no attributes
            if (!attributesSpecifier.Attributes.Any())
            {
                throw new ArgumentException("attributesSpecifier does not contain any attributes");
            }

            // Get the aggregate validity of the referenced item itself first
            var result = HandleAttributeResultError(GetAttribute(attributesSpecifier, context));
            // Every return path repeats its single result this many times, whatever the attributes
            // actually asked for.
            var attributeCount = attributesSpecifier.Attributes.Count();
            // Convert.ToBoolean returns false for a null value, so a successful result that
            // carries no value also stops here as invalid.
            if (!result.Status.IsSuccessful || !Convert.ToBoolean(result.Value))
            {
                return MakeAttributeResults(result, attributeCount);
            }

            // The item is valid as a whole, so check each containing item along the access key as well
            var attributes = new List<AttributeSpecifier>
            {
                attributesSpecifier.Attributes.First()
            };
            var builder = new ReferenceIdentifierBuilder();
            // Counts every element, container or not, so it always equals the current element's
            // position in KeyElements; IsListElementInserted relies on this for its ElementAt
            // lookups.
            var keyElementIndex = 0;
            using (var elements = attributeIdentifier.AttributeAccessKey.KeyElements.GetEnumerator())
            {
                while (elements.MoveNext())
                {
                    var element = elements.Current;
                    if (!IndirectVariableContainerTypes.Contains(element.ItemType))
                    {
                        keyElementIndex++;
                        continue;
                    }

                    // When the list check passes, result comes back null but is overwritten by the
                    // container query below.
                    if (element.ItemType == ItemTypeEnum.List &&
                        !IsListElementInserted(attributesSpecifier, keyElementIndex, out result, context))
                    {
                        // List element not available so no aggregate validity for it
                        return MakeAttributeResults(result, attributeCount);
                    }

                    // The container reference is the original reference with this element's type
                    // and id appended, and the query carries only the first requested attribute.
                    var ddItemSpec = new EddAttributesSpecifier((DdItemReferenceIdentifier)builder.CreateNonValueAppendedReferenceIdentifier(attributesSpecifier.DdItemReferenceIdentifier, element.ItemType, element.ItemId), attributes, context);
                    result = HandleAttributeResultError(GetAttribute(ddItemSpec, context));

                    if (!result.Status.IsSuccessful || !Convert.ToBoolean(result.Value))
                    {
                        return MakeAttributeResults(result, attributeCount);
                    }

                    // Moves the index past this container element before the next element is read.
                    keyElementIndex++;
                }
            }

            // If the key holds no container elements, this is still the item's own successful
            // result from the first query.
            return MakeAttributeResults(result, attributeCount);
        }

        /// <summary>
        /// Decides whether the element addressed two positions after the list in the key lies
        /// within the list's reported bound. On true, result is null; on false, result holds the
        /// reason, either an error status or a successful false, named after the first requested
        /// attribute.
        /// </summary>
        private bool IsListElementInserted(
            EddAttributesSpecifier attributesSpecifier,
            int keyElementIndex,
            out AttributeResult result,
            CallHandleContext context)
        {
            var attribute = attributesSpecifier.Attributes.First();
            var addIdentifier = (IDdAttributeAccessIdentifier)attributesSpecifier.DdItemReferenceIdentifier;
            var attrKey = addIdentifier.AttributeAccessKey;
            // With nothing two positions past the list there is no element to test, so it counts
            // as inserted; e.g. a list at index 1 in a three-element key gives 3 <= 3.
            if (attrKey.KeyElements.Count() <= keyElementIndex + 2)
            {
                result = null;
                return true;
            }

            var listElement = attrKey.KeyElements.ElementAt(keyElementIndex);
            var attrList = new List<AttributeSpecifier>
            {
                new AttributeSpecifier(AttributeNameEnum.Validity)
            };
            var builder = new ReferenceIdentifierBuilder();
            var attributeSpecifier = new EddAttributesSpecifier(
                (DdItemReferenceIdentifier)builder.CreateNonValueAppendedReferenceIdentifier(
                    attributesSpecifier.DdItemReferenceIdentifier, listElement.ItemType, listElement.ItemId),
                attrList,
                context);

            // Asks the list resolver for Validity on the list itself, not on the element.
            var items = _listDynamicAttributesResolver.GetAttributes(attributeSpecifier, context);
            if (items == null)
            {
                var notAvailableStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DataNotAvailable);
                result = new AttributeResult(notAvailableStatus, null, attribute.AttributeName);
                return false;
            }

            var itemList = items.ToList();

            // Only the Validity entry is used; any other entries returned are ignored.
            result = itemList.FirstOrDefault(rslt => rslt.AttributeName == AttributeNameEnum.Validity);
            if (result == null)
            {
                var configurationStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.StatusNotAvailable);
                result = new AttributeResult(configurationStatus, null, attribute.AttributeName);
                return false;
            }

            // Keeps the list's failure status but renames the result to the requested attribute.
            if (!result.Status.IsSuccessful)
            {
                result = new AttributeResult(result.Status, null, attribute.AttributeName);
                return false;
            }

            // The list's Validity value is read as a uint bound; e.g. a value of 3 makes element
            // ids 0 to 2 inserted, while id 3 falls through to the false result.
            var id = (uint)result.Value;
            if (attrKey.KeyElements.ElementAt(keyElementIndex + 2).ItemId < id)
            {
                result = null;
                return true;
            }

            // A successful status with a false value makes GetAttributes report the item as
            // invalid rather than as an error.
            var successStatus = new ConfigurationStatus();
            result = new AttributeResult(successStatus, false, attribute.AttributeName);
            return false;
        }

        /// <summary>
        /// Claims only Validity requests, and only for identifiers the base class does not treat as
        /// direct variable references.
        /// </summary>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            bool result;
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException("ddAttributeAccessIdentifier");
            }

            result = attributeName == AttributeNameEnum.Validity && !IsDirectVariableReferenceId(ddAttributeAccessIdentifier);
            return result;
        }

    }
}
