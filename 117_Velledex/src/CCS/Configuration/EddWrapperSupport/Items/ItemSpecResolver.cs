using System;
using System.Linq;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Items
{
    public class ItemSpecResolver : IItemSpecResolver
    {
        private const int NoGetChildrenAttributeName = 200;

        public ItemSpecResolver(
            IEddWrapperItemTypeResolver eddWrapperItemTypeResolver,
            IAttributeNameResolver attributeNameResolver)
        {
            if (eddWrapperItemTypeResolver == null)
            {
                throw new ArgumentNullException(nameof(eddWrapperItemTypeResolver));
            }
            if (attributeNameResolver == null)
            {
                throw new ArgumentNullException(nameof(attributeNameResolver));
            }

            _eddWrapperItemTypeResolver = eddWrapperItemTypeResolver;
            _attributeNameResolver = attributeNameResolver;
        }

        /// <summary>
        /// Gets the EDD Wrapper ItemSpec that is represented by the DD Item Reference Identifier.
        /// </summary>
        /// <param name="ddItemReferenceIdentifier">A DD Item Reference Identifier.</param>
        /// <returns>The EDD Wrapper ItemSpec that the Reference Identifier represents.</returns>
        public ItemSpec GetEddWrapperItemSpec(DdItemReferenceIdentifier ddItemReferenceIdentifier)
        {
            if (ddItemReferenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));
            }

            // Only identifiers that carry an attribute access key can be resolved. Other reference
            // identifiers are rejected.
            if (!(ddItemReferenceIdentifier is IDdAttributeAccessIdentifier attributeAccessIdentifier))
            {
                throw new ArgumentException("ddItemReferenceIdentifier does not implement IDdAttributeAccessIdentifier");
            }
            var keyElements = attributeAccessIdentifier.AttributeAccessKey.KeyElements.ToList();

            var index = 0;
            // Removes every Menu element except one at position 0 and the last one (the menu the key
            // names, or whose keyword it names), then rescans. After the reset, ++index resumes at 1,
            // so position 0 is never removed. For example, [Menu, Var, Menu, Var, Menu, Var] becomes
            // [Menu, Var, Var, Menu, Var], and a sub-menu's [Menu, Items, Index, Menu] stays whole.
            while (index < keyElements.Count())
            {
                if (keyElements[index].ItemType == ItemTypeEnum.Menu && index > 0 && index != keyElements.FindLastIndex(e => e.ItemType == ItemTypeEnum.Menu))
                {
                    keyElements.RemoveAt(index);
                    index = 0;
                }

                ++index;
            }

            int count = keyElements.Count();

            ReferenceIdentifierElement referenceElement;
            // If the last element's type has a get-children attribute, that element stands for the
            // attribute being read, and its parent is the item. This throws
            // InvalidOperationException from Last() when the key has no elements.
            if (keyElements.Last().ItemType != ItemTypeEnum.Action && keyElements.Last().ItemType != ItemTypeEnum.Plugin && (int)_attributeNameResolver.ResolveEddWrapperGetChildrenAttributeName(keyElements.Last().ItemType) != NoGetChildrenAttributeName)
            {
                // There must be an element before the last one to serve as the owning item; a menu's
                // own key, [Menu], is the menu, and a template's, [Template], the template.
                if (count < 2 && keyElements.Last().ItemType != ItemTypeEnum.Menu && keyElements.Last().ItemType != ItemTypeEnum.Template)
                {
                    throw new ArgumentException("Invalid attribute access key");
                }

                referenceElement = keyElements.ElementAt(count < 2 ? 0 : count - 2);
            }
            else
            {
                referenceElement = keyElements.Last();
                // A trailing method (Action) element after an owner, a variable's action, is
                // resolved to the element before it; a method's own key, [Action], and a menu's
                // member method, [Menu, Items, Index, Action], are the method. A menu's member
                // plugin, [Menu, Items, Index, Plugin], is the plugin.
                if (referenceElement.ItemType == ItemTypeEnum.Action && count > 1 && keyElements[count - 2].ItemType != ItemTypeEnum.Index)
                {
                    referenceElement = keyElements.ElementAt(count - 2);
                }
            }

            var itemSpec = new ItemSpec
            {
                _itemId = referenceElement.ItemId,
                _itemType = _eddWrapperItemTypeResolver.ResolveEddWrapperItemType(referenceElement.ItemType)
            };

            return itemSpec;
        }

        private readonly IEddWrapperItemTypeResolver _eddWrapperItemTypeResolver;
        private readonly IAttributeNameResolver _attributeNameResolver;
    }
}
