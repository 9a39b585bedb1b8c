/*
 * Holds a menu's item id and name, which are fixed at construction, and a cross-block flag that
 * stays settable afterwards.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder 
{
    /// <summary>
    /// Class to store information of MenuContainer 
    /// </summary>
    public class MenuInfo 
    {
        public ItemId ItemId { get; private set; }
        public string Name { get; private set; }
        public bool IsCrossBlock { get; set; }

        /// <summary>
        /// The arguments are stored without checks, so a null name is kept as given.
        /// </summary>
        public MenuInfo(ItemId itemId, string name, bool isCrossBlock) {
            ItemId = itemId;
            Name = name;
            IsCrossBlock = isCrossBlock;
        }
    }
}
