/*
 * Keeps the workspace storage for one list item as a growable list of child data items indexed by
 * list position, where a null slot means that position has no stored child yet. Key paths are read
 * as the list's own key, a second key this code does not inspect, an Index key, then the child's
 * keys. Create, Get and Remove check the head, pick the slot from the Index key and pass the rest
 * to the child, and BuildModifiedKeyedValues puts the same prefix back on child keys. Create also
 * records the list count and any count variable with its type, which ListInsert and
 * ListDeleteElementAt read later, so those checks only apply once Create has run. The rid-building
 * methods ask the EDD service for the element type and delegate each position to a child item made
 * by the factory.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents the workspace storage of a list.
/// </summary>
public class ListDataItem : DataItemBase, IList, IDataItem
{
    /// <summary>
    /// Model Data Item Factory
    /// </summary>
    private IDataItemFactory dataItemFactory;

    /// <summary>
    /// List of items
    /// </summary>
    private List<IDataItem> workspaceItems;

    /// <summary>
    /// List key elements
    /// </summary>
    private List<ReferenceIdentifierElement> keyElements;

    /// <summary>
    /// List count
    /// </summary>
    private uint listCount;

    /// <summary>
    /// List count variable rid
    /// </summary>
    private DdItemReferenceIdentifier listCountVariableRid;

    /// <summary>
    /// Count type
    /// </summary>
    private VariableTypeEnum countParameterType;

    /// <summary>
    /// Gets or sets the Model Data Item Factory
    /// </summary>
    private IDataItemFactory DataItemFactory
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

    /// <summary>
    /// Gets or sets the list key elements
    /// </summary>
    private new List<ReferenceIdentifierElement> KeyElements
    {
        get
        {
            // The property is declared new, so it hides the base member of the same name; code
            // written against the base class reads the base member, not this field.
            return this.keyElements;
        }

        set
        {
            this.keyElements = value;
        }
    }

    /// <summary>
    /// Gets the number of items in the internal collection
    /// </summary>
    public uint Count
    {
        get
        {
            // Counts every slot, including empty ones, so on an empty list a Create for index 5
            // leaves Count at 6 even though only one child exists.
            return (uint)this.workspaceItems.Count;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ListDataItem"/> class.
    /// </summary>
    /// <param name="dataItemFactory">Model Data Item Factory</param>
    /// <param name="itemId">Item Id of LOCAL LIST Object</param>
    /// <param name="eddService">Edd Service</param>
    /// <param name="keyElements">Key Reference Id</param>
    public ListDataItem(IDataItemFactory dataItemFactory, uint itemId, IEddService eddService, List<ReferenceIdentifierElement> keyElements)
        : base(itemId, ItemTypeEnum.List, keyElements)
    {
        // Only the factory is checked; keyElements may be null, and Create then builds child paths
        // from an empty prefix.
        if (dataItemFactory == null)
        {
            throw new ArgumentNullException("dataItemFactory");
        }

        this.dataItemFactory = dataItemFactory;
        this.ItemId = itemId;
        // Stores the key path from the root down to this list, which Create and the rid builders
        // pass on to every child they make.
        this.KeyElements = keyElements;

        // A new list has no slots; they are added on demand by Create, ListInsert and the rid
        // builders.
        this.workspaceItems = new List<IDataItem>();
    }

    /// <summary>
    /// Creates the ValueItem instance at the end of the keyElement heirarchy
    /// </summary>
    /// <param name="systemId">System Id</param>
    /// <param name="startingKeyElements">Key Elements</param>
    /// <param name="eddService">Edd Service</param>
    /// <param name="context">The call chain context.</param>
    /// <returns>ValueItem instance at the end of the keyElement heirarchy</returns>
    /// <exception cref="ArgumentNullException">Thrown when systemId, eddService or startingKeyElements are null</exception>
    public override IDataItem Create(SystemId systemId, List<ReferenceIdentifierElement> startingKeyElements, IEddService eddService, CallHandleContext context)
    {
        // All three arguments are required; context is passed through unchecked.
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

        // Attribute and AttributeMember keys are dropped before navigation, so only structural
        // keys are counted and indexed below; the kept keys are copied as new elements carrying
        // only type and id.
        List<ReferenceIdentifierElement> remainingKeyElements = new List<ReferenceIdentifierElement>();

        for (int indexKey = 0; indexKey < startingKeyElements.Count; indexKey++)
        {
            if (startingKeyElements[indexKey].ItemType == ItemTypeEnum.Attribute || startingKeyElements[indexKey].ItemType == ItemTypeEnum.AttributeMember)
            {
                continue;
            }

            remainingKeyElements.Add(new ReferenceIdentifierElement(startingKeyElements[indexKey].ItemType, startingKeyElements[indexKey].ItemId));
        }

        // One key addresses the list itself; any longer path is expected to carry the list key,
        // the second key, the Index key and the child's keys.
        if (remainingKeyElements.Count != 1 && remainingKeyElements.Count < 3)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidKeys), "KeyElements' contents");
        }

        // The first remaining key must name this list by id and by the List item type.
        var listSpecifier = remainingKeyElements[0];
        this.ValidateItemId(this.ItemId, listSpecifier.ItemId);
        this.ValidateItemType(ItemTypeEnum.List, listSpecifier.ItemType);

        // The list count is written through the out argument on every call; a non-null result
        // describes the variable that holds the count.
        var countInfo = eddService.GetListCount(this.ItemRid, context, out this.listCount);

        if (countInfo != null)
        {
            var builder = new ReferenceIdentifierBuilder();
            // The count variable rid is kept so ListInsert can check that the variable is local
            // and GetListCount can report the new count to it.
            this.listCountVariableRid = builder.MakeFullValueReferenceIdentifier(countInfo.ResolvedItemType, countInfo.AttributeAccessKey, countInfo.AttributeAccessKey);

            var parameterTypeAndSize = eddService.GetParameterTypeAndSize(this.listCountVariableRid as IdedValueItemReferenceIdentifier, context);
            this.countParameterType = parameterTypeAndSize.Type;

            // Only Integer and UnsignedInteger count variables are accepted, because GetListCount
            // reports the count as an int or a uint.
            if (this.countParameterType != VariableTypeEnum.Integer && this.countParameterType != VariableTypeEnum.UnsignedInteger)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.TypeMismatch), "List count variable must be of type integer or unsigned integer.");
            }
        }

        // The list itself is the target, after the count state above has been refreshed.
        if (remainingKeyElements.Count == 1)
        {
            return this;
        }

        // The third remaining key holds the position; its id is the zero-based slot index.
        var indexList = (int)remainingKeyElements[2].ItemId;
        var internalList = this.workspaceItems;

        IDataItem childItem = null;

        // Growing the list, filling a slot and recursing happen under one lock on the slot list,
        // the same object Get, Remove, SetQualityBelow and BuildModifiedKeyedValues lock.
        lock (internalList)
        {
            // Bounds are only checked when the slot does not exist yet; an index inside the
            // current slots is always accepted.
            if (indexList >= this.workspaceItems.Count)
            {
                // A fixed count wins over capacity: with listCount 4, index 4 or above is out of
                // bounds.
                if (this.listCount > 0)
                {
                    if (indexList >= this.listCount)
                    {
                        throw new StatusException(new Status(StatusCodes.ConfigurationStatusCode.ParameterValueOutOfBounds, StatusType.Error, false));
                    }
                }
                else if (this.ReadAttribute(eddService, AttributeNameEnum.Capacity, context, out object capacityValue).IsSuccessful)
                {
                    // With no fixed count, a capacity above zero bounds the index, so capacity 3
                    // rejects index 3; a capacity of 0 or a failed read leaves it unbounded.
                    uint capacity = Convert.ToUInt32(capacityValue);

                    if (capacity > 0 && indexList >= capacity)
                    {
                        throw new StatusException(new Status(StatusCodes.ConfigurationStatusCode.ParameterValueOutOfBounds, StatusType.Error, false));
                    }
                }

                // Pads with empty slots up to and including the index: with 2 slots and index 5,
                // missingSlots is 5 - 2 + 1 = 4, giving 6 slots.
                int missingSlots = indexList - this.workspaceItems.Count + 1;

                for (int slot = 0; slot < missingSlots; slot++)
                {
                    this.workspaceItems.Add(null);
                }
            }

            // An existing child is reused, so repeated Create calls on one index share one item.
            childItem = this.workspaceItems[indexList];

            if (childItem == null)
            {
                // ToList copies this list's path so appending does not change the stored
                // KeyElements.
                List<ReferenceIdentifierElement> remainingKeys = this.KeyElements == null ? new List<ReferenceIdentifierElement>() : this.KeyElements.ToList();
                // The child's path is this list's path plus the list, second and Index keys, which
                // places the child under this exact position.
                remainingKeys.AddRange(remainingKeyElements.GetRange(0, 3));
                // The fourth key gives the type and id of the child item that the factory builds.
                childItem = this.DataItemFactory.CreateDataItem(remainingKeyElements[3].ItemType, remainingKeyElements[3].ItemId, eddService, context, remainingKeys);
                this.workspaceItems[indexList] = childItem;
            }

            // Recurses with the path starting at the child's own key, so the child sees its key
            // first just as this list did.
            return childItem.Create(systemId, remainingKeyElements.GetRange(3, remainingKeyElements.Count - 3), eddService, context);
        }
    }

    /// <summary>
    /// Gets a reference to the storage referenced by the key elements
    /// </summary>
    /// <param name="systemId">Identified object from which to get</param>
    /// <param name="keyElements">List of element to walk through to find the destination storage</param>
    /// <returns>The storage object referenced by the key elements list</returns>
    public override IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElements)
    {
        // Unlike Create, Get does not strip attribute keys, so the key count rule applies to the
        // path as given.
        if (systemId == null)
        {
            throw new ArgumentNullException("systemId");
        }

        if (keyElements == null)
        {
            throw new ArgumentNullException("keyElements");
        }

        if (keyElements.Count != 1 && keyElements.Count < 3)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidKeys), "KeyElements' contents");
        }

        ReferenceIdentifierElement specifier = keyElements[0];
        this.ValidateItemId(this.ItemId, specifier.ItemId);
        this.ValidateItemType(ItemTypeEnum.List, specifier.ItemType);

        // A single key returns the list itself without touching the slots.
        if (keyElements.Count == 1)
        {
            return this;
        }

        // The third key selects the slot, as in Create.
        int indexList = (int)keyElements[2].ItemId;
        IList<IDataItem> internalList = this.workspaceItems;

        lock (internalList)
        {
            IDataItem itemNode;
            if (indexList >= this.workspaceItems.Count)
            {
                itemNode = null;
            }
            else
            {
                itemNode = this.workspaceItems[indexList];
            }

            // A position past the end or an empty slot yields null instead of throwing; otherwise
            // the child resolves the rest of the path from its own key.
            return itemNode == null ? null : itemNode.Get(systemId, keyElements.GetRange(3, keyElements.Count - 3));
        }
    }

    /// <summary>
    /// Visits the unqueried queried items in the model and sets their data quality below the specified value
    /// </summary>
    /// <param name="exceptedParamRefIds">exceptions to bad quallity</param>
    /// <param name="quality">data quality being assigned</param>
    /// <returns> the list of variable whos data quality has been changed to bad</returns>
    public override IEnumerable<IVariable> SetQualityBelow(
        List<IdedValueItemReferenceIdentifier> exceptedParamRefIds,
        DataQuality quality)
    {
        // Collects the variables from every child that reports them, in slot order.
        var unqueriedVariables = new List<IVariable>();

        IList<IDataItem> internalList = this.workspaceItems;

        lock (internalList)
        {
            // Empty slots are skipped, so positions never created contribute nothing.
            for (uint indexList = 0; indexList < internalList.Count; indexList++)
            {
                var keyedValue = internalList[(int)indexList];

                if (keyedValue == null)
                {
                    continue;
                }

                unqueriedVariables.AddRange(
                    keyedValue.SetQualityBelow(
                        exceptedParamRefIds,
                        quality));
            }
        }

        return unqueriedVariables;
    }

    /// <summary>
    /// Removes a storage reference and release the memory
    /// </summary>
    /// <param name="keyElements">List of element to walk through to find the destination storage</param>
    /// <returns>True if found and removed</returns>
    public override bool Remove(List<ReferenceIdentifierElement> keyElements)
    {
        // Remove always needs a path into an element; the list itself cannot be removed through
        // this method.
        if (keyElements == null)
        {
            throw new ArgumentNullException("keyElements");
        }

        if (keyElements.Count < 4)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidKeys), "KeyElements' contents");
        }

        ReferenceIdentifierElement specifier = keyElements[0];
        this.ValidateItemId(this.ItemId, specifier.ItemId);
        this.ValidateItemType(ItemTypeEnum.List, specifier.ItemType);

        // Convert.ToInt32 throws an OverflowException for ids above int.MaxValue rather than
        // wrapping.
        int indexList = Convert.ToInt32(keyElements[2].ItemId);
        IList<IDataItem> internalList = this.workspaceItems;

        lock (internalList)
        {
            // A position past the end is reported as not found.
            if (indexList >= this.workspaceItems.Count)
            {
                return false;
            }

            IDataItem itemNode = this.workspaceItems[indexList];
            if (itemNode != null)
            {
                // With exactly four keys the element itself is the target: its slot is cleared to
                // null and kept, so later positions keep their indexes.
                if (keyElements.Count == 4)
                {
                    this.workspaceItems[indexList] = null;
                    return true;
                }

                // Deeper paths are handed to the child, starting at its own key, and its result is
                // returned.
                return itemNode.Remove(keyElements.GetRange(3, keyElements.Count - 3));
            }

            // An empty slot means nothing was stored there, so nothing is removed.
            return false;
        }
    }

    /// <summary>
    /// Gets the list of values contained in the items that do not have an unupdated value.
    /// </summary>
    /// <returns>The list of KeyedValues</returns>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        var keyedValues = new List<KeyedValue>();

        // The slots are copied under the lock Create and Remove take, then read from the copy.
        List<IDataItem> items;
        lock (this.workspaceItems)
        {
            items = this.workspaceItems.ToList();
        }

        // Positions come from the snapshot, so each prefix below uses the index the child had when
        // the copy was taken.
        for (uint indexList = 0; indexList < items.Count; indexList++)
        {
            var unqueriedValue = items[(int)indexList];

            if (unqueriedValue == null)
            {
                continue;
            }

            // A child with no modified values returns null and is skipped.
            List<KeyedValue> childValues = unqueriedValue.BuildModifiedKeyedValues();

            if (childValues == null)
            {
                continue;
            }

            foreach (KeyedValue keyedValue in childValues)
            {
                var keyElements = new List<ReferenceIdentifierElement>();

                // Each child key gets this list's prefix back: a child at slot 2 with key
                // [Variable 7] becomes [List itemId, Elements 0, Index 2, Variable 7].
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.List, this.ItemId));
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0));
                keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Index, indexList));
                keyElements.AddRange(keyedValue.Key.KeyElements);

                // The child's parameter is kept as is; only the key is rebuilt.
                keyedValues.Add(new KeyedValue(new CompoundKey(keyElements), keyedValue.Parameter));
            }
        }

        // Returns null instead of an empty list when no child has modified values, which matches
        // how null child results are skipped above.
        if (keyedValues.Count == 0)
        {
            return null;
        }

        return keyedValues;
    }

    /// <inheritdoc/>
    public IList<IdentifiedValue> ListInsert(IdedNonValueItemReferenceIdentifier listRid, uint index, uint itemId, SystemId systemId, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, CallHandleContext context, out Tuple<DdItemReferenceIdentifier, object> countParamInfo)
    {
        // Capacity and type definition are read together; any failed result aborts the insert with
        // its status wrapped.
        var attributes = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.Capacity), new AttributeSpecifier(AttributeNameEnum.TypeDefinition) };

        var specifier = new EddAttributesSpecifier(listRid, attributes, context);

        AttributeResult[] values = eddService.GetAttributes(specifier).ToArray();

        foreach (AttributeResult value in values)
        {
            if (!value.Status.IsSuccessful)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing, value.Status));
            }
        }

        // A list with a count variable can only grow when that variable is local; a list with a
        // fixed count and no variable cannot grow at all.
        if (this.listCountVariableRid != null)
        {
            if (!eddService.IsVariableLocal((IdedValueItemReferenceIdentifier)this.listCountVariableRid, context))
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListNotModifiable));
            }
        }
        else if (this.listCount > 0)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListNotModifiable));
        }

        // An empty slot list is first sized from the data source so the insert index is checked
        // against the existing elements: a source count of 3 yields three empty slots.
        if (this.workspaceItems.Count == 0)
        {
            uint tmpListCount = dataSource.GetListCount(listRid, systemId, context);

            if (tmpListCount > 0)
            {
                this.workspaceItems = new List<IDataItem>();

                for (int indexEntry = 0; indexEntry < tmpListCount; indexEntry++)
                {
                    this.workspaceItems.Add(null);
                }
            }
        }

        // Index equal to the slot count appends; anything larger is out of bounds.
        if (index > this.workspaceItems.Count)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ParameterValueOutOfBounds));
        }

        // First throws an InvalidOperationException if the result is missing; the loop above only
        // checked the status of the results that came back.
        uint capacity = Convert.ToUInt32(values.First(result => result.AttributeName == AttributeNameEnum.Capacity).Value);

        // Capacity is checked before the insert, so with capacity 4 and 4 slots the insert is
        // refused; a capacity of 0 leaves the list unbounded.
        if (capacity > 0 && this.workspaceItems.Count >= capacity)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListLengthExceeded));
        }

        uint typeItemId = Convert.ToUInt32(values.First(result => result.AttributeName == AttributeNameEnum.TypeDefinition).Value);

        // The item being inserted must be of the list's declared element type.
        if (typeItemId != itemId)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.TypeMismatch));
        }

        // The new position starts empty and shifts later elements up by one; Create fills it when
        // a value is stored.
        this.workspaceItems.Insert((int)index, null);

        // Reported after the insert, so the count already includes the new element; null when
        // there is no count variable.
        countParamInfo = this.GetListCount(this.listCountVariableRid, this.countParameterType);

        var builder = new ReferenceIdentifierBuilder();
        // The element type is the last key of the item the EDD service resolves for itemId under
        // the list.
        var typeElement = eddService.GetItemById(listRid, itemId, context).EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();

        // This item is not stored in a slot; it only builds the rids for the new position.
        IDataItem newItem = this.DataItemFactory.CreateDataItem(typeElement.ItemType, typeElement.ItemId, eddService, context, this.KeyElements);

        var typeRid = builder.CreateSimpleRid(listRid, typeElement.ItemType, typeElement.ItemId);

        DdItemReferenceIdentifier valueElement;

        // Variables get a valued element rid; every other element type gets a non-valued one, both
        // carrying the insert index.
        if (typeElement.ItemType == ItemTypeEnum.Variable)
        {
            valueElement = builder.CreateValuedElementRid(listRid, index, ItemTypeEnum.Variable, typeElement.ItemId, this.ItemId);
        }
        else
        {
            valueElement = builder.CreateNonValuedElementRid(listRid, index, typeElement.ItemType, typeElement.ItemId, this.ItemId);
        }

        // The rids returned describe the new element and everything beneath it.
        return newItem.BuildListElementRids(valueElement, typeRid, dataSource, eddService, wsStorage, systemId, context);
    }

    private Tuple<DdItemReferenceIdentifier, object> GetListCount(DdItemReferenceIdentifier listCountVariableRid, VariableTypeEnum parameterDataItemType)
    {
        // Lists without a count variable report no count change.
        if (listCountVariableRid == null)
        {
            return null;
        }

        object count;

        // The count is boxed as an int for Integer variables and as a uint otherwise, matching the
        // check in Create.
        if (parameterDataItemType == VariableTypeEnum.Integer)
        {
            count = this.workspaceItems.Count;
        }
        else
        {
            count = (uint)this.workspaceItems.Count;
        }

        return new Tuple<DdItemReferenceIdentifier, object>(listCountVariableRid, count);
    }

    /// <summary>
    /// Gets a list of the child items given the dataRid
    /// </summary>
    /// <param name="dataRid">The list element Rid for which to get element Rids</param>
    /// <param name="typeRid">The list elements type Rid</param>
    /// <param name="dataSource">Data Source</param>
    /// <param name="eddService">Edd service</param>
    /// <param name="wsStorage">The workspace object storage</param>
    /// <param name="systemId">The system id associated with the calling application</param>
    /// <param name="context">The call chain context.</param>
    /// <returns>An array of CCS token pairs</returns>
    public override IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid, DdItemReferenceIdentifier typeRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        // The data rid must be an ided non-value rid, because its key elements are extended below.
        if (!(dataRid is IdedNonValueItemReferenceIdentifier dataRidAsIdedItemId))
        {
            throw new ArgumentException("parentRid");
        }

        var valueList = new List<IdentifiedValue>();

        // Type definition and count are both required; a missing or failed result throws
        // ListCountMissing.
        var attributes = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.TypeDefinition), new AttributeSpecifier(AttributeNameEnum.Count) };

        var specifier = new EddAttributesSpecifier(dataRid, attributes, context);

        AttributeResult[] values = eddService.GetAttributes(specifier).ToArray();

        AttributeResult valueAttr = values.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.TypeDefinition);

        if (valueAttr == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing), "Failed to get type definition");
        }

        if (!valueAttr.Status.IsSuccessful)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing, valueAttr.Status), "Failed to get type definition");
        }

        uint typeItemId = (uint)valueAttr.Value;

        AttributeResult countAttr = values.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.Count);

        if (countAttr == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing), "Failed to get list count");
        }

        if (!countAttr.Status.IsSuccessful)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing, countAttr.Status), "Failed to get list count");
        }

        uint itemCount = Convert.ToUInt32(countAttr.Value);

        // The count falls back in order: the Count attribute, then the current slot count, then
        // the data source; only a zero moves to the next.
        if (itemCount == 0)
        {
            itemCount = (uint)this.workspaceItems.Count;
        }

        if (itemCount == 0)
        {
            itemCount = dataSource.GetListCount((IdedNonValueItemReferenceIdentifier)typeRid, systemId, context);
        }

        // The element type is the last key of the item resolved for the type definition id.
        ReferenceIdentifierElement typeInfo = eddService.GetItemById(dataRid, typeItemId, context).EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();

        // Pads the slot list up to itemCount with empty slots; existing slots are not changed.
        for (uint indexEntry = (uint)this.workspaceItems.Count; indexEntry < itemCount; indexEntry++)
        {
            this.workspaceItems.Insert((int)indexEntry, null);
        }

        // Data-side and type-side paths share the Elements 0 suffix and differ only in which rid
        // they start from.
        var baseIdedElements = dataRidAsIdedItemId.AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[] { new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0) }).ToArray();

        var baseValuedElements = ((IdedNonValueItemReferenceIdentifier)typeRid).AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[] { new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0) }).ToArray();

        // Builds one data rid and one type rid for each position, both ending in the Index key and
        // the element type.
        for (uint indexUpdatedEntry = 0; indexUpdatedEntry < itemCount; indexUpdatedEntry++)
        {
            var builder = new ReferenceIdentifierBuilder();
            var extendedIdedElements = baseIdedElements.Concat(new ReferenceIdentifierElement[] { new ReferenceIdentifierElement(ItemTypeEnum.Index, indexUpdatedEntry), new ReferenceIdentifierElement(typeInfo.ItemType, typeInfo.ItemId) });
            var updatedEntryListRid = builder.CreateSimpleRid(typeInfo.ItemType, new CompoundKey(extendedIdedElements));
            var extendedValuedElements = baseValuedElements.Concat(new ReferenceIdentifierElement[] { new ReferenceIdentifierElement(ItemTypeEnum.Index, indexUpdatedEntry), new ReferenceIdentifierElement(typeInfo.ItemType, typeInfo.ItemId) });
            var updatedEntryTypeRid = builder.CreateSimpleRid(typeInfo.ItemType, new CompoundKey(extendedValuedElements));

            // A fresh item from the factory builds each position's rids; it is not stored in a
            // slot.
            IDataItem newItem = this.dataItemFactory.CreateDataItem(typeInfo.ItemType, typeInfo.ItemId, eddService, context, this.keyElements);
            valueList.AddRange(newItem.BuildListElementRids(updatedEntryListRid, updatedEntryTypeRid, dataSource, eddService, wsStorage, systemId, context));
        }

        return valueList;
    }

    /// <inheritdoc/>
    public override IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier listRid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        // The list rid must be an ided non-value rid so its key elements can be extended.
        if (!(listRid is IdedNonValueItemReferenceIdentifier recordRidAsIdedItemId))
        {
            throw new ArgumentException("dataRid");
        }

        var workspaceItems = new List<IdentifiedValue>();

        // An empty slot list returns an empty result without any EDD service call.
        if (this.workspaceItems.Count <= 0)
        {
            return workspaceItems;
        }

        var attributes = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.TypeDefinition) };

        var specifier = new EddAttributesSpecifier(listRid, attributes, context);

        AttributeResult[] values = eddService.GetAttributes(specifier).ToArray();

        AttributeResult attr = values.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.TypeDefinition);

        if (attr == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing), "Failed to get type definition");
        }

        if (!attr.Status.IsSuccessful)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing, attr.Status), "Failed to get type definition");
        }

        // The element type is read once and reused for every position.
        uint typeItemId = (uint)attr.Value;
        ReferenceIdentifierElement typeInfo = eddService.GetItemById(listRid, typeItemId, context).EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();

        var internalList = this.workspaceItems;

        int highestSlotUpdated;

        // Only positions holding a child contribute rids, each built from the list rid plus
        // Elements 0, its Index and the element type.
        for (highestSlotUpdated = 0; highestSlotUpdated < internalList.Count; highestSlotUpdated++)
        {
            var childItem = internalList[highestSlotUpdated];

            if (childItem == null)
            {
                continue;
            }

            var builder = new ReferenceIdentifierBuilder();
            var elements = recordRidAsIdedItemId.AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[] { new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0), new ReferenceIdentifierElement(ItemTypeEnum.Index, (uint)highestSlotUpdated), new ReferenceIdentifierElement(typeInfo.ItemType, typeInfo.ItemId) });
            var listRidEntry = builder.CreateSimpleRid(typeInfo.ItemType, new CompoundKey(elements));

            // The child extends the entry rid with its own rids.
            IEnumerable<IdentifiedValue> returnValue = childItem.GetElementRids(listRidEntry, eddService, wsStorage, systemId, context);
            workspaceItems.AddRange(returnValue);
        }

        return workspaceItems;
    }

    /// <summary>
    /// Returns the element rids in the list
    /// </summary>
    /// <param name="index">index of the first item to shift</param>
    /// <param name="listRid">Fully qualified rid</param>
    /// <param name="eddService">Edd Service</param>
    /// <param name="wsStorage">Workspace Storage</param>
    /// <param name="systemId">System Id</param>
    /// <param name="context">The call chain context.</param>
    /// <returns>list element rids</returns>
    public List<IdentifiedValue> GetShiftedListElements(uint index, IdedNonValueItemReferenceIdentifier listRid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        // A missing type definition throws ListDefinitionMissing; a failed read throws
        // ListCountMissing with its status.
        var attributes = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.TypeDefinition) };

        var specifier = new EddAttributesSpecifier(listRid, attributes, context);

        AttributeResult[] values = eddService.GetAttributes(specifier).ToArray();

        AttributeResult attr = values.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.TypeDefinition);

        if (attr == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListDefinitionMissing), "Unexpected null return.");
        }

        if (!attr.Status.IsSuccessful)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing, attr.Status));
        }

        uint typeItemId = Convert.ToUInt32(attr.Value);
        ReferenceIdentifierElement typeInfo = eddService.GetItemById(listRid, typeItemId, context).EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();

        var valueList = new List<IdentifiedValue>();

        var internalList = this.workspaceItems;

        // Starts at the given index and uses the slots' current positions, so after an insert or
        // delete the rids show each element's position then.
        for (int indexEntry = (int)index; indexEntry < internalList.Count; indexEntry++)
        {
            var childItem = internalList[indexEntry];
            var builder = new ReferenceIdentifierBuilder();

            // Empty positions are skipped.
            if (childItem == null)
            {
                continue;
            }

            // Unlike GetElementRids, the resolved type element is appended as is, not rebuilt from
            // its type and id.
            var elements = listRid.AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[] { new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0), new ReferenceIdentifierElement(ItemTypeEnum.Index, (uint)indexEntry), typeInfo });
            var listRidEntry = builder.CreateSimpleRid(typeInfo.ItemType, new CompoundKey(elements));
            IEnumerable<IdentifiedValue> returnValue = childItem.GetElementRids(listRidEntry, eddService, wsStorage, systemId, context);
            valueList.AddRange(returnValue);
        }

        return valueList;
    }

    /// <summary>
    /// Gets all the fully qualified Element rids in the list
    /// </summary>
    /// <param name="dataRid">Fully qualified data Rid</param>
    /// <param name="dataSource">Data Source</param>
    /// <param name="eddService">Edd Service</param>
    /// <param name="wsStorage">Workspace Storage</param>
    /// <param name="systemId">System Id</param>
    /// <param name="context">The call chain context.</param>
    /// <returns>list element rids</returns>
    public override IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        // Builds rids for every position up to the count, whether or not a slot holds a child.
        if (!(dataRid is IdedNonValueItemReferenceIdentifier dataRidAsIdedItemId))
        {
            throw new ArgumentException("parentRid");
        }

        var valueList = new List<IdedValueItemReferenceIdentifier>();

        var attributes = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.TypeDefinition), new AttributeSpecifier(AttributeNameEnum.Count) };

        var specifier = new EddAttributesSpecifier(dataRid, attributes, context);

        AttributeResult[] values = eddService.GetAttributes(specifier).ToArray();

        AttributeResult valueAttr = values.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.TypeDefinition);

        if (valueAttr == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing), "Failed to get type definition");
        }

        if (!valueAttr.Status.IsSuccessful)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing, valueAttr.Status), "Failed to get type definition");
        }

        uint typeItemId = (uint)valueAttr.Value;

        AttributeResult countAttr = values.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.Count);

        if (countAttr == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing), "Failed to get list count");
        }

        if (!countAttr.Status.IsSuccessful)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ListCountMissing, countAttr.Status), "Failed to get list count");
        }

        // The count uses the same fallback as BuildListElementRids, except for the data source
        // step below.
        uint itemCount = Convert.ToUInt32(countAttr.Value);

        if (itemCount == 0)
        {
            itemCount = (uint)this.workspaceItems.Count;
        }

        if (itemCount == 0)
        {
            // Only an exact CachedDeviceWorkspace, not a subclass, and only when no count variable
            // was found, asks the workspace for its actual list count.
            if (dataSource.GetType() == typeof(CachedDeviceWorkspace) && this.listCountVariableRid == null)
            {
                itemCount = ((CachedDeviceWorkspace)dataSource).GetActualListCount(dataRid, context);
            }
            else
            {
                itemCount = dataSource.GetListCount((IdedNonValueItemReferenceIdentifier)dataRid, systemId, context);
            }
        }

        // The element type comes from the last key of the item the type definition names.
        ReferenceIdentifierElement typeInfo = eddService.GetItemById(dataRid, typeItemId, context).EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();

        var baseElements = dataRidAsIdedItemId.AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[] { new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0) }).ToArray();

        // Each position gets a fresh item from the factory that returns all the value rids beneath
        // its entry rid.
        for (uint indexUpdatedEntry = 0; indexUpdatedEntry < itemCount; indexUpdatedEntry++)
        {
            var builder = new ReferenceIdentifierBuilder();
            var extendedElements = baseElements.Concat(new ReferenceIdentifierElement[] { new ReferenceIdentifierElement(ItemTypeEnum.Index, indexUpdatedEntry), new ReferenceIdentifierElement(typeInfo.ItemType, typeInfo.ItemId) });
            var updatedEntryListRid = builder.CreateSimpleRid(typeInfo.ItemType, new CompoundKey(extendedElements));
            IDataItem newItem = this.dataItemFactory.CreateDataItem(typeInfo.ItemType, typeInfo.ItemId, eddService, context, this.keyElements);
            IList<IdedValueItemReferenceIdentifier> returnValue = newItem.BuildAllElementRids(updatedEntryListRid, dataSource, eddService, wsStorage, systemId, context);
            valueList.AddRange(returnValue);
        }

        return valueList;
    }

    /// <summary>
    /// Inserts an empty element slot at the given index.
    /// </summary>
    /// <param name="index">index location to insert an element</param>
    public void ListInsert(uint index)
    {
        // Adds an empty slot without bounds, capacity or count checks; an index past the slot
        // count throws ArgumentOutOfRangeException from List.
        this.workspaceItems.Insert((int)index, null);
    }

    /// <summary>
    /// Deletes an element at a given index in a list
    /// </summary>
    /// <param name="index">Index of element to be deleted</param>
    /// <returns>id of the deleted element</returns>
    /// <exception cref="StatusException">Thrown when index is out of range</exception>
    public Tuple<DdItemReferenceIdentifier, object> ListDeleteElementAt(uint index)
    {
        // Position must name an existing slot, empty or not.
        if ((int)index >= this.workspaceItems.Count)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ParameterValueOutOfBounds));
        }

        // Later elements shift down by one, so their indexes drop by one.
        this.workspaceItems.RemoveAt((int)index);

        // Reports the count after removal for the count variable, or null when there is none.
        return this.GetListCount(listCountVariableRid, this.countParameterType);
    }
}
