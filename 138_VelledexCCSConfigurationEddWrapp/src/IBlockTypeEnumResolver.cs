/*
 * Maps the block-info manager's block type, not this namespace's BlockTypeEnum, onto the wrapper's
 * block enumeration.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces
{
    public interface IBlockTypeEnumResolver
    {
        BlockEnumType ResolveEddWrapperBlockEnumType(Velledex.CCS.Common.Data.BlockInfoManager.BlockTypeEnum blockType);
    }
}
