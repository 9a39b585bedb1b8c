/*
 * Extends the base reference, which already rejects a null identifier or item, with block details:
 * a name fixed at construction, plus an index, type and profile number that callers may change
 * later through public setters.
 */
using System;

using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
    public class BlockReference: Reference
    {
        #region [Properties]
        /// <summary>
        /// Only the constructor sets this, after checking it for null, so it is never null on a
        /// constructed instance.
        /// </summary>
        public String BlockName 
        {
            get => blockName;
            private set => blockName = value;
        }
        public uint BlockIndex
        {
            get => blockIndex;
            set => blockIndex = value;
        }
        public BlockTypeEnum BlockType
        {
            get => blockType;
            set => blockType = value;
        }
        public uint ProfileNumber
        {
            get => profileNumber;
            set => profileNumber = value;
        }
        #endregion

        #region [Constructors]
        public BlockReference(DdItemReferenceIdentifier identifier, DdItem ddItem, String blockName, uint blockIndex, BlockTypeEnum blockType, uint profileNumber)
            : base (identifier, ddItem)
        {
            // Runs after the base constructor, so a null identifier or item is reported before a
            // null block name.
            if (blockName == null)
                throw new ArgumentNullException("blockName");
            
            BlockName = blockName;
            BlockIndex = blockIndex;
            BlockType = blockType;
            ProfileNumber = profileNumber;
        }
        #endregion

        #region [Private fields]
        private String blockName;
        private uint blockIndex;
        private BlockTypeEnum blockType;
        private uint profileNumber;
        #endregion
    }
}
