using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Data;

public class WorkspaceBlock : DataItemBase, IBlock, IDataItem
{
	private IDataItemFactory dataItemFactory;

	private readonly Dictionary<uint, IDataItem> dataItems;

	private List<ReferenceIdentifierElement> parentKeyElements;

	private IDataItemFactory DataItemFactory //Gets or sets the item factory used to create objects of concrete implementations of IDataItem
	{
		get
		{
			return this.dataItemFactory;
		}
		set
		{
			this.dataItemFactory = value;
		}
	}

	private List<ReferenceIdentifierElement> ParentKeyElements //Gets or sets the key elements of the parent of this logical-subindex
	{
		get
		{
			return this.parentKeyElements;
		}
		set
		{
			this.parentKeyElements = value;
		}
	}

	public WorkspaceBlock(IDataItemFactory dataItemFactory, uint logicalSubindex, List<ReferenceIdentifierElement> parentKeyElements)
		: base(logicalSubindex, ItemTypeEnum.BlockIndex, parentKeyElements)
	{
		if (dataItemFactory == null)
		{
			throw new ArgumentNullException("dataItemFactory");
		}
		DataItemFactory = dataItemFactory;
		ItemId = logicalSubindex;
		ParentKeyElements = parentKeyElements;
		dataItems = new Dictionary<uint, IDataItem>();
	}

