using System.Collections.Generic;
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.Data.BlockInfoManager
{
    /// <summary>
    /// Contains maps into block instances based on blockIndex and blockReferences
    /// </summary>
    public class BlockInfoManager
    {
        /// <summary>
        /// The list is publicly settable, so callers may replace it; nothing here keeps it in step
        /// with the two index maps below.
        /// </summary>
        private IList<BlockInfo> _blocks;

        //Maps a block index into a block instance
        private readonly IDictionary<uint, uint> _blockInstanceDictionary;

        //Maps a block index into a block reference
        private readonly IDictionary<uint, ReferenceIdentifier.ReferenceIdentifier> _blockReferenceDictionary;

        /// <summary>
        /// Setting this to null makes later calls to CreateBlockInformationInstance throw when they
        /// add to it.
        /// </summary>
        public IList<BlockInfo> Blocks
        {
            get { return _blocks; }
            set { _blocks = value; }
        }

        /// <summary>
        /// Constructor for the creation of a block information manager. This instance 
        /// manages block instance mapping and creates block information cache based on block index in a device.
        /// </summary>
        public BlockInfoManager()
        {
            Blocks = new List<BlockInfo>();
            _blockInstanceDictionary = new Dictionary<uint, uint>();
            _blockReferenceDictionary = new Dictionary<uint, ReferenceIdentifier.ReferenceIdentifier>();
        }

        /// <summary>
        /// Create block information instance based on returned data 
        /// </summary>
        /// <param name="blockIndex">block index</param>
        /// <param name="blockType">block type</param>
        /// <param name="profileNumber">profile number</param>
        /// <param name="charRecord">block characteristics record</param>
        public void CreateBlockInformationInstance(uint blockIndex, BlockTypeEnum blockType, uint profileNumber, CharacteristicsRecord charRecord)
        {
            // Blocks are appended in call order with no check on blockIndex, so the same index can
            // appear more than once in the list.
            var newBlock = new BlockInfo(blockIndex, blockType, profileNumber, charRecord);
            Blocks.Add(newBlock);
        }

        /// <summary>
        /// Creates a mapping from block index to block instance
        /// </summary>
        /// <param name="blockIndex">block index</param>
        /// <param name="blockInstance">block instance</param>
        public void CreateBlockInstanceDictionary(uint blockIndex, uint blockInstance)
        {
            // Dictionary.Add throws ArgumentException if blockIndex is already mapped, so each
            // index can be registered only once.
            _blockInstanceDictionary.Add(blockIndex, blockInstance);
        }

        /// <summary>
        /// Creates a mapping from block index to block reference
        /// </summary>
        /// <param name="blockIndex">block index</param>
        /// <param name="blockReference">block reference</param>
        public void CreateBlockReferenceDictionary(uint blockIndex, IdedNonValueItemReferenceIdentifier blockReference)
        {
            // As with the instance map, a repeated blockIndex throws ArgumentException instead of
            // replacing the earlier reference.
            _blockReferenceDictionary.Add(blockIndex, blockReference);
        }

        /// <summary>
        /// Returns the instance registered through CreateBlockInstanceDictionary; an index that was
        /// never registered throws rather than returning zero.
        /// </summary>
        public uint GetBlockInstanceByIndex(uint blockIndex)
        {
            uint blockInstance = 0;

            //returns blockinstance corresponding to the blockindex
            if (!_blockInstanceDictionary.TryGetValue(blockIndex, out blockInstance))
            {
                // The message names only the missing value, not the index that was asked for.
                throw new Exception("blockInstance");
            }

            return blockInstance;
        }
    }
}
