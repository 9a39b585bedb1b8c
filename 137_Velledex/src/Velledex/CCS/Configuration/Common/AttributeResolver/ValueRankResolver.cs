/*
 * Computes the ValueRank attribute of an EDD item, meaning how many array or list levels it nests,
 * and returns it as one successful attribute result. CanResolve accepts only the ValueRank
 * attribute. GetAttributes sets the starting rank from the item's resolved type. For arrays and
 * lists, CalculateValueRank follows the chain of element types through the EDD service, adding one
 * for each nested array or list until it reaches a variable. A plain variable yields -1, and any
 * other item type, at the top or inside the chain, raises a NotFound status exception.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class ValueRankResolver : AttributeResolver
    {
        public ValueRankResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger) :
            base(eddService, errorHandlerLocator, logger)
        {

        }

        /// <summary>
        /// The identifier is only null-checked; the decision rests on the attribute name alone.
        /// </summary>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
                throw new ArgumentNullException("ddAttributeAccessIdentifier");

            return attributeName == AttributeNameEnum.ValueRank;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier == null)
                throw new ArgumentNullException("attributesSpecifier");

            // -1 stays as the result for a plain Variable, which has no array dimension.
            var valueRank = -1;

            switch (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType)
            {
                case ItemTypeEnum.ValueArray:
                case ItemTypeEnum.List:
                    {
                        // The item itself counts as one level before its element type is examined;
                        // for example, a list whose element is a value array of variables ends at
                        // 2.
                        valueRank = 1;
                        CalculateValueRank(attributesSpecifier.DdItemReferenceIdentifier, context, ref valueRank);
                        break;
                    }
                case ItemTypeEnum.Variable:
                    {
                        break;
                    }
                default:
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NotFound), "ValueRank is undefined for this case");
                    }
            }

            return new List<AttributeResult>() { new AttributeResult(new ConfigurationStatus(), valueRank, AttributeNameEnum.ValueRank) };
        }

        private void CalculateValueRank(DdItemReferenceIdentifier ddItemReferenceIdentifier, CallHandleContext context, ref int nValueRank)
        {
            // The item's VariableType attribute holds the numeric id of its element type; Single
            // throws unless exactly one result comes back.
            var attributeResult = EddService
                .GetAttributes(new EddAttributesSpecifier(ddItemReferenceIdentifier,
                    new[] { new AttributeSpecifier(AttributeNameEnum.VariableType) }, context))
                .Single();

            if (!attributeResult.Status.IsSuccessful)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.Fatal),
                    "Unable to read value_array type attribute");
            }

            var typeReference = Convert.ToUInt32(attributeResult.Value);

            var typeItem = EddService.GetItemById(new ConfigurationReferenceIdentifier(),
                typeReference, context);

            switch (typeItem.EddServiceReferenceIdentifier.ResolvedItemType)
            {
                case ItemTypeEnum.ValueArray:
                case ItemTypeEnum.List:
                    {
                        break;
                    }
                case ItemTypeEnum.Variable:
                    {
                        // Reaching a variable element ends the walk without adding a level.
                        return;
                    }
                default:
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NotFound), "ValueRank is undefined for this case");
                    }
            }

            // Each nested array or list element adds a level, and the ref parameter carries the
            // running count into the next call, which continues from that element's own element
            // type.
            ++nValueRank;

            CalculateValueRank(new IdedValueItemReferenceIdentifier(typeReference,
                typeItem.EddServiceReferenceIdentifier.ResolvedItemType),
                context, ref nValueRank);
        }
    }
}
