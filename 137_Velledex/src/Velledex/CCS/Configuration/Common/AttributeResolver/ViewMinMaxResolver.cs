/*
 * Serves the ViewMax and ViewMin attributes of axis items by putting values set by callers over
 * the axis's own MaxValue and MinValue. SetAttribute checks that the item is an axis. It then asks
 * the axis min/max resolver for the matching limit to confirm the new value has the same runtime
 * type, and stores the value in a dictionary held by this instance. GetAttributes returns stored
 * values and sends every view attribute without a stored value to that same resolver as MaxValue
 * or MinValue, renaming the answers back. Stored values last only as long as this resolver
 * instance.
 */
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class ViewMinMaxResolver : WritableAttributeResolver
    {
        /// <summary>
        /// Keyed as "itemId.AttributeName", so item 42 with ViewMax gives "42.ViewMax". The
        /// workspace handle kept in each entry is not part of the key, so an entry for an item is
        /// found whatever workspace a later call names.
        /// </summary>
        private readonly Dictionary<string, ViewMinMaxValue> _axisViewDictionary;
        private readonly ICallContextManager _callContextManager;
        private readonly IAxisMinMaxResolver _axisMinMaxResolver;

        public ViewMinMaxResolver(IAxisMinMaxResolver axisMinMaxResolver, IEddService eddService,
            ICallContextManager callContextManager, IAttributeValueErrorHandlerLocator errorHandlerLocator, 
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
            _axisViewDictionary = new Dictionary<string, ViewMinMaxValue>();
            _callContextManager = callContextManager;
            _axisMinMaxResolver = axisMinMaxResolver;
        }

        /// <summary>
        /// Decides by attribute name alone. An item that is not an axis is rejected later by
        /// SetAttribute or GetAttributes with WrongItemType.
        /// </summary>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            return attributeName == AttributeNameEnum.ViewMax || attributeName == AttributeNameEnum.ViewMin;
        }

        /// <summary>
        /// Reports problems by throwing rather than by returning a status. It throws
        /// AttributeNotFound for any attribute other than ViewMax or ViewMin, and
        /// ValueAccessFailure when the axis resolver returns no entry for the mapped limit. It
        /// throws the resolver's own status when that entry failed, and DataTypeMismatch when the
        /// runtime types are not exactly equal, so a boxed int sent against a double limit is
        /// refused.
        /// </summary>
        private void VerifyDataType(SetAttributeSpecifier attributeSpecifier, CallHandleContext context)
        {
            IEnumerable<AttributeResult> results;
            AttributeResult result;
            AttributeNameEnum attribute;

            switch (attributeSpecifier.Attribute.AttributeName)
            {
                case AttributeNameEnum.ViewMax:
                    attribute = AttributeNameEnum.MaxValue;
                    break;
                case AttributeNameEnum.ViewMin:
                    attribute = AttributeNameEnum.MinValue;
                    break;
                default:
                    throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.AttributeNotFound));
            }

            // Both limits are requested, but only the one chosen by the switch above is inspected.
            var axisSpecifier = new EddAttributesSpecifier(attributeSpecifier.DdItemReferenceIdentifier, new List<AttributeSpecifier>()
            {
                new AttributeSpecifier(AttributeNameEnum.MaxValue),
                new AttributeSpecifier(AttributeNameEnum.MinValue)
            }, context);
            results = _axisMinMaxResolver.GetAttributes(axisSpecifier, context);

            if (results is List<AttributeResult> resultList)
            {
                result = resultList.FirstOrDefault(rslt => rslt.AttributeName == attribute);
            }
            else
            {
                result = results.FirstOrDefault(rslt => rslt.AttributeName == attribute);
            }

            if (result == null)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ValueAccessFailure), $"Failed to get {attribute}");
            }
            else if (!result.Status.IsSuccessful)
            {
                throw new StatusException(result.Status, $"Failed to get {attribute}");
            }
            else if (result.Value.GetType() != attributeSpecifier.Value.GetType())
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DataTypeMismatch), $"Expected <{result.Value.GetType()}> but received <{attributeSpecifier.Value.GetType()}>.");
            }
        }

        public override SetAttributeResult SetAttribute(SetAttributeSpecifier attributeSpecifier, CallHandleContext context)
        {
            ViewMinMaxValue newEntry;
            string key;
            uint itemId;
            
            if(attributeSpecifier.DdItemReferenceIdentifier.ResolvedItemType != ItemTypeEnum.Axis)
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.WrongItemType), "Axis item expected.");

            // Runs before anything is stored, so a rejected value leaves the dictionary unchanged.
            VerifyDataType(attributeSpecifier, context);

            // The last key element's item id identifies the axis. The cast and Last() throw if the
            // identifier is not an IdedNonValueItemReferenceIdentifier or has no key elements.
            itemId = ((IdedNonValueItemReferenceIdentifier)attributeSpecifier.DdItemReferenceIdentifier).AttributeAccessKey.KeyElements.Last().ItemId;
            key = $"{itemId}.{attributeSpecifier.Attribute.AttributeName}";
            newEntry = new ViewMinMaxValue(attributeSpecifier.WorkspaceHandle, attributeSpecifier.Value);

            // A repeated set for the same item and attribute replaces the earlier entry.
            if (!_axisViewDictionary.ContainsKey(key))
            {
                _axisViewDictionary.Add(key, null);
            }

            _axisViewDictionary[key] = newEntry;

            return new SetAttributeResult(new ConfigurationStatus());
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            uint itemId;
            List<AttributeResult> rslt;
            List<AttributeSpecifier> axisSpecifiers;
            string key;
            ViewMinMaxValue value;
            IEnumerable<AttributeResult> axisResults;
            AttributeNameEnum attributeName;
            
            if(attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType != ItemTypeEnum.Axis)
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.WrongItemType), "Axis item expected.");

            // Builds the same key as SetAttribute, so a value stored there is found here.
            itemId = ((IdedNonValueItemReferenceIdentifier)attributesSpecifier.DdItemReferenceIdentifier).AttributeAccessKey.KeyElements.Last().ItemId;
            rslt = new List<AttributeResult>();
            axisSpecifiers = new List<AttributeSpecifier>();

            // Stored values are added to rslt as they are met. The rest are queued for one batched
            // axis call, whose results are appended afterwards. So a request for ViewMin then
            // ViewMax, with only ViewMax stored, returns ViewMax first and then ViewMin.
            foreach (var attribute in attributesSpecifier.Attributes)
            {
                key = $"{itemId}.{attribute.AttributeName}";

                if (_axisViewDictionary.TryGetValue(key, out value))
                {
                    rslt.Add(new AttributeResult(new ConfigurationStatus(), value.Value, attribute.AttributeName));
                }
                else
                {
                    attributeName = attribute.AttributeName;

                    switch (attributeName)
                    {
                        case AttributeNameEnum.ViewMax:
                            axisSpecifiers.Add(new AttributeSpecifier(AttributeNameEnum.MaxValue));
                            break;
                        case AttributeNameEnum.ViewMin:
                            axisSpecifiers.Add(new AttributeSpecifier(AttributeNameEnum.MinValue));
                            break;
                        default:
                            // Only ViewMax and ViewMin keys are ever stored, so any other
                            // requested attribute ends up here.
                            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.AttributeNotFound));
                    }
                }
            }

            if (axisSpecifiers.Count > 0)
            {
                var axisAttributesSpecifier = new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier, axisSpecifiers, context);
                axisResults = _axisMinMaxResolver.GetAttributes(axisAttributesSpecifier, context);

                foreach (var resultItem in axisResults)
                {
                    AttributeNameEnum attName;

                    // Every axis result that is not MaxValue is reported as ViewMin.
                    if (resultItem.AttributeName == AttributeNameEnum.MaxValue)
                    {
                        attName = AttributeNameEnum.ViewMax;
                    }
                    else
                    {
                        attName = AttributeNameEnum.ViewMin;
                    }

                    // The axis status is passed through, so a failed limit comes back as a failed
                    // entry rather than as an exception.
                    AttributeResult result = new AttributeResult(resultItem.Status, resultItem.Value, attName);

                    rslt.Add(result);
                }

            }

            return rslt;
        }
    }
}
