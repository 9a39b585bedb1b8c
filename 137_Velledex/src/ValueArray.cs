using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Base class for all value arrays
/// </summary>
public class ValueArray : DataItemBase, IValueArray
{
    /// <summary>
    /// Cached child items keyed by array index. Entries are added only by Create and removed only
    /// by Remove.
    /// </summary>
    private readonly Dictionary<uint, IDataItem> elements = new Dictionary<uint, IDataItem>();
    /// <summary>
    /// Element count read from the device description. It is null until the first successful read
    /// and is kept for the lifetime of this instance.
    /// </summary>
    private uint? elementCount;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dataItemFactory">The DataItemFactory</param>
    /// <param name="instance">The instance</param>
    /// <param name="arrayTypeKey">The key of the array type</param>
    public ValueArray(IDataItemFactory dataItemFactory, uint instance, List<ReferenceIdentifierElement> arrayTypeKey)
        : base(instance, ItemTypeEnum.ValueArray, arrayTypeKey)
    {
        // The factory is required because every element, cached or temporary, is built through it.
        if (dataItemFactory == null)
        {
            throw new ArgumentNullException("dataItemFactory");
        }
        DataItemFactory = dataItemFactory;
        ItemId = instance;
        ArrayTypeKey = arrayTypeKey;
    }

    /// <summary>
    /// The factory used to create the elements.
    /// </summary>
    private IDataItemFactory DataItemFactory { get; set; }

    // retain the (redundant) type of the array in addition to the usual key
    // format is List {<1>,0} for Array, {<1>} for Collection
    private List<ReferenceIdentifierElement> ArrayTypeKey { get; set; }

