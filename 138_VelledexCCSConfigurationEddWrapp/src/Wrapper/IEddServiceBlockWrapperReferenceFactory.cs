/*
 * Produces the wrapper's block reference for a block info record.
 */
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    public interface IEddServiceBlockWrapperReferenceFactory
    {
        BlockReference GetBlockWrapperReferenceReplicator(BlockInfo blockInfo);
    }
}
