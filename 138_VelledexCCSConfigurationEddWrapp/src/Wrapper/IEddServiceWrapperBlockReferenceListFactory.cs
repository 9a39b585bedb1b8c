/*
 * Packs a sequence of wrapper block references into the wrapper's block reference list type.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    public interface IEddServiceWrapperBlockReferenceListFactory
    {
        BlockReferenceList GetWrapperBlockReferenceListReplicator(IEnumerable<BlockReference> blockList);
    }
}
