/*
 * Builds an EddServiceWrapperBlockReference, fills it from the given BlockInfo, and hands it back
 * typed as the interop BlockReference.
 */
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;

namespace Velledex.CCS.Configuration.EddWrapperSupport.WrapperBlockReference
{
    public class EddServiceWrapperBlockReferenceFactory:IEddServiceBlockWrapperReferenceFactory
    {
        public BlockReference GetBlockWrapperReferenceReplicator(BlockInfo blockReferenceInfo)
        {
            var eddServiceTestWrapperBlockReference = new EddServiceWrapperBlockReference();
            // Filling before returning means the caller's key and characteristics queries read
            // blockReferenceInfo's values.
            eddServiceTestWrapperBlockReference.CreateWrapperBlockReference(blockReferenceInfo);
            return eddServiceTestWrapperBlockReference;
        }
    }
}
