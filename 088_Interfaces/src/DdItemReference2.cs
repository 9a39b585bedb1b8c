/*
 * Wraps a DD item reference identifier so that items can be compared by equivalence.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

public class DdItemReference2:IEquivalent
{
	public DdItemReference2(DdItemReferenceIdentifier referenceIdentifier)
	{
		ReferenceIdentifier = referenceIdentifier;
	}

	public DdItemReferenceIdentifier ReferenceIdentifier { get; private set; }

	/// <summary>
	/// Returns false when other is null or any other IEquivalent type, because the as cast yields
	/// null; otherwise compares the two identifiers with Equals on ReferenceIdentifier.
	/// </summary>
	public bool IsEquivalentTo(IEquivalent other)
	{
		bool result = false;
		DdItemReference2 item = other as DdItemReference2;
		if (item != null)
		{
			result = ((ReferenceIdentifier)ReferenceIdentifier).Equals((ReferenceIdentifier)item.ReferenceIdentifier);
		}
		return result;
	}
}
