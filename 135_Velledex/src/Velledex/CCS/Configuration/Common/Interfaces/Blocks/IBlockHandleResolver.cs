using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.Blocks
{
    /// <summary>
    /// Provides block handle resolution.
    /// </summary>
    public interface IBlockHandleResolver
    {
        /// <summary>
        /// Create a block instance dictionary that has block item id as key and block instance number as value.
        /// This dictionary is created when a new EDDE profile is fetched.
        /// </summary>
        /// <param name="blockMappings">The block mappings collection contains index, {BlockInfo}.</param>
        /// <param name="blockIdNameMappings">The block id and name mappings collection contains DIOI ID, N, :BlockName.</param>
        void CreateBlockInstanceDictionary(IEnumerable<Tuple<int, BlockInfo>> blockMappings, IDictionary<Tuple<uint, uint>, string> blockIdNameMappings);

        /// <summary>
        /// Gets the instance number by block index.
        /// The retrivaled block id is used to read to another table, then the instance number is get.
        /// For example, "Flow block" --> blockId -> blockInstance -> itemId -> "op_stat_detail_post_value" value name.
        /// The Flow block is associated with an uinque blockId.
        /// This dictionary is queried when get the characteristic information, for example "op_stat_detail_post_value".  
        /// </summary>
        /// <param name="blockIndex">The index of block item id.</param>
        /// <returns>Returns the instance number of given block index.</returns>
        int GetBlockInstanceByIndex(uint blockIndex);

        /// <summary>
        /// Gets the reference of block EDD.
        /// </summary>
        /// <param name="blockName">The name of block item.</param>
        /// <returns>Returns EddServiceReference of given block name.</returns>
        EddServiceReference GetBlockReferenceByName(string blockName);

        /// <summary>
        /// Gets collection of block EDDs.
        /// One block EDD is associated with a block name and block item id.
        /// This method retrivals all EDD references from block array item.
        /// </summary>
        /// <returns>Returns a set of EddServiceReference.</returns>
        IEnumerable<EddServiceReference> GetBlockSet();

        /// <summary>
        /// Gets corresponding block index by instance.
        /// This method is invoked when create a DataItem or update a value.
        /// For custom code value, the corresponding item value may not exist in block section.
        /// In this case, the item id is also null in DataRefers section. 
        /// However, the DataRefers specifies a block number.
        /// This method offers a query based on reference block number,
        /// and a block index is retrieved if it find this block in block characteristics table. 
        /// The block is exists in the characteristics table only if the UserInteraction attribute is set to Yes
        /// For example,  
        /// name_custom code need to create a instance on GL 2160 but not on ZInput.
        /// </summary>
        /// <param name="blockInstance">The block instance item looks like "{'DdItemKey': {'BlockModificationId': 0,'Id': 0},'Sequence': 0}" to specify block information from rule.</param>
        /// <returns>Returns the index in Blockinfo table.</returns>
        uint GetBlockIndexByInstance(int blockInstance);

        /// <summary>
        /// Gets the instance type by block instance.
        /// </summary>
        /// <param name="blockInstance">The number which refers to the associated block instance.</param>
        /// <returns>The associated block type.</returns>
        BlockTypeEnum GetBlockTypeByInstance(int blockInstance);

        /// <summary>
        /// Gets block item ID by block instance.
        /// </summary>
        /// <param name="blockInstance">The number which refers to the associated block instance.</param>
        /// <returns>The corresponding block item ID.</returns>
        uint GetBlockItemIdByInstance(int blockInstance);

        /// <summary>
        /// Get Block name from DIOI ID and N.
        /// </summary>
        /// <param name="blockItemId">DIOI ID</param>
        /// <param name="blockIndex">N</param>
        /// <returns>Name of the block</returns>
        string GetBlockName(uint blockItemId, uint blockIndex);

        /// <summary>
        /// Gets the reference of resource block.
        /// </summary>
        /// <returns>Returns the reference of resource block EDD.</returns>
        EddServiceReference GetResourceBlock();

        /// <summary>
        /// Gets the characteristics of block item.
        /// </summary>
        /// <param name="blockIndex">The index of block item ID.</param>
        /// <returns>Returns the characteristics record of given block index.</returns>
        CharacteristicsRecord GetCharacteristics(uint blockIndex);
    }
}