	/// <summary>
	/// Gets the DataItem associated with the keyElementList. If the data item does not exist yet, it will be created.
	/// </summary>
	/// <param name="systemId">Passed on to the block-indexed data item.</param>
	/// <param name="startingKeyElements">The keyElementList contains 2 ReferenceIdentifierElements: one for the logical-subindex of the block containing this data item (should be the same as for the local block variable), and one for the block-index (again should be the same as for the local block variable).</param>
	/// <param name="eddService">IDD Service used to get element RIDs.</param>
	/// <param name="context">Call handle context to pass to functions like IddService.GetElementRids().</param>
	/// <returns>itself if the key elements name only the block, otherwise the block-indexed data item.</returns>
	public override IDataItem Create(SystemId systemId, List<ReferenceIdentifierElement> startingKeyElements, IEddService eddService, CallHandleContext context)
	{
		if (systemId == null)
		{
			throw new ArgumentNullException("systemId");
		}

		if (eddService == null)
		{
			throw new ArgumentNullException("eddService");
		}

		if (startingKeyElements == null)
		{
			throw new ArgumentNullException("startingKeyElements");
		}
		// A count of 0 is rejected here, before indexing element 0; any count of 1 or more passes,
		// so the first condition adds nothing beyond the second.
		if (startingKeyElements.Count != 1 && startingKeyElements.Count < 2)
		{
			throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BadKeyListContent), "keyElements' contents");
		}

		ReferenceIdentifierElement referenceIdentifierElement = startingKeyElements[0];
		ValidateItemId(ItemId, referenceIdentifierElement.ItemId); //logicalSubindex
		ValidateItemType(ItemTypeEnum.BlockIndex, referenceIdentifierElement.ItemType);

		// A single key element names only this block, so the block itself is the result and no
		// child item is created.
		if (startingKeyElements.Count == 1)
		{
			return this;
		}
		if (startingKeyElements[1].ItemType != ItemTypeEnum.Block)
		{
			throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.MoreKeyElementsNeeded), "The second element of keyElementList must be a Block.");
		}

		IDataItem dataItem;
		// Lookup and insertion happen under one lock so two callers asking for the same block
		// index get one shared item instead of racing to add it, which would make Dictionary.Add
		// throw.
		lock (dataItems)
		{
			uint itemId = startingKeyElements[1].ItemId; //The blockIndex of the block
			if (!dataItems.TryGetValue(itemId, out dataItem))
			{
				// The child's parent path is a copy of this block's parent path plus this block's
				// own element, so the child can extend it without changing ParentKeyElements.
				List<ReferenceIdentifierElement> list = new List<ReferenceIdentifierElement>();
				if (ParentKeyElements != null)
				{
					list = ParentKeyElements.ToList();
				}
				// Only element 0 (the block) is appended; the block-index element is the child's
				// own id and is passed separately.
				list.AddRange(startingKeyElements.GetRange(0, 1));

				dataItem = DataItemFactory.CreateDataItem(startingKeyElements[1].ItemType, startingKeyElements[1].ItemId, eddService, context, list);
				dataItems.Add(itemId, dataItem);
			}
		}

		// The child receives the key path starting at its own block-index element, e.g. a path of
		// 3 elements becomes elements 1..2.
		return dataItem.Create(systemId, startingKeyElements.GetRange(1, startingKeyElements.Count - 1), eddService, context);
	}

	public override IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality)
	{
		List<IVariable> list = new List<IVariable>();

		Dictionary<uint, IDataItem> dictionary = dataItems;
		// The lock is held while every child marks its quality, so no item can be added or removed
		// during the enumeration.
		lock (dictionary)
		{
			foreach (KeyValuePair<uint, IDataItem> item in dataItems)
			{
				list.AddRange(item.Value.SetQualityBelow(exceptedParamRefIds, quality));
			}
		}
		return list;
	}

	public override bool Remove(List<ReferenceIdentifierElement> keyElements)
	{
		if (keyElements != null)
		{
			if (keyElements.Count >= 2)
			{
				ReferenceIdentifierElement referenceIdentifierElement = keyElements[0];
				ValidateItemId(ItemId, referenceIdentifierElement.ItemId); //logicalSubindex
				ValidateItemType(ItemTypeEnum.BlockIndex, referenceIdentifierElement.ItemType);

				uint itemId = keyElements[1].ItemId;
				bool result;
				Dictionary<uint, IDataItem> dictionary = dataItems;
				lock (dictionary)
				{
					// An unknown block index returns false rather than throwing, so removing an
					// absent item is not an error.
					if (!dataItems.TryGetValue(itemId, out IDataItem value))
					{
						result = false;
					}
					else if (keyElements.Count == 2)
					{
						dataItems.Remove(itemId);
						result = true;
					}
					else
					{
						result = value.Remove(keyElements.GetRange(1, keyElements.Count - 1));
					}
				}
				return result;
			}
			throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BadKeyListContent), "keyElements' contents");
		}
		throw new ArgumentNullException("keyElements");
	}

	public override List<KeyedValue> BuildModifiedKeyedValues()
	{
		List<KeyedValue> keyedValues = new List<KeyedValue>();

		// The children are copied under the lock on dataItems, then enumerated from the copy.
		List<KeyValuePair<uint, IDataItem>> children;
		lock (dataItems)
		{
			children = dataItems.ToList();
		}
		foreach (KeyValuePair<uint, IDataItem> child in children)
		{
			List<KeyedValue> modifiedKeyedValues = child.Value.BuildModifiedKeyedValues();
			// A child returns null when it has nothing modified; such children are skipped.
			if (modifiedKeyedValues == null)
			{
				continue;
			}
			foreach (KeyedValue modifiedKeyedValue in modifiedKeyedValues)
			{
				// Each child key is prefixed with this block's element, so a child key [Block
				// 3, x] becomes [BlockIndex n, Block 3, x].
				List<ReferenceIdentifierElement> keyElements = new List<ReferenceIdentifierElement>();
				keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.BlockIndex, ItemId));
				keyElements.AddRange(modifiedKeyedValue.Key.KeyElements);

				keyedValues.Add(new KeyedValue(new CompoundKey(keyElements), modifiedKeyedValue.Parameter));
			}
		}
		// Returns null rather than an empty list when nothing was modified, matching how the
		// children signal it.
		if (keyedValues.Count != 0)
		{
			return keyedValues;
		}
		return null;
	}

	///Not a list
	public override IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid, DdItemReferenceIdentifier typeRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
	{
		throw new InvalidOperationException();
	}

	public override IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier rid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
	{
		throw new InvalidOperationException();
	}

	public override IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
	{
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Gets the data item associated with the key elements.
	/// </summary>
	/// <param name="systemId">Passed on to the block-indexed data item.</param>
	/// <param name="keyElementList">The keyElementList contains 2 ReferenceIdentifierElements: one for the logical-subindex of the block containing this data item (should be the same as for the local block variable), and one for the block-index (again should be the same as for the local block variable).</param>
	/// <returns>itself if it is a block, a data item if it is a block indexed item.</returns>
	public override IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElementList)
	{
		if (systemId == null)
		{
			throw new ArgumentNullException("systemId");
		}

		if (keyElementList == null)
		{
			throw new ArgumentNullException("keyElementList");
		}

		// No count check here: an empty list throws when element 0 is read.
		ReferenceIdentifierElement referenceIdentifierElement = keyElementList[0];
		ValidateItemId(ItemId, referenceIdentifierElement.ItemId); //logicalSubindex
		ValidateItemType(ItemTypeEnum.BlockIndex, referenceIdentifierElement.ItemType);

		if (keyElementList.Count == 1)
		{
			return this;
		}

		IDataItem value;
		lock (dataItems)
		{
			// Only the lookup is locked; the nested Get runs after the lock is released. A missing
			// block index returns null instead of creating the item, unlike Create.
			if (!dataItems.TryGetValue(keyElementList[1].ItemId, out value))
			{
				return null;
			}
		}
		return value.Get(systemId, keyElementList.GetRange(1, keyElementList.Count - 1));
	}
}
