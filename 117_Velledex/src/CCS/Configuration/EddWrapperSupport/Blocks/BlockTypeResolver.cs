/*
 * Translates a BlockTypeEnum into the interop BlockEnumType by searching a static table of
 * BlockTypeMap rows. The table is built once, when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Blocks
{
    public class BlockTypeResolver : Common.Interfaces.IBlockTypeEnumResolver
    {
        private static readonly List<BlockTypeMap> BlockTypeMaps;

        static BlockTypeResolver()
        {
            // There are three rows, Resource, Transducer and Function, each mapped to its interop
            // counterpart.
            BlockTypeMaps = new List<BlockTypeMap>
            {
                new BlockTypeMap(BlockEnumType.RESOURCE, BlockTypeEnum.Resource),
                new BlockTypeMap(BlockEnumType.TRANSDUCER,BlockTypeEnum.Transducer),
                new BlockTypeMap(BlockEnumType.FUNCTION,BlockTypeEnum.Function)
            };
        }

        public BlockEnumType ResolveEddWrapperBlockEnumType(BlockTypeEnum blockType)
        {
            var blockEnumType = BlockTypeMaps.Where(typeMap=>typeMap.BlockType == blockType).Select(typeMap=>typeMap.EddWrapperBlockEnumType);

            // Where and Select yield a lazy query, so this usually materialises it into a list
            // that the count and First then share.
            var blockEnumTypes = blockEnumType as IList<BlockEnumType> ?? blockEnumType.ToList();
            if (blockEnumTypes.Count()>1)
                throw new DuplicateNameException(string.Format("Block Type duplication: {0}",blockType));

            // A type with no row makes First throw InvalidOperationException, while more than one
            // row has already raised DuplicateNameException above.
            return blockEnumTypes.First();
        }
    }
}
