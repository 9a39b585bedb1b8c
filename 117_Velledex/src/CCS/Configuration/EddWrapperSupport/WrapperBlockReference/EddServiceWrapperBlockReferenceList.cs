/*
 * Exposes a fixed snapshot of block references for count and index lookups;
 * CreateWrapperBlockReferenceList must run first, since BlockList is null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;

namespace Velledex.CCS.Configuration.EddWrapperSupport.WrapperBlockReference
{
	public class EddServiceWrapperBlockReferenceList : IEddServiceWrapperBlockReferenceList, BlockReferenceList
	{
		public List<BlockReference> BlockList
		{
			get;
			private set;
		}
		public void CreateWrapperBlockReferenceList(IEnumerable<BlockReference> blockList)
		{
			// ToList copies the sequence, so later changes to the source are not seen.
			BlockList = blockList.ToList();
		}
		public uint GetBlockCount()
		{
			return Convert.ToUInt32(BlockList.Count());
		}
		public void GetBlockReference(uint nIndex, out BlockReference blockRef)
		{
			blockRef = BlockList.ElementAt(Convert.ToInt32(nIndex));
		}
		public void AddChildReference(BlockReference referenceChild)
		{
			// The list is read-only through this interface; adding a child always throws.
			throw new NotSupportedException();
		}
	}
}