    /// <summary>
    /// Get element count.
    /// </summary>
    /// <param name="eddService">IEddService</param>
    /// <param name="context">CallHandleContext</param>
    /// <returns>element count</returns>
    private int GetElementCount(IEddService eddService, CallHandleContext context)
    {
        // The Count attribute is read only once. After a failed read nothing is stored, so the
        // next call tries again.
        if (!elementCount.HasValue)
        {
            object value;
            if (ReadAttribute(eddService, AttributeNameEnum.Count, context, out value).IsSuccessful)
            {
                // The attribute value is expected to be boxed as uint. A value of any other type
                // fails this cast.
                elementCount = (uint)value;
            }
            else
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ConfigurationFailure), string.Format("Getting attribute: {0} of {1} failed.", AttributeNameEnum.Count, ItemId));
            }
        }
        return (int)elementCount.Value;
    }

    #region IValueArray member

    /// <summary>
    /// Create a new instance of the DataItem.
    /// </summary>
    /// <param name="systemId">SystemId</param>
    /// <param name="startingKeyElements">starting key elements</param>
    /// <param name="eddService">IEddService</param>
    /// <param name="context">Context</param>
    /// <returns>new instance of the DataItem</returns>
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

        // The key is this array alone (one element) or array, cell, index and then the child key.
        // Keys of two or three elements are rejected, because the child is read from position 3.
        if (startingKeyElements.Count != 1 && startingKeyElements.Count < 4)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.KeyIsNotCorrect), "KeyElements' contents");
        }

        // pull the top key element and verify it's as expected
        var topLevelKeyElement = startingKeyElements[0];
        // The first key element must name this array, so a key meant for another item cannot reach
        // these elements.
        ValidateItemId(ItemId, topLevelKeyElement.ItemId);
        ValidateItemType(ItemTypeEnum.ValueArray, topLevelKeyElement.ItemType);

        // slim the startingKeyElements down if necessary
        if (startingKeyElements.Count == 1)
        {
            // all done
            return this;
        }

        // Indexes are zero-based against the declared count. With a count of 4, indexes 0 to 3
        // pass and 4 is out of range.
        var elementCount = GetElementCount(eddService, context);
        var arrayIndex = startingKeyElements[2].ItemId;
        if (arrayIndex >= elementCount)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.KeyIsOutOfRange),
                string.Format("Referenced index {0} of value array {1} is out of range.", arrayIndex, ItemId));
        }

        IDataItem nextLevelDataItem;
        // The lookup and the add happen under one lock, so concurrent calls for the same index
        // share a single element instead of racing to add two.
        lock (elements)
        {
            if (!elements.TryGetValue(arrayIndex, out nextLevelDataItem))
            {
                // The element key is the array type key followed by this array, cell and index.
                // For example, {<1>,0} becomes {<1>,0,array,cell,index}.
                var thisElementKeyElements = new List<ReferenceIdentifierElement>();
                if (ArrayTypeKey != null)
                {
                    // ToList copies the list, so AddRange below never grows the shared
                    // ArrayTypeKey.
                    thisElementKeyElements = ArrayTypeKey.ToList();
                }
                thisElementKeyElements.AddRange(startingKeyElements.GetRange(0, 3));
                // Element four of the key gives the type and id of the element to create.
                nextLevelDataItem = DataItemFactory.CreateDataItem(startingKeyElements[3].ItemType, startingKeyElements[3].ItemId,
                    eddService, context, thisElementKeyElements);
                this.elements.Add(arrayIndex, nextLevelDataItem);
            }
        }

        // The remaining key starts at the child element, so the child sees itself as key element
        // zero.
        return nextLevelDataItem.Create(systemId, startingKeyElements.GetRange(3, startingKeyElements.Count - 3),
            eddService, context);
    }

    /// <summary>
    /// Get value
    /// </summary>
    /// <param name="systemId">System ID</param>
    /// <param name="keyElements">Contains the array and structure.</param>
    /// <returns>Value</returns>
    public override IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElements)
    {
        if (systemId == null)
        {
            throw new ArgumentNullException("systemId");
        }
        if (keyElements == null)
        {
            throw new ArgumentNullException("keyElements");
        }

        // Same key shape rule as Create: one element for the array itself, or at least array, cell
        // and index.
        if (keyElements.Count != 1 && keyElements.Count < 3)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.KeyIsNotCorrect), "KeyElements' contents");
        }

        var topLevelKeyElement = keyElements[0];
        ValidateItemId(ItemId, topLevelKeyElement.ItemId);
        ValidateItemType(ItemTypeEnum.ValueArray, topLevelKeyElement.ItemType);

        // handle base case
        if (keyElements.Count == 1)
        {
            return this;
        }

        // The index is not checked against the declared count here. An index that was never
        // created simply is not in the cache.
        var arrayIndex = keyElements[2].ItemId;
        IDataItem dataItem;
        lock (elements)
        {
            if (!elements.TryGetValue(arrayIndex, out dataItem))
            {
                // Get never creates elements. A missing index gives null rather than an exception.
                return null;
            }
        }
        return dataItem.Get(systemId, keyElements.GetRange(3, keyElements.Count - 3));
    }

    /// <summary>
    /// Remove value
    /// </summary>
    /// <param name="keyElements">keys of complex data item root, this complex and sub complex data items</param>
    /// <returns>true if the item is removed, false otherwise</returns>
    public override bool Remove(List<ReferenceIdentifierElement> keyElements)
    {
        if (keyElements == null)
        {
            throw new ArgumentNullException("keyElements");
        }

        // Removal needs at least array, cell, index and element. The array itself cannot be
        // removed through this method.
        if (keyElements.Count < 4)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.KeyIsNotCorrect), "KeyElements' contents");
        }

        // pull the top key element and verify it's as expected
        var topLevelKeyElement = keyElements[0];
        ValidateItemId(ItemId, topLevelKeyElement.ItemId);
        ValidateItemType(ItemTypeEnum.ValueArray, topLevelKeyElement.ItemType);
        var arrayIndex = keyElements[2].ItemId;

        lock (elements)
        {
            IDataItem nextLevelDataItem;
            if (elements.TryGetValue(arrayIndex, out nextLevelDataItem))
            {
                // A key of exactly four elements names the element itself, so its whole cache
                // entry is dropped. Longer keys are passed down to the element.
                if (keyElements.Count == 4)
                {
                    // leave the last element in the list
                    elements.Remove(arrayIndex);
                    return true;
                }

                return nextLevelDataItem.Remove(keyElements.GetRange(3, keyElements.Count - 3));
            }
        }
        // An index that is not cached gives false, not an exception.
        return false;
    }

    /// <summary>
    /// Sets the quality of any variable beneath this item to the specified level if they are currently
    /// better and not excepted.
    /// </summary>
    /// <param name="exceptedParamRefIds">Parameter references to not change.</param>
    /// <param name="quality">Quality to set.</param>
    /// <returns>list of variable beneath this item</returns>
    public override IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality)
    {
        var retVal = new List<IVariable>();
        // The lock holds while the children run, so elements cannot be added or removed in the
        // middle of the enumeration.
        lock (elements)
        {
            foreach (KeyValuePair<uint, IDataItem> keyValue in elements)
            {
                retVal.AddRange(keyValue.Value.SetQualityBelow(exceptedParamRefIds, quality));
            }
        }
        return retVal;
    }

    /// <summary>
    /// build keyed value list which value is modified.
    /// </summary>
    /// <returns>keyed value list</returns>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // we need to do this the hard way, by spelling out our array identification and each element
        var arrayKeyedValue = new List<KeyedValue>();

        List<KeyValuePair<uint, IDataItem>> cachedElements;
        lock (elements)
        {
            cachedElements = elements.ToList();
        }
        foreach (KeyValuePair<uint, IDataItem> element in cachedElements)
        {
            List<KeyedValue> monitoredParams = element.Value.BuildModifiedKeyedValues();
            if (monitoredParams == null)
            {
                continue;
            }
            foreach (var monitoredParam in monitoredParams)
            {
                // Each child key is made absolute by putting array, cell 0 and index before it.
                // For example, child key {v} at index 2 becomes {array, cell 0, index 2, v}.
                var listElementKeys = new List<ReferenceIdentifierElement> {
                    new ReferenceIdentifierElement(ItemTypeEnum.ValueArray, ItemId),
                    new ReferenceIdentifierElement(ItemTypeEnum.CellElement, 0), // arrays contain only one kind of child element, just use 0
                    new ReferenceIdentifierElement(ItemTypeEnum.Index, element.Key)
                };
                listElementKeys.AddRange(monitoredParam.Key.KeyElements);

                // the value list element
                arrayKeyedValue.Add(
                    new KeyedValue(new CompoundKey(listElementKeys), monitoredParam.Parameter));
            }
        }

        // Callers get null, not an empty list, when nothing changed. Children follow the same
        // rule, which is why null is skipped above.
        if (arrayKeyedValue.Count == 0)
        {
            // nothing beneath this array was modified
            return null;
        }

        return arrayKeyedValue;
    }

    /// <summary>
    /// build list element rids from this value array
    /// </summary>
    /// <param name="dataRid">RID to the list head</param>
    /// <param name="typeRid">RID to the type definition of the list</param>
    /// <param name="dataSource">Data source</param>
    /// <param name="eddService">EDD service</param>
    /// <param name="wsStorage">work space storage</param>
    /// <param name="systemId">System ID</param>
    /// <param name="context">Context</param>
    /// <returns>list of IdentifiedValue that contain element RID/ projected value pair</returns>
    /// <exception cref="StatusException">Failed to get type definition</exception>
    /// <exception cref="ArgumentException">If the rid does not point to a list.</exception>
    public override IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid, DdItemReferenceIdentifier typeRid,
        Velledex.CCS.Fdi.Core.IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        List<IdentifiedValue> retVal = null;
        // Only non-value item references can describe an array; any other reference type is
        // rejected.
        if (!(dataRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentException("dataRid");
        }

        var arrayRid = (IdedNonValueItemReferenceIdentifier)dataRid;
        retVal = new List<IdentifiedValue>();
        try
        {
            // Name is requested before Count. The positional reads of results 0 and 1 below rely
            // on this order.
            var requestedAttributes = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.TypeDefinition), new AttributeSpecifier(AttributeNameEnum.Count) };
            var eddSpecifier = new EddAttributesSpecifier(dataRid, requestedAttributes, context);
            var attributeResults = eddService.GetAttributes(eddSpecifier).ToArray();
            foreach (AttributeResult attributeResult in attributeResults)
            {
                // Any failed attribute aborts the whole build instead of giving a partial list.
                if (!attributeResult.Status.IsSuccessful)
                {
                    throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceCommFailure, attributeResult.Status));
                }
            }
            var typeInfo = attributeResults.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.TypeDefinition);
            if (typeInfo == null)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceCommFailure), "Failed to get type definition");
            }
            if (!typeInfo.Status.IsSuccessful)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceCommFailure, typeInfo.Status), "Failed to get type definition");
            }
            // Result 0 is the Name attribute, used here as the id of the element type. Result 1 is
            // the declared count.
            var type = Convert.ToUInt32(attributeResults[0].Value);
            var limit = Convert.ToUInt32(attributeResults[1].Value);
            var typeItem = eddService.GetItemById(dataRid, type, context);
            // The last key element of the element type gives the item type and id repeated under
            // every index.
            var subDataRid = typeItem.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();
            var arrayAccessKeys = ((IdedItemReferenceIdentifier)arrayRid).AttributeAccessKey.KeyElements.Concat(
                new[] { new ReferenceIdentifierElement(ItemTypeEnum.CellElement, 0) }).ToArray();
            var typeAccessKeys = ((IdedItemReferenceIdentifier)(IdedNonValueItemReferenceIdentifier)typeRid).AttributeAccessKey.KeyElements.Concat(
                new[] { new ReferenceIdentifierElement(ItemTypeEnum.CellElement, 0) }).ToArray();
            // All declared indexes are built, cached or not. A limit of 3 gives indexes 0, 1 and
            // 2, each with its own data and type reference.
            for (uint i = 0; i < limit; ++i)
            {
                var subDataRidBuilder = new ReferenceIdentifierBuilder();
                var subDataKeys = arrayAccessKeys.Concat(new[]
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Index, i),
                    new ReferenceIdentifierElement(subDataRid.ItemType, subDataRid.ItemId)
                });
                // The data reference is the array access keys plus cell 0, then the index, then
                // the element item.
                var identifiedSubDataRid = subDataRidBuilder.CreateSimpleRid(subDataRid.ItemType,
                    new CompoundKey(subDataKeys));

                // build subtype rid
                var subTypeKeys = typeAccessKeys.Concat(new[]
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Index, i),
                    new ReferenceIdentifierElement(subDataRid.ItemType, subDataRid.ItemId)
                });
                var identifiedSubTypeRid = subDataRidBuilder.CreateSimpleRid(subDataRid.ItemType,
                    new CompoundKey(subTypeKeys));
                // A temporary element is created for each index. It is not added to the cache.
                IList<IdentifiedValue> elementRids = DataItemFactory.CreateDataItem(subDataRid.ItemType, subDataRid.ItemId,
                    eddService, context, ArrayTypeKey).BuildListElementRids(identifiedSubDataRid, identifiedSubTypeRid,
                    dataSource, eddService, wsStorage, systemId, context);
                retVal.AddRange(elementRids);
            }
        }
        catch (ObjectDisposedException)
        {
            retVal.Clear();
        }

        return retVal;
    }

    /// <summary>
    /// Get element RIDs from this array
    /// </summary>
    /// <param name="arrayRid">RID to the array</param>
    /// <param name="eddService">EDD Service</param>
    /// <param name="wsStorage">work space storage</param>
    /// <param name="systemId">System ID</param>
    /// <param name="context">Context</param>
    /// <returns>List of IdentifiedValue that contain absolute RID to the element, value of the element</returns>
    public override IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier arrayRid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        List<IdentifiedValue> retVal = null;
        if (!(arrayRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentException("dataRid");
        }

        var identifiedArrayRid = (IdedNonValueItemReferenceIdentifier)arrayRid;
        retVal = new List<IdentifiedValue>();
        try
        {
            // With no cached elements the description is not queried at all.
            if (elements.Count <= 0)
            {
                // retVal will be empty
                return retVal;
            }

            // we don't have an array definition so use the collection approach based on the cached child elements
            // get the element type
            var requestedAttributes = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.TypeDefinition) };
            var eddSpecifier = new EddAttributesSpecifier(arrayRid, requestedAttributes, context);
            var attributeResults = eddService.GetAttributes(eddSpecifier).ToArray();
            var typeInfo = attributeResults.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.TypeDefinition);
            if (typeInfo == null)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceCommFailure), "Failed to get type definition");
            }
            if (!typeInfo.Status.IsSuccessful)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceCommFailure, typeInfo.Status), "Failed to get type definition");
            }

            // Unlike the build methods, this method requests Name only, and the value is cast
            // directly, so it must be boxed as uint.
            var type = (uint)typeInfo.Value;
            var typeItem = eddService.GetItemById(arrayRid, type, context);
            var subDataRid = typeItem.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();
            var subDataRidBuilder = new ReferenceIdentifierBuilder();

            // Every cached index is visited in ascending order. For example, with cached indexes
            // 0 and 5, the loop runs over 0 and 5.
            List<KeyValuePair<uint, IDataItem>> cachedElements;
            lock (elements)
            {
                cachedElements = elements.OrderBy(e => e.Key).ToList();
            }
            foreach (KeyValuePair<uint, IDataItem> cachedElement in cachedElements)
            {
                uint i = cachedElement.Key;
                IDataItem element = cachedElement.Value;
                // The key layout matches BuildListElementRids: array keys, cell 0, index, element
                // item.
                var subDataKeys = ((IdedItemReferenceIdentifier)identifiedArrayRid).AttributeAccessKey.KeyElements.Concat(new[]
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.CellElement, 0),
                    new ReferenceIdentifierElement(ItemTypeEnum.Index, i),
                    new ReferenceIdentifierElement(subDataRid.ItemType, subDataRid.ItemId)
                });
                var identifiedSubDataRid = subDataRidBuilder.CreateSimpleRid(subDataRid.ItemType,
                    new CompoundKey(subDataKeys));
                // Cached elements produce their own references, so values stored in them are used.
                IList<IdentifiedValue> elementRids = element.GetElementRids(identifiedSubDataRid,
                    eddService, wsStorage, systemId, context);
                retVal.AddRange(elementRids);
            }
        }
        catch (ObjectDisposedException)
        {
            // Same rule as the build methods: a disposal gives an empty list, not a partial one.
            retVal.Clear();
        }
        return retVal;
    }

    /// <summary>
    /// Get element RIDs from this array
    /// </summary>
    /// <param name="dataRid">complex data item's RID</param>
    /// <param name="dataSource">Data source</param>
    /// <param name="eddService">EDD Service</param>
    /// <param name="wsStorage">work space storage</param>
    /// <param name="systemId">System ID</param>
    /// <param name="context">Context</param>
    /// <returns>List of absolute RIDs to the elements</returns>
    public override IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid, Velledex.CCS.Fdi.Core.IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        List<IdedValueItemReferenceIdentifier> retVal = null;
        if (!(dataRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentException("dataRid");
        }

        var arrayRid = (IdedNonValueItemReferenceIdentifier)dataRid;
        retVal = new List<IdedValueItemReferenceIdentifier>();
        try
        {
            // Name must come before Count because the results are read by position below.
            var requestedAttributes = new AttributeSpecifier[] { new AttributeSpecifier(AttributeNameEnum.TypeDefinition), new AttributeSpecifier(AttributeNameEnum.Count) };
            var eddSpecifier = new EddAttributesSpecifier(dataRid, requestedAttributes, context);
            var attributeResults = eddService.GetAttributes(eddSpecifier).ToArray();
            foreach (AttributeResult attributeResult in attributeResults)
            {
                if (!attributeResult.Status.IsSuccessful)
                {
                    throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceCommFailure, attributeResult.Status));
                }
            }

            var typeInfo = attributeResults.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.TypeDefinition);
            if (typeInfo == null)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceCommFailure), "Failed to get type definition");
            }
            if (!typeInfo.Status.IsSuccessful)
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceCommFailure, typeInfo.Status), "Failed to get type definition");
            }

            var type = Convert.ToUInt32(attributeResults[0].Value);
            var limit = Convert.ToUInt32(attributeResults[1].Value);
            var typeItem = eddService.GetItemById(dataRid, type, context);
            var subDataRid = typeItem.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();
            var arrayAccessKeys = ((IdedItemReferenceIdentifier)arrayRid).AttributeAccessKey.KeyElements.Concat(
                new[] { new ReferenceIdentifierElement(ItemTypeEnum.CellElement, 0) }).ToArray();
            // Every declared index gets a temporary element whose references are gathered. For
            // example, a limit of 2 gives the references from index 0 followed by those from index
            // 1.
            for (uint i = 0; i < limit; ++i)
            {
                var subDataRidBuilder = new ReferenceIdentifierBuilder();
                var subDataKeys = arrayAccessKeys.Concat(new[]
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Index, i),
                    new ReferenceIdentifierElement(subDataRid.ItemType, subDataRid.ItemId)
                });
                var identifiedSubDataRid = subDataRidBuilder.CreateSimpleRid(subDataRid.ItemType,
                    new CompoundKey(subDataKeys));
                IList<IdedValueItemReferenceIdentifier> elementRids =
                    DataItemFactory
                    .CreateDataItem(subDataRid.ItemType, subDataRid.ItemId, eddService, context, ArrayTypeKey)
                    .BuildAllElementRids(identifiedSubDataRid,
                        dataSource, eddService, wsStorage, systemId, context);
                retVal.AddRange(elementRids);
            }
        }
        catch (ObjectDisposedException)
        {
            // Partial references are dropped on disposal, so the result is either complete or
            // empty.
            retVal.Clear();
        }
        return retVal;
    }
    #endregion
}
