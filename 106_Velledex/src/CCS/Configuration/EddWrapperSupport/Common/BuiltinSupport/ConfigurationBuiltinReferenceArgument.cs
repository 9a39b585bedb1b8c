/*
 * Turns an interop reference argument into the reference identifiers that configuration code uses
 * to address items. GetCompoundKey walks the reference's key rows. Each block row becomes a Block
 * element and a BlockInstance element looked up through the EDD service, and every other row is
 * mapped through the item type resolver. When no block row was seen, the caller's block instance
 * is prepended instead. The four public getters share that key and differ only in the identifier
 * they build: value for parameters and non-value otherwise, or forced to one kind. Each getter
 * logs the result's access key.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Items;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    public class ConfigurationBuiltinReferenceArgument : IArgumentReferenceResolver, IConfigurationBuiltinArgument
    {
        private readonly WrapperBuiltinReferenceArgument _argument;
        private readonly ILogger _logger;
        private readonly IEddService _eddService;

        public ConfigurationBuiltinReferenceArgument(ref WrapperBuiltinReferenceArgument argument, ILogger logger, IEddService eddService)
        {
            _argument = argument;
            _logger = logger;
            _eddService = eddService;
            var logEvent = new LogEntry("ConfigurationBuiltinReferenceArgument created", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            _logger.Log(logEvent);
        }

        ~ConfigurationBuiltinReferenceArgument()
        {
            var logEvent = new LogEntry("ConfigurationBuiltinReferenceArgument deleted", new List<string> { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            _logger.Log(logEvent);
        }

        public ConfigurationArgumentTypeEnumerations GetArgumentType()
        {
            return ConfigurationArgumentTypeEnumerations.CAT_BUILTIN_REFERENCE;
        }

        /// <summary>
        /// Example: rows (block 5) and (type T, 42) give Block and BlockInstance from
        /// GetBlockInfo(5), then an element of resolved T with 42. Rows (type T, 42) alone with
        /// blockInstance 7 give the two elements from GetBlockInfo(7) followed by resolved T with
        /// 42.
        /// </summary>
        private void GetCompoundKey(int blockInstance, CallHandleContext context, out ItemTypeEnum resolvedItemType, out CompoundKey compoundKey)
        {
            var eddWrapperItemTypeResolver = new EddWrapperItemTypeResolver();
            var reference = default(EddWrapper.Interop.WrapperReference);
            _argument.GetReference(out reference);
            var keyElements = new List<ReferenceIdentifierElement>();

            var blockFound = false;
            uint itemId = 0;
            var itemType = default(ItemType);
            // A reference with no key rows yields an empty key, unless a block instance is
            // prepended below.
            for (var i = 0U; i < reference.GetReferenceKeyCount(); i++) 
            {
                reference.GetReferenceKeyRow(i, out itemId, out itemType);
                if (itemType == ItemType.BLOCK_ITYPE) 
                {
                    // The first and second items of the returned tuple become the Block and
                    // BlockInstance elements, kept in that order.
                    var blockItem = _eddService.GetBlockInfo((int)itemId, context);
                    keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Block, blockItem.Item1));
                    keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.BlockInstance, blockItem.Item2));
                    blockFound = true;
                    // Skips the generic mapping below, so a block row is never added a third time
                    // as a plain element.
                    continue;
                }

                var resolvedType = eddWrapperItemTypeResolver.ResolveItemType(itemType);
                keyElements.Add(new ReferenceIdentifierElement(resolvedType, itemId));
            }

            // A blockInstance of 0 adds nothing, and a block already present in the rows takes
            // precedence over the caller's instance.
            if (blockInstance != 0 && !blockFound)
            {
                var blockItem = _eddService.GetBlockInfo(blockInstance, context);
                // Both elements are inserted at index 0 in reverse order, so Block ends up first
                // and BlockInstance second, the same order the loop uses.
                keyElements.Insert(0, new ReferenceIdentifierElement(ItemTypeEnum.BlockInstance, blockItem.Item2));
                keyElements.Insert(0, new ReferenceIdentifierElement(ItemTypeEnum.Block, blockItem.Item1));
            }

            compoundKey = new CompoundKey(keyElements);
            // The item type comes from the reference's own resolved type, not from the last key
            // row.
            resolvedItemType = eddWrapperItemTypeResolver.ResolveItemType(reference.GetResolvedItemType());
        }

        public IdedItemReferenceIdentifier GetSimpleOrWholeParameterReference(int blockInstance, CallHandleContext context)
        {
            GetCompoundKey(blockInstance, context, out var resolvedType, out var compoundKey);
            
            IdedItemReferenceIdentifier resultedKey;

            // Parameters get a value identifier, and every other resolved type gets a non-value
            // identifier.
            switch (resolvedType)
            {
                case ItemTypeEnum.Parameter:
                    // The same compound key is passed for both key arguments.
                    resultedKey = new IdedValueItemReferenceIdentifier(resolvedType, compoundKey, compoundKey);
                    break;
                default:
                    resultedKey = new IdedNonValueItemReferenceIdentifier(resolvedType, compoundKey);
                    break;
            }
            
            _logger.Log(new LogEntry($"GetSimpleOrWholeParameterReference: {resultedKey.GetAttributeAccessKeyAsString()} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));
            return resultedKey;
        }

        public IdedValueItemReferenceIdentifier GetValueReference(int blockInstance, CallHandleContext context)
        {
            GetCompoundKey(blockInstance, context, out var resolvedType, out var compoundKey);
            // Always builds a value identifier, whatever type was resolved.
            var resultKey = new IdedValueItemReferenceIdentifier(resolvedType, compoundKey, compoundKey);
            _logger.Log(new LogEntry($"GetValueReference: {resultKey.GetAttributeAccessKeyAsString()} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));
            return resultKey;
        }

        public IdedNonValueItemReferenceIdentifier GetNonValueReference(int blockInstance, CallHandleContext context)
        {
            GetCompoundKey(blockInstance, context, out var resolvedType, out var compoundKey);
            // Always builds a non-value identifier, whatever type was resolved.
            var resultKey = new IdedNonValueItemReferenceIdentifier(resolvedType, compoundKey);
            _logger.Log(new LogEntry($"GetNonValueReference: {resultKey.GetAttributeAccessKeyAsString()} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));
            return resultKey;
        }

        public DdItemReferenceIdentifier GetListItemReference(int blockInstance, CallHandleContext context)
        {
            GetCompoundKey(blockInstance, context, out var resolvedType, out var compoundKey);
            DdItemReferenceIdentifier resultKey;
            // Same choice as GetSimpleOrWholeParameterReference, but returned through the wider
            // base type.
            switch (resolvedType)
            {
                case ItemTypeEnum.Parameter:
                    resultKey = new IdedValueItemReferenceIdentifier(resolvedType, compoundKey, compoundKey);
                    break;
                default:
                    resultKey = new IdedNonValueItemReferenceIdentifier(resolvedType, compoundKey);
                    break;
            }
            // The cast is needed only for logging, because resultKey is declared as the base type;
            // both branches produce types that the other getter returns as
            // IdedItemReferenceIdentifier.
            _logger.Log(new LogEntry($"GetListItemReference: {((IdedItemReferenceIdentifier)resultKey).GetAttributeAccessKeyAsString()} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));

            return resultKey;
        }
    }
}
