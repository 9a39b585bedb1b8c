/*
 * Holds one block's index, type and characteristics record, taken from a BlockInfo, and answers
 * the wrapper's block-reference queries from them. CreateWrapperBlockReference fills the three
 * private properties, and GetBlockReferenceKeys and GetBlockCharacteristicsRow only read what it
 * stored, so it has to run first. The block type is kept in the common BlockTypeEnum form and is
 * converted to the interop BlockEnumType by a BlockTypeResolver on each key query.
 */
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Blocks;

namespace Velledex.CCS.Configuration.EddWrapperSupport.WrapperBlockReference
{
    public class EddServiceWrapperBlockReference:IEddServiceBlockWrapperReference
    {
        private uint BlockIndex { get; set; }
        private BlockTypeEnum BlockType { get; set; }
        private CharacteristicsRecord CharRecord { get; set; }

        /// <summary>
        /// Created with each instance and used only by GetBlockReferenceKeys; the stored BlockType
        /// itself is not converted in place.
        /// </summary>
        private readonly Common.Interfaces.IBlockTypeEnumResolver _blockTypeResolver = new BlockTypeResolver();
        public void CreateWrapperBlockReference(BlockInfo blockInfo)
        {
            // BlockIndex and BlockType are value types, so these are snapshots taken once, and
            // later changes to blockInfo's properties are not seen.
            BlockIndex = blockInfo.BlockIndex;
            BlockType = blockInfo.BlockType;
            CharRecord = blockInfo.CharRecord;
        }

        public void GetBlockReferenceKeys(out uint nBlockIndex, out BlockEnumType type)
        {
            nBlockIndex = BlockIndex;
            type = _blockTypeResolver.ResolveEddWrapperBlockEnumType(BlockType);
        }

        /// <summary>
        /// Each listed member returns the CharRecord member of the same name, boxed as object, so
        /// callers must cast to that member's own type. Any other CharRecordMember value falls to
        /// default and yields null.
        /// </summary>
        public void GetBlockCharacteristicsRow(CharRecordMember membertype, out object value)
        {
            switch (membertype)
            {
                case CharRecordMember.NumOfView4:
                    value = CharRecord.NumOfView4;
                    break;
                case CharRecordMember.NumOfParams:
                    value = CharRecord.NumOfParams;
                    break;
                case CharRecordMember.DDItemId:
                    value = CharRecord.DDItemId;
                    break;
                case CharRecordMember.Profile:
                    value = CharRecord.Profile;
                    break;
                case CharRecordMember.Tag:
                    value = CharRecord.Tag;
                    break;
                case CharRecordMember.PeriodOfExec:
                    value = CharRecord.PeriodOfExec;
                    break;
                case CharRecordMember.ViewIndex:
                    value = CharRecord.ViewIndex;
                    break;
                case CharRecordMember.NextFB:
                    value = CharRecord.NextFB;
                    break;
                case CharRecordMember.DDMemberId:
                    value = CharRecord.DDMemberId;
                    break;
                case CharRecordMember.ProfileRev:
                    value = CharRecord.ProfileRev;
                    break;
                case CharRecordMember.NumOfView3:
                    value = CharRecord.NumOfView3;
                    break;
                case CharRecordMember.DDRevision:
                    value = CharRecord.DDRevision;
                    break;
                case CharRecordMember.ExecTime:
                    value = CharRecord.ExecTime;
                    break;
                default:
                    value = null;
                    break;
            }
        }
    }
}
