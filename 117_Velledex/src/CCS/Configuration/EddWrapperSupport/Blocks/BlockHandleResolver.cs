/*
 * Keeps lookup tables for a device's blocks, filled by CreateBlockInstanceDictionary from
 * instance-to-BlockInfo pairs and a name table keyed by item id and block index. Each block is
 * stored three ways: instance number to BlockInfo, (item id, index) to name, and name to an
 * EddServiceReference built for it. The getters then translate between instance, index, name and
 * reference. All of them read tables that stay empty until that method has run, and failed lookups
 * throw rather than return a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Blocks
{
    public class BlockHandleResolver : IBlockHandleResolver
    {
        /// <summary>
        /// Maps each instance number to the BlockInfo given for it, and is the source for the
        /// index, type, item id and characteristics getters.
        /// </summary>
        private readonly IDictionary<int, BlockInfo> _blockInstanceDictionary;
        private readonly IDictionary<string, EddServiceReference> _blockReferenceDictionary;
        /// <summary>
        /// Tuple keys compare by value, so a freshly built pair with the same item id and index
        /// finds an existing entry.
        /// </summary>
        private readonly IDictionary<Tuple<uint, uint>, string> _blockIdNameDictionary;

        public BlockHandleResolver()
        {
            _blockInstanceDictionary = new Dictionary<int, BlockInfo>();
            _blockReferenceDictionary = new Dictionary<string, EddServiceReference>();
            _blockIdNameDictionary = new Dictionary<Tuple<uint, uint>, string>();
        }

        public string GetBlockName(uint blockItemId, uint blockIndex)
        {
            var combo = new Tuple<uint, uint>(blockItemId, blockIndex);
            // An absent pair and a pair stored with a null name are reported as separate errors.
            if (!_blockIdNameDictionary.ContainsKey(combo))
            {
                throw new InvalidOperationException(string.Format("The combination of BlockItemId: {0} and BlockIndex: {1} does not exist.", blockItemId, blockIndex));
            }

            var blockName = _blockIdNameDictionary[combo];
            if (blockName == null)
            {
                throw new InvalidOperationException(string.Format("Block name is not found for BlockItemId = {0} and BlockIndex = {1}", blockItemId, blockIndex));
            }

            return blockName;
        }

        public void CreateBlockInstanceDictionary(IEnumerable<Tuple<int, BlockInfo>> blockMappings, IDictionary<Tuple<uint, uint>, string> blockIdNameMappings)
        {
            // The input is materialised once, so the count and the indexed access below walk one
            // fixed list.
            var newBlockMappings = blockMappings.ToList();
            var count = newBlockMappings.Count;

            // block names, block refs and block indexes
            for (var i = 0; i < count; i++)
            {
                // The instance entry is written before the name check below, so a block with no
                // name still leaves its instance stored when the throw happens. Add also throws on
                // a repeated instance number, and entries made for earlier blocks stay in place.
                _blockInstanceDictionary.Add(newBlockMappings[i].Item1, newBlockMappings[i].Item2);

                // block ids for each block name
                var blockItemId = newBlockMappings[i].Item2.CharRecord.DDItemId;
                var blockIndex = newBlockMappings[i].Item2.BlockIndex;

                // For example, a BlockInfo with DDItemId 100 and BlockIndex 2 gives the key (100,
                // 2). If the name table maps that key to "RB", the block is stored as (100, 2) to
                // "RB" and as "RB" to its reference.
                var comboId = new Tuple<uint, uint>(blockItemId, blockIndex);
                if (!blockIdNameMappings.ContainsKey(comboId))
                {
                    throw new InvalidOperationException(string.Format("Name is not found for Block with ItemId = {0} and Index = {1}", blockItemId, blockIndex));
                }

                _blockIdNameDictionary.Add(comboId, blockIdNameMappings[comboId]);
                // The reference table is keyed by name, so two blocks sharing a name make Add
                // throw.
                _blockReferenceDictionary.Add(blockIdNameMappings[comboId], MakeReferenceIdentifierForBlock(newBlockMappings[i].Item2.CharRecord.DDItemId, newBlockMappings[i].Item2.BlockIndex, blockIdNameMappings[comboId], newBlockMappings[i].Item2.BlockType, newBlockMappings[i].Item2.ProfileNumber));
            }
        }

        private EddServiceReference MakeReferenceIdentifierForBlock(uint blockItemId, uint blockIndex, string blockName, BlockTypeEnum blockType, uint profileNumber)
        {
            // The compound key holds the item id element first and the index element second.
            var idElement = new ReferenceIdentifierElement(ItemTypeEnum.BlockIndex, blockItemId);
            var indexElement = new ReferenceIdentifierElement(ItemTypeEnum.Block, blockIndex);
            var blockKey = new CompoundKey(new List<ReferenceIdentifierElement>() { idElement, indexElement });

            // Four features are attached: name, index, type and profile number, each built with
            // the flag set to true.
            var blockRefFeatureList = new Dictionary<FeatureType, IFeature>();
            var nameFeature = new Feature(FeatureType.BlockName, blockName, true);
            blockRefFeatureList.Add(FeatureType.BlockName, nameFeature);
            blockRefFeatureList.Add(FeatureType.BlockIndex, new Feature(FeatureType.BlockIndex, blockIndex, true));
            blockRefFeatureList.Add(FeatureType.BlockType, new Feature(FeatureType.BlockType, blockType, true));
            blockRefFeatureList.Add(FeatureType.ProfileNumber, new Feature(FeatureType.ProfileNumber, profileNumber, true));
            return new EddServiceReference(new EddServiceReferenceIdentifier(ItemTypeEnum.Block, blockKey), blockRefFeatureList);
        }

        public int GetBlockInstanceByIndex(uint blockIndex)
        {
            // This is a linear scan that returns the first instance whose BlockIndex matches. When
            // several instances share an index, the result follows dictionary enumeration order.
            foreach (var blockRef in _blockInstanceDictionary)
            {
                if (blockRef.Value.BlockIndex == blockIndex)
                {
                    return blockRef.Key;
                }
            }

            throw new InvalidOperationException(string.Format("BlockIndex [{0}] not found", blockIndex));
        }

        public EddServiceReference GetResourceBlock()
        {
            // Takes the first block typed Resource and reaches its reference through its name, so
            // the name table and the reference table must both hold that block.
            foreach (var blockRef in _blockInstanceDictionary)
            {
                if (blockRef.Value.BlockType == BlockTypeEnum.Resource)
                {
                    string name = GetBlockName(blockRef.Value.CharRecord.DDItemId, blockRef.Value.BlockIndex);
                    return GetBlockReferenceByName(name);
                }
            }

            throw new Velledex.CCS.Common.Status.StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.InvalidParameterForQuery), "unable to locate the resource block");
        }

        public EddServiceReference GetBlockReferenceByName(string blockName)
        {
            EddServiceReference foundRef;
            // A missing name throws a plain Exception whose message is just the text blockName,
            // and a null name makes TryGetValue throw ArgumentNullException.
            if (!_blockReferenceDictionary.TryGetValue(blockName, out foundRef))
            {
                throw new Exception("blockName");
            }

            return foundRef;
        }

        public IEnumerable<EddServiceReference> GetBlockSet()
        {
            // ToList copies the values into a new list, so later additions to the table do not
            // appear in a list already returned.
            return _blockReferenceDictionary.Values.ToList();
        }

        public uint GetBlockIndexByInstance(int blockInstance)
        {
            // The indexer throws KeyNotFoundException for an instance number that was never added,
            // and the two getters below behave the same way.
            return _blockInstanceDictionary[blockInstance].BlockIndex;
        }

        public BlockTypeEnum GetBlockTypeByInstance(int blockInstance)
        {
            return _blockInstanceDictionary[blockInstance].BlockType;
        }

        public uint GetBlockItemIdByInstance(int blockInstance)
        {
            return _blockInstanceDictionary[blockInstance].CharRecord.DDItemId;
        }

        public CharacteristicsRecord GetCharacteristics(uint blockIndex)
        {
            // The index is first turned into an instance by the scan above, which throws
            // InvalidOperationException for an unknown index; then that instance's record is read.
            return _blockInstanceDictionary[GetBlockInstanceByIndex(blockIndex)].CharRecord;
        }
    }
}
