/*
 * Translates attribute names between workspace and wrapper enumerations in both directions,
 * converting a list of names into a wrapper array and picking the wrapper attribute used to read
 * an item type's children.
 */
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes
{
    public interface IAttributeNameResolver
    {
        WrapperAttributeEnum ResolveEddWrapperGetChildrenAttributeName(ItemTypeEnum itemType);

        WrapperAttributeEnum[] ResolveEddWrapperAttributeNames(List<AttributeNameEnum> attributeNameEnum);

        AttributeNameEnum ResolveAttributeSpecifierNameEnum(WrapperAttributeEnum wrapperAttributeEnum);
    }
}
