/*
 * Builds a block reference list from a sequence of references, filling it before returning so
 * callers never receive an instance whose BlockList is still unset.
 */
using System.Collections.Generic;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;

namespace Velledex.CCS.Configuration.EddWrapperSupport.WrapperBlockReference
{
	public class EddServiceWrapperBlockReferenceListFactory : IEddServiceWrapperBlockReferenceListFactory
	{
		public BlockReferenceList GetWrapperBlockReferenceListReplicator(IEnumerable<BlockReference> blockList)
		{
			var wrapperBlockReferenceList = new EddServiceWrapperBlockReferenceList();

			wrapperBlockReferenceList.CreateWrapperBlockReferenceList(blockList);
			return wrapperBlockReferenceList;
		}
	}
}
