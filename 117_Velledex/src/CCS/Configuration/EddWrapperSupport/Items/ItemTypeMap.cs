/*
 * Holds one pairing of a wrapper ItemType with an ItemTypeEnum; only the constructor sets either
 * value.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Items
{
    public class ItemTypeMap
    {
        public ItemType EddWrapperItemType { get; private set; }

        public ItemTypeEnum ItemType { get; private set; }

        public ItemTypeMap(ItemType wrapperItemType, ItemTypeEnum itemType)
        {
            EddWrapperItemType = wrapperItemType;
            ItemType = itemType;
        }
    }
}
