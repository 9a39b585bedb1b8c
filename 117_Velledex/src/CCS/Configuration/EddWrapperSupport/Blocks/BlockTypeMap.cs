/*
 * Pairs a block type from the EDD wrapper interop enum with the matching BlockTypeEnum value,
 * forming one row of the lookup table that BlockTypeResolver searches.
 */
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Blocks
{
    public class BlockTypeMap
    {
        private BlockEnumType _wrapperBlockEnumType;
        public BlockEnumType EddWrapperBlockEnumType
        {
            get { return _wrapperBlockEnumType; }
            private set { _wrapperBlockEnumType = value; }
        }

        private BlockTypeEnum _blockType;
        public BlockTypeEnum BlockType
        {
            get { return _blockType; }
            private set { _blockType = value; }
        }

        /// <summary>
        /// Both values are set only here, because the private setters leave the pair unchanged
        /// after construction.
        /// </summary>
        public BlockTypeMap(BlockEnumType wrapperBlockEnumType, BlockTypeEnum blockType)
        {
            EddWrapperBlockEnumType = wrapperBlockEnumType;
            BlockType = blockType;
        }
    }
}
