/*
 * Holds two sequences of IdedValueItemReferenceIdentifier, fixed at construction.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

public class ReferenceItemLists
{
	private IEnumerable<IdedValueItemReferenceIdentifier> onlineDataSourceItems;

	private IEnumerable<IdedValueItemReferenceIdentifier> offlineDataSourceItems;

	public IEnumerable<IdedValueItemReferenceIdentifier> FirstItems
	{
		get
		{
			return onlineDataSourceItems;
		}
		private set
		{
			onlineDataSourceItems = value;
		}
	}

	public IEnumerable<IdedValueItemReferenceIdentifier> SecondItems
	{
		get
		{
			return offlineDataSourceItems;
		}
		private set
		{
			offlineDataSourceItems = value;
		}
	}

	/// <summary>
	/// The first parameter becomes FirstItems and the second SecondItems. Both sequences are stored
	/// as given, without null checks or copying, so a later change to a backing collection shows
	/// through.
	/// </summary>
	public ReferenceItemLists(IEnumerable<IdedValueItemReferenceIdentifier> onlineDataSourceItems, IEnumerable<IdedValueItemReferenceIdentifier> offlineDataSourceItems)
	{
		FirstItems = onlineDataSourceItems;
		SecondItems = offlineDataSourceItems;
	}
}
