/*
 * Describes one block: its IBlock, label, help text, block type and unsigned index. It also
 * carries the block's top-level functional groups and the provider of its parameter model list.
 * IBlockMenuItem reaches it through BlockItem.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    using System.Collections.Generic;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Data;

    public interface IBlockItem
    {
        IBlock Block { get; }

        string BlockLabel { get; }

        string BlockHelp { get; }

        BlockInfoManager.BlockTypeEnum BlockType { get; }

        uint BlockIndex { get; }

        List<ITopLevelFunctionalGroup> TopLevelFunctionalGroups { get; }

        IParameterModelListProvider ParameterListProvider { get; }
    }
}
