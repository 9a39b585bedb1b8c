/*
 * Resolves the DataType attribute by finding the variable that finally holds the data and reading
 * its variable type. Arrays and collections are followed one element at a time:
 * DrillDeeperIntoArrays reads the ValueArray attribute to get the element's item id, looks that
 * item up, and then either recurses or hands off to ReadVariableType once it reaches a variable.
 * The type found travels back through a ref parameter shared by every level of the recursion, and
 * GetAttributes wraps it in a single successful result. Any other item type, or a failed attribute
 * read, ends the whole resolution with a StatusException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class DataTypeResolver : AttributeResolver
    {
        public DataTypeResolver(
            IEddService eddService,
            IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        /// Throws on a null identifier, then claims only the DataType attribute name.
        /// </summary>
        public override bool CanResolve(
            IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            return (attributeName == AttributeNameEnum.DataType);
        }

        public override IEnumerable<AttributeResult> GetAttributes(
            EddAttributesSpecifier attributesSpecifier,
            CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }

            // Starting value for the ref parameter; each branch below either overwrites it through
            // ReadVariableType or throws.
            VariableTypeEnum variableType = VariableTypeEnum.Undefined;

            // Only arrays, collections and variables have a data type here; a chart item, for
            // example, falls to the default branch and throws InvalidParameter.
            switch (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType)
            {
                case ItemTypeEnum.Array:
                case ItemTypeEnum.Collection:
                    DrillDeeperIntoArrays(attributesSpecifier.DdItemReferenceIdentifier, context, ref variableType);
                    break;

                case ItemTypeEnum.Variable:
                    ReadVariableType(attributesSpecifier.DdItemReferenceIdentifier, context, ref variableType);
                    break;

                default:
                    throw new StatusException(
                        new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidParameter),
                        "ValueRank is undefined for this case");
            }

            // The status is always a fresh default because every failure has already thrown out of
            // the method above.
            AttributeResult result = new AttributeResult(
                new ConfigurationStatus(),
                variableType,
                AttributeNameEnum.DataType);

            return new List<AttributeResult>
            {
                result
            };
        }
        /// <summary>
        /// Takes one step down an array or collection, reading the container's ValueArray attribute
        /// as the numeric id of its element item. For an array of arrays of a variable,
        /// GetAttributes calls this for the outer array, it recurses once for the inner array, and
        /// that call reads the variable's type, so the call depth equals the nesting depth.
        /// </summary>
        public void DrillDeeperIntoArrays(
            DdItemReferenceIdentifier ddItemReferenceIdentifier,
            CallHandleContext context,
            ref VariableTypeEnum eVariableType)
        {
            var attributeSpecifiers = new AttributeSpecifier[]
            {
                new AttributeSpecifier(AttributeNameEnum.ValueArray),
            };

            var attributesSpecifier = new EddAttributesSpecifier(
                ddItemReferenceIdentifier,
                attributeSpecifiers,
                context);

            var attributeResult = EddService.GetAttributes(attributesSpecifier).Single();

            if (attributeResult.Status.IsSuccessful)
            {
                uint itemId = Convert.ToUInt32(attributeResult.Value);
                // The element is found by id alone, with a new ConfigurationReferenceIdentifier,
                // and its resolved item type chooses the next step.
                var itemReference = EddService.GetItemById(
                    new ConfigurationReferenceIdentifier(),
                    itemId,
                    context);

                switch (itemReference.EddServiceReferenceIdentifier.ResolvedItemType)
                {
                    case ItemTypeEnum.Array:
                    case ItemTypeEnum.Collection:
                        {
                            // The next level is addressed by a new identifier built from the
                            // element id and its resolved type, not by the caller's identifier.
                            DrillDeeperIntoArrays(
                                new IdedValueItemReferenceIdentifier(
                                    itemId,
                                    itemReference.EddServiceReferenceIdentifier.ResolvedItemType), context, ref eVariableType);
                            break;
                        }

                    case ItemTypeEnum.Variable:
                        {
                            ReadVariableType(
                                new IdedValueItemReferenceIdentifier(
                                    itemId,
                                    itemReference.EddServiceReferenceIdentifier.ResolvedItemType), context, ref eVariableType);
                            break;
                        }

                    default:
                        // An element that is neither a container nor a variable stops resolution
                        // with InvalidParameter, as the top-level switch does.
                        throw new StatusException(
                        new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidParameter),
                        "ValueRank is undefined for this case");
                }
            }
            else
            {
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OpenForRead),
                    "Unable to read value_array type attribute");
            }
        }

        /// <summary>
        /// Reads the VariableType attribute of a variable item, casts its numeric value directly to
        /// VariableTypeEnum and writes it through the ref parameter; a failed read throws
        /// OpenForRead instead.
        /// </summary>
        public void ReadVariableType(
            DdItemReferenceIdentifier ddItemReferenceIdentifier,
            CallHandleContext context,
            ref VariableTypeEnum eVariableType)
        {
            var attributeSpecifiers = new AttributeSpecifier[]
            {
                new AttributeSpecifier(AttributeNameEnum.VariableType),
            };

            var attributesSpecifier = new EddAttributesSpecifier(
                ddItemReferenceIdentifier,
                attributeSpecifiers,
                context);

            var attributeResult = EddService.GetAttributes(attributesSpecifier).Single();

            if (attributeResult.Status.IsSuccessful)
            {
                eVariableType = (VariableTypeEnum)Convert.ToUInt32(attributeResult.Value);
            }
            else
            {
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OpenForRead),
                    "Unable to read value_array type attribute");
            }
        }
    }
}
