using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.Data.BlockInfoManager
{
    /// <summary>
    /// An object to conntain block info, including block reference, block type, and 
    /// block profile number as well as the characteristics record.
    /// </summary>
    [PublicAPI]
    [ExcludeFromCodeCoverage]
    public class BlockInfo
    {
        UInt32 blockIndex;
        BlockTypeEnum blockType;
        UInt32 profileNumber;
        CharacteristicsRecord charRecord;

        /// <summary>
        /// Block index - a reference into the UIF file for this block
        /// </summary>
        public UInt32 BlockIndex
        {
            get { return blockIndex; }
            // The setters are public and unchecked, so the constructor's rules hold only until a
            // property is reassigned.
            set
            {
                blockIndex = value;
            }
        }

        /// <summary>
        /// Block type - logical block or physical block (character block in UIF OFF file).
        /// </summary>
        public BlockTypeEnum BlockType
        {
            get { return blockType; }
            set
            {
                blockType = value;
            }
        }

        /// <summary>
        /// Profile number - all physical blocks carry a profile number.
        /// </summary>
        public UInt32 ProfileNumber
        {
            get { return profileNumber; }
            set
            {
                profileNumber = value;
            }
        }

        /// <summary>
        /// Characteristics Record - all physical blocks have characteristics
        /// </summary>
        public CharacteristicsRecord CharRecord
        {
            get { return charRecord; }
            set
            {
                charRecord = value;
            }
        }

        /// <summary>
        /// Constructor for block info record.
        /// </summary>
        /// <param name="blockIndex">index to UIF table</param>
        /// <param name="blockType">logical or physical</param>
        /// <param name="profileNumber">profile of this block</param>
        /// <param name="charRecord">characteristics of this block</param>
        public  BlockInfo(
            uint blockIndex, 
            BlockTypeEnum blockType,
            uint profileNumber, 
            CharacteristicsRecord charRecord)
        {
            // Index 0 is refused, so a constructed record always has a non-zero index. It is
            // reported with ArgumentNullException.
            if (blockIndex == 0)
            {
                throw new ArgumentNullException("blockIndex");
            }
            // Undefined is refused, so construction accepts only a concrete block type.
            if (blockType == BlockTypeEnum.Undefined)
            {
                throw new ArgumentOutOfRangeException("blockType");
            }
            // A characteristics record is required for every block, whatever its type.
            if (charRecord == null)
            {
                throw new ArgumentNullException("charRecord");
            }

            BlockIndex = blockIndex;
            BlockType = blockType;
            // The profile number is not checked, so 0 is accepted.
            ProfileNumber = profileNumber;
            CharRecord = charRecord;
        }
     
    }
}
