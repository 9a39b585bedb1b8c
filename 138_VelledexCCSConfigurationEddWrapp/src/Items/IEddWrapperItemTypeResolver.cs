/*
 * Maps item types both ways between the wrapper's enumeration and the workspace's item type, on
 * top of the variable item type resolution it inherits.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items
{
    public interface IEddWrapperItemTypeResolver : IVariableItemTypeResolver
    {
        ItemType ResolveEddWrapperItemType(ItemTypeEnum itemType);

        ItemTypeEnum ResolveItemType(ItemType itemType);
    }
}
