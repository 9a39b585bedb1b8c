/*
 * Contract for holding block information: a replaceable Blocks list and creation of one block's
 * entry from its index, type and record.
 */
using System.Collections.Generic;

namespace Velledex.CCS.Common.Data.BlockInfoManager
{
    public interface IBlockInfoManager
    {
        IList<BlockInfo> Blocks { get; set; }

        void CreateBlockInformationInstance(uint blockIndex, BlockTypeEnum blockType, CharacteristicsRecord charRecord);
    }
}
