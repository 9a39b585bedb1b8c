/*
 * Resolves the ArrayDimensions attribute of an EDD item by asking the EDD service for each nesting
 * level's size and element type, then recursing into that element type. GetAttributes checks the
 * item's resolved type, creates one list and passes it by ref to AddArrayDimensions or
 * AddListDimensions. Those two methods call each other, appending one size per level from outer to
 * inner, and stop when the element type is a Variable. A failed element-count or type read, or an
 * element type other than array, list or variable, throws a StatusException. A failed capacity
 * read adds 0, and any item that is neither a value array nor a list yields null dimensions.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class ArrayDimensionsResolver : AttributeResolver
    {
        public ArrayDimensionsResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Decides by attribute name alone: the identifier is only checked for null and is never
        /// otherwise inspected, so every item asked for ArrayDimensions is claimed here.
        /// </summary>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return attributeName == AttributeNameEnum.ArrayDimensions;
        }

        /// <summary>
        /// ArrayDimensionsResolver computes array dimensions for a value array or a list,
        /// including the dimensions of nested value arrays and lists.
        /// Example: If 'var X[3][4]' the ArrayDimensions will be 2 with values ([3],[4])
        ///
        /// For a list the capacity is used as dimension, or 0 if the capacity cannot be read.
        ///
        /// For any other item type the dimensions are null.
        /// </summary>
        /// <param name="attributesSpecifier"></param>
        /// <param name="context"></param>
        /// <returns></returns>

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // Stays null unless the item is a ValueArray or a List, so other item types get a
            // successful result whose value is null rather than an empty list.
            List<UInt32> dimensions = default;

            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException("attributesSpecifier");
            }

            // In case of value arrays we need to resolve the underlying struct also if any to get the dimensions correctly
            if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.ValueArray)
            {
                dimensions = new List<UInt32>();
                // Trace for 'var X[3][4]': X has NumberOfElements 3 and its ValueType is a value
                // array of 4 variables, so this call adds 3, the recursive call adds 4, and the
                // variable level adds nothing, giving [3, 4].
                AddArrayDimensions(attributesSpecifier.DdItemReferenceIdentifier, context, ref dimensions);
            }
            // In case of lists we need to resolve the underlying type also if any to get the dimensions correctly
            else if (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.List)
            {
                dimensions = new List<UInt32>();
                AddListDimensions(attributesSpecifier.DdItemReferenceIdentifier, context, ref dimensions);
            }

            // The status is always a new default ConfigurationStatus, because every failure while
            // collecting dimensions throws instead of reaching this line.
            AttributeResult ar = new AttributeResult(new ConfigurationStatus(), dimensions, AttributeNameEnum.ArrayDimensions);
            return new List<AttributeResult>() { ar };
        }

        private void AddArrayDimensions(DdItemReferenceIdentifier ddItemReferenceIdentifier, CallHandleContext context, ref List<UInt32> arrDimensions)
        {
            // NumberOfElements and ValueType are fetched in one service call, and both loops below
            // read the same results.
            AttributeSpecifier[] attributeSpecifiers = { new AttributeSpecifier(AttributeNameEnum.NumberOfElements), new AttributeSpecifier(AttributeNameEnum.ValueType) };
            EddAttributesSpecifier attributeSpecification = new EddAttributesSpecifier(ddItemReferenceIdentifier, attributeSpecifiers, context);

            var results = EddService.GetAttributes(attributeSpecification);

            // The size of this level is appended in a pass of its own before the ValueType pass
            // recurses, so the outer dimension always comes before inner ones whatever order the
            // service returns the results in.
            foreach (var result in results)
            {
                if (result.AttributeName == AttributeNameEnum.NumberOfElements)
                {
                    if (result.Status.IsSuccessful)
                    {
                        // Convert.ToUInt32 throws if the value is negative, too large or not
                        // numeric, which stops the whole resolution.
                        arrDimensions.Add(System.Convert.ToUInt32(result.Value));
                    }
                    else
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.RetrievalFailure), "Unable to read value_array number of elements attribute");
                    }
                }
            }

            foreach (var result in results)
            {
                if (result.AttributeName == AttributeNameEnum.ValueType)
                {
                    if (!result.Status.IsSuccessful)
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.RetrievalFailure), "Unable to read value_array type attribute");
                    }
                    else
                    {
                        // The ValueType value is taken as the numeric item id of the element type,
                        // which is then looked up to learn that type's resolved kind.
                        var underlyingDdItemReferenceIdentifier = System.Convert.ToUInt32(result.Value);
                        var serviceReference = EddService.GetItemById(new ConfigurationReferenceIdentifier(), underlyingDdItemReferenceIdentifier, context);
                        // Nested value arrays and lists are passed on as
                        // IdedValueItemReferenceIdentifier built from the looked-up id and type,
                        // and they append to the same list; a Variable element ends the recursion
                        // without adding a dimension.
                        if (serviceReference.EddServiceReferenceIdentifier.ResolvedItemType == ItemTypeEnum.ValueArray)
                        {
                            AddArrayDimensions(new IdedValueItemReferenceIdentifier(underlyingDdItemReferenceIdentifier, serviceReference.EddServiceReferenceIdentifier.ResolvedItemType), context, ref arrDimensions);
                        }
                        else if (serviceReference.EddServiceReferenceIdentifier.ResolvedItemType == ItemTypeEnum.List)
                        {
                            AddListDimensions(new IdedValueItemReferenceIdentifier(underlyingDdItemReferenceIdentifier, serviceReference.EddServiceReferenceIdentifier.ResolvedItemType), context, ref arrDimensions);
                        }
                        else if (serviceReference.EddServiceReferenceIdentifier.ResolvedItemType != ItemTypeEnum.Variable)
                        {
                            // Any element type other than ValueArray, List or Variable aborts the
                            // whole request, and the dimensions already collected for outer levels
                            // are discarded.
                            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.Undefined), "ArrayDimensions are undefined for this case");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as AddArrayDimensions, except that it reads Capacity instead of
        /// NumberOfElements and does not treat an unreadable size as an error; unlike
        /// AddArrayDimensions it is public.
        /// </summary>
        public void AddListDimensions(DdItemReferenceIdentifier ddItemReferenceIdentifier, CallHandleContext context, ref List<UInt32> arrDimensions)
        {
            AttributeSpecifier[] attributeSpecifiers =
            {
                new AttributeSpecifier(AttributeNameEnum.Capacity),
                new AttributeSpecifier(AttributeNameEnum.ValueType)
            };
            EddAttributesSpecifier attributeSpecification = new EddAttributesSpecifier(ddItemReferenceIdentifier, attributeSpecifiers, context);

            var results = EddService.GetAttributes(attributeSpecification);

            foreach (var result in results)
            {
                if (result.AttributeName == AttributeNameEnum.Capacity)
                {
                    if (result.Status.IsSuccessful)
                    {
                        arrDimensions.Add(System.Convert.ToUInt32(result.Value));
                    }
                    else
                    {
                        // Adding 0 when Capacity cannot be read keeps one entry per nesting level,
                        // so a list of 3-element arrays with unknown capacity gives [0, 3] instead
                        // of [3].
                        arrDimensions.Add(0);
                    }
                }
            }

            // As for arrays, the element type is handled only after this level's capacity has been
            // appended, so inner dimensions follow the outer one.
            foreach (var result in results)
            {
                if (result.AttributeName == AttributeNameEnum.ValueType)
                {
                    if (!result.Status.IsSuccessful)
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.RetrievalFailure),
                            "Unable to read value_array type attribute");
                    }
                    else
                    {
                        // The element type id is looked up to decide whether to go on into a
                        // nested array or list, or stop at a variable.
                        var underlyingDdItemReferenceIdentifier = System.Convert.ToUInt32(result.Value);
                        var serviceReference = EddService.GetItemById(new ConfigurationReferenceIdentifier(),
                            underlyingDdItemReferenceIdentifier, context);
                        if (serviceReference.EddServiceReferenceIdentifier.ResolvedItemType == ItemTypeEnum.ValueArray)
                        {
                            AddArrayDimensions(
                                new IdedValueItemReferenceIdentifier(underlyingDdItemReferenceIdentifier,
                                    serviceReference.EddServiceReferenceIdentifier.ResolvedItemType), context,
                                ref arrDimensions);
                        }
                        else if (serviceReference.EddServiceReferenceIdentifier.ResolvedItemType == ItemTypeEnum.List)
                        {
                            AddListDimensions(
                                new IdedValueItemReferenceIdentifier(underlyingDdItemReferenceIdentifier,
                                    serviceReference.EddServiceReferenceIdentifier.ResolvedItemType), context,
                                ref arrDimensions);
                        }
                        else if (serviceReference.EddServiceReferenceIdentifier.ResolvedItemType != ItemTypeEnum.Variable)
                        {
                            // Element types that are neither array, list nor variable make the
                            // dimensions undefined, and the whole request fails with the Undefined
                            // status code.
                            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.Undefined),
                                "ArrayDimensions are undefined for this case");
                        }
                    }
                }
            }
        }
    }
}
