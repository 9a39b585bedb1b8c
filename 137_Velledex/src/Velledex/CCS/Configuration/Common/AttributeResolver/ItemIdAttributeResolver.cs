/*
 * Resolves the ItemId attribute from the access key of an identified item reference. The last key
 * element's item type decides where the id comes from. For Member elements the key is searched
 * backwards for the nearest Variable element, and for every other type the last element's own
 * ItemId is used. The id goes back through CreateMultipleResults. When no variable is found, the
 * id is 0 and the status is OperationNotSupported.
 */
using System;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// Resolves the <see cref="AttributeNameEnum.ItemId"/> attribute.
    /// </summary>
    public class ItemIdAttributeResolver
        : AttributeResolver
    {
        /// <summary>
        /// Initializes a new <see cref="ItemIdAttributeResolver"/>.
        /// </summary>
        /// <param name="eddService">The <see cref="IEddService"/> to use by the <see cref="AttributeResolver"/>.</param>
        /// <param name="errorHandlerLocator">The <see cref="IAttributeValueErrorHandlerLocator"/>.</param>
        public ItemIdAttributeResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <inheritdoc/>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // The cast throws InvalidCastException when the specifier holds another identifier
            // type.
            IdedItemReferenceIdentifier ddId = (IdedItemReferenceIdentifier)attributesSpecifier.DdItemReferenceIdentifier;
            // 0 doubles as the not-found marker tested after the Member search.
            uint itemId = 0x00;
            Status status = new ConfigurationStatus();

            var numMembers = ddId.AttributeAccessKey.KeyElements.Count();
            // Last throws InvalidOperationException when the key has no elements.
            var lastItemType = ddId.AttributeAccessKey.KeyElements.Last().ItemType;

            switch (lastItemType)
            {
                // These listed types get the same handling as the default branch; only Member
                // takes a different path.
                case ItemTypeEnum.Unknown:
                case ItemTypeEnum.Action:
                case ItemTypeEnum.Variable:
                case ItemTypeEnum.FileDir:
                case ItemTypeEnum.CommandVariable:
                case ItemTypeEnum.CommandMethod:
                case ItemTypeEnum.CommandFileDir:
                case ItemTypeEnum.Reserved_13:
                    itemId = ddId.AttributeAccessKey.KeyElements.Last().ItemId;
                    break;
                case ItemTypeEnum.Member:
                    // Walks backwards from the element before the last one and stops at the first
                    // variable. With three elements, i = 2 checks index 1 and i = 3 checks index
                    // 0.
                    for (int i = 2; i <= numMembers; i++)
                    {
                        if (ddId.AttributeAccessKey.KeyElements.ElementAt(numMembers - i).ItemType == ItemTypeEnum.Variable)
                        {
                            itemId = ddId.AttributeAccessKey.KeyElements.ElementAt(numMembers - i).ItemId;
                            break;
                        }
                    }

                    // This also fires when the variable found has ItemId 0, since that cannot be
                    // told apart from no match. A key of Variable 5 then Member 2 yields 5 with a
                    // default status.
                    if (itemId == 0)
                    {
                        status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.SetAttributeValueExceptionMessage_OperationNotSupported);
                    }
                    break;
                default:
                    itemId = ddId.AttributeAccessKey.KeyElements.Last().ItemId;
                    break;
            }
            // The id is returned even alongside the error status, so callers must check the status
            // rather than the value.
            var result = new AttributeResult(status, value: itemId, attributeName: AttributeNameEnum.ItemId);
            return CreateMultipleResults(attributesSpecifier, result);
        }

        /// <inheritdoc/>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Selection depends only on the attribute name.
            return attributeName == AttributeNameEnum.ItemId;
        }
    }
}
