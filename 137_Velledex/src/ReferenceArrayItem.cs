using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Defines a class for encapsulating the functionality of a DD reference array <see cref="IReferenceArray"/>
/// </summary>
public class ReferenceArrayItem : DataItemBase, IReferenceArray
{
    /// <summary>
    /// An <see cref="IDataItemFactory"/> instance needed to construct the contained <see cref="IDataItem"/> instances.
    /// </summary>
    private IDataItemFactory dataItemFactory;

    /// <summary>
    /// The collection of nested <see cref="IDataItem"/> instances.
    /// </summary>
    private readonly Dictionary<uint, IDataItem> arrayElements;

    /// <summary>
    /// The keying instances <see cref="ReferenceIdentifierElement"/> used to obtain this item.
    /// </summary>
    private List<ReferenceIdentifierElement> keyElementList;

    /// <summary>
    /// An <see cref="IDataItemFactory"/> instance needed to construct the contained <see cref="IDataItem"/> instances.
    /// </summary>
    private IDataItemFactory DataItemFactory
    {
        get { return dataItemFactory; }
        set { dataItemFactory = value; }
    }

    /// <summary>
    /// The keying instances <see cref="ReferenceIdentifierElement"/> used to obtain this item.
    /// </summary>
    private new List<ReferenceIdentifierElement> KeyElements
    {
        get { return keyElementList; }
        set { keyElementList = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReferenceArrayItem"/> class.
    /// </summary>
    /// <param name="dataItemFactory">
    /// An <see cref="IDataItemFactory"/> instance needed to construct the contained <see cref="IDataItem"/> instances.
    /// </param>
    /// <param name="id">The identifier of the item as defined by its type in the DD.</param>
    /// <param name="keyElements">
    /// The collection of keying instances <see cref="ReferenceIdentifierElement"/> that form the compound key instance <see cref="CompoundKey"/> used to obtain this item.
    /// </param>
    public ReferenceArrayItem(IDataItemFactory dataItemFactory, uint id, List<ReferenceIdentifierElement> keyElements) : base(id, ItemTypeEnum.Array, keyElements)
    {
        if (dataItemFactory == null)
        {
            throw new ArgumentNullException("dataItemFactory");
        }
        // The factory is required because Create and the Build methods construct element items
        // through it.
        DataItemFactory = dataItemFactory;
        ItemId = id;
        // This hides the base KeyElements property, so the methods here read the list stored in
        // this class's own field.
        KeyElements = keyElements;
        arrayElements = new Dictionary<uint, IDataItem>();
    }

    /// <summary>
    /// Called to create the functional instance for this implementation of the <see cref="DataItemBase"/>.
    /// </summary>
    /// <param name="systemId">The system identifier of the item that is being created.</param>
    /// <param name="startingKeyElements">The sequence of <see cref="ReferenceIdentifierElement"/> instances that represent remaining path through the Structure of the item.</param>
    /// <param name="eddService">The <see cref="IEddService"/> instance to be used to access the raw data.</param>
    /// <param name="context">The execution context.</param>
    /// <returns>An instance of the functionality to return the requested <see cref="IDataItem"/>.</returns>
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
        // Accepted paths are either the array alone (one element) or at least the array, its
        // structure, an element index and the element's item. Counts of 2 and 3 are rejected
        // because the element's item is read from position 3.
        if (startingKeyElements.Count != 1 && startingKeyElements.Count < 4)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidRid), "KeyElements' contents");
        }
        var referenceIdentifierElement = startingKeyElements[0];
        ValidateItemId(ItemId, referenceIdentifierElement.ItemId);
        ValidateItemType(ItemTypeEnum.Array, referenceIdentifierElement.ItemType);
        if (startingKeyElements.Count == 1)
        {
            return this;
        }
        // Position 2 of the path carries the element index, which is also the key in
        // arrayElements.
        var arrayItemRid = startingKeyElements[2].ItemId;
        // The dictionary is captured once, so the same object is entered and exited even if the
        // field were replaced.
        var arrayElements = this.arrayElements;
        var lockTaken = false;
        IDataItem arrayItem;
        try
        {
            // Passing lockTaken by ref lets the finally block release the monitor only when it was
            // actually acquired.
            Monitor.Enter(arrayElements, ref lockTaken);
            if (!this.arrayElements.TryGetValue(arrayItemRid, out arrayItem))
            {
                var childKeysRids = new List<ReferenceIdentifierElement>();
                if (null != KeyElements)
                {
                    // Concat builds a new list, so the parent key list held in KeyElements is not
                    // modified by AddRange below.
                    childKeysRids = childKeysRids.Concat(KeyElements).ToList();
                }
                // The child's key is the parent path plus this array's first three elements. For
                // example, parent keys [A] and path [Array 5, Structure 0, Element 2, ...] give
                // [A, Array 5, Structure 0, Element 2].
                childKeysRids.AddRange(startingKeyElements.GetRange(0, 3));
                var indexVerifier = new ReferenceArrayIndexVerifier();
                // The index is verified before the item is created and cached, so an index that
                // fails verification never enters arrayElements.
                indexVerifier.VerifyIndex(eddService, ItemId, arrayItemRid, context);
                arrayItem = DataItemFactory.CreateDataItem(startingKeyElements[3].ItemType, startingKeyElements[3].ItemId, eddService, context, childKeysRids);
                // Caching the element here lets later Get and Remove calls find it under the same
                // index.
                this.arrayElements.Add(arrayItemRid, arrayItem);
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(arrayElements);
            }
        }
        // The rest of the path, from position 3 on, is passed to the element outside the lock, so
        // the element's own Create runs without holding this array's monitor.
        return arrayItem.Create(systemId, startingKeyElements.GetRange(3, startingKeyElements.Count - 3), eddService, context);
    }

    /// <summary>
    /// To override to return the list of modified variables in the array.
    /// </summary>
    /// <returns>The list of <see cref="KeyedValue"/> of modified variables in the array; null if no modified variables in the array.</returns>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        var keyedValues = new List<KeyedValue>();
        KeyValuePair<uint, IDataItem>[] cachedElements;
        lock (arrayElements)
        {
            cachedElements = arrayElements.ToArray();
        }
        foreach (var keyValuePair in cachedElements)
        {
            var modifiedKeyedValues = keyValuePair.Value.BuildModifiedKeyedValues();
            // An element with nothing modified returns null and contributes no entries.
            if (modifiedKeyedValues == null)
            {
                continue;
            }
            foreach (var modifiedKeyedValue in modifiedKeyedValues)
            {
                // Child keys are relative to the element, so this array's prefix is put in front
                // of them. For example, a modified key [Variable 7] under element 2 of array 5
                // becomes [Array 5, Structure 0, Element 2, Variable 7].
                var keyElements = new List<ReferenceIdentifierElement>
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Array, ItemId),
                    new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0U),
                    new ReferenceIdentifierElement(ItemTypeEnum.Element, keyValuePair.Key)
                };
                keyElements.AddRange(modifiedKeyedValue.Key.KeyElements);
                keyedValues.Add(new KeyedValue(new CompoundKey(keyElements), modifiedKeyedValue.Parameter));
            }
        }
        // Callers receive null rather than an empty list when no element reported a change, as the
        // summary states.
        if (keyedValues.Count != 0)
        {
            return keyedValues;
        }
        return null;
    }

    /// <summary>
    /// Called to get the functional instance for this implementation of the <see cref="DataItemBase"/>.
    /// </summary>
    /// <param name="systemId">The system identifier of the item being requested.</param>
    /// <param name="keyElements">The sequence of <see cref="ReferenceIdentifierElement"/> instances that represent path through the Structure to the item.</param>
    /// <returns>An instance of the functionality to return the requested <see cref="IDataItem"/>.</returns>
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
        if (keyElements.Count != 1 && keyElements.Count < 3)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidRid), "KeyElements' contents");
        }
        var referenceIdentifierElement = keyElements[0];
        ValidateItemId(ItemId, referenceIdentifierElement.ItemId);
        ValidateItemType(ItemTypeEnum.Array, referenceIdentifierElement.ItemType);
        // A one-element path addresses the array itself.
        if (keyElements.Count == 1)
        {
            return this;
        }
        uint arrayItemRid = keyElements[2].ItemId;
        var arrayElements = this.arrayElements;
        var lockTaken = false;
        IDataItem access;
        try
        {
            Monitor.Enter(arrayElements, ref lockTaken);
            // Get never creates elements; an index not created through Create yields null.
            if (!this.arrayElements.TryGetValue(arrayItemRid, out access))
            {
                return null;
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(arrayElements);
            }
        }
        // The lookup runs under the lock, but the element's Get runs after it is released, with
        // the path from position 3 on.
        return access.Get(systemId, keyElements.GetRange(3, keyElements.Count - 3));
    }

    /// <summary>
    /// To override to set the raw value quality of all the variables in the array with quality below the specified quality.
    /// </summary>
    /// <param name="exceptedParamRefIds">
    /// The sequence of <see cref="IdedValueItemReferenceIdentifier" /> instances that represent variables that need not have their qualities changed.
    /// Their qualities are allowed to remain as is.
    /// </param>
    /// <param name="quality">The <see cref="DataQuality" /> to switch the qualities to, if their qualities are currently below this quality value.</param>
    /// <returns>
    /// A collection of
    /// <see cref="IVariable" />
    /// instances that were modified quality.
    /// </returns>
    public override IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality)
    {
        var resultList = new List<IVariable>();
        var arrayElements = this.arrayElements;
        var lockTaken = false;
        try
        {
            // The lock is held while every element's SetQualityBelow runs, so elements cannot be
            // added or removed during the iteration.
            Monitor.Enter(arrayElements, ref lockTaken);
            foreach (var keyValuePair in this.arrayElements)
            {
                resultList.AddRange(keyValuePair.Value.SetQualityBelow(exceptedParamRefIds, quality));
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(arrayElements);
            }
        }
        return resultList;
    }

    /// <summary>
    /// Called to remove a functional instance for this implementation of the <see cref="DataItemBase"/>.
    /// </summary>
    /// <param name="keyElements">The sequence of <see cref="ReferenceIdentifierElement" /> instances that represent path through the Structure to the item that is to be removed.</param>
    /// <returns>
    /// true if the contained <see cref="DataItemBase" /> is successfully removed; otherwise, false.
    /// </returns>
    public override bool Remove(List<ReferenceIdentifierElement> keyElements)
    {
        if (keyElements == null)
        {
            throw new ArgumentNullException("keyElements");
        }
        // Removal needs the full path down to the element's item, which is at least four entries.
        if (keyElements.Count < 4)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidRid), "KeyElements' contents");
        }
        var referenceIdentifierElement = keyElements[0];
        ValidateItemId(ItemId, referenceIdentifierElement.ItemId);
        ValidateItemType(ItemTypeEnum.Array, referenceIdentifierElement.ItemType);
        var arrayItemRid = keyElements[2].ItemId;
        var arrayElements = this.arrayElements;
        var lockTaken = false;
        bool result;
        try
        {
            Monitor.Enter(arrayElements, ref lockTaken);
            if (!this.arrayElements.TryGetValue(arrayItemRid, out var access))
            {
                // An index that was never created reports false instead of throwing.
                result = false;
            }
            else if (keyElements.Count != 4)
            {
                result = access.Remove(keyElements.GetRange(3, keyElements.Count - 3));
            }
            else
            {
                this.arrayElements.Remove(arrayItemRid);
                result = true;
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(arrayElements);
            }
        }
        return result;
    }

    /// <inheritdoc />
    public override IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid, DdItemReferenceIdentifier typeRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        // Only non-value identifiers carry the attribute access key used to enumerate the array's
        // children.
        if (!(dataRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentException("dataRid");
        }
        var result = new List<IdentifiedValue>();

        try
        {
            var attributeRid = BuildAttributeRid((IdedNonValueItemReferenceIdentifier) dataRid, ItemTypeEnum.Elements);
            var eddChildrenSpecifier = new EddChildrenSpecifier(attributeRid, context);
            // The type path is the type identifier's keys followed by Structure 0, mirroring the
            // data path built from attributeRid.
            var keyEleArray = ((IdedItemReferenceIdentifier) (IdedNonValueItemReferenceIdentifier) typeRid).AttributeAccessKey.KeyElements
                .Concat(new[]
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0U)
                }).ToArray();
            using (var enumerator = eddService.GetChildren(eddChildrenSpecifier).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    var rIdBuilder = new ReferenceIdentifierBuilder();
                    // The first key element of each child reference gives the item type and id of
                    // the element's contents.
                    var referenceIdentifierElement = current.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray()[0];
                    // The child's Rid feature is used as the element index in both the data and
                    // type paths.
                    uint value = (uint) current.LookUpFeature(FeatureType.Index).Value;
                    var keyElements = attributeRid.AttributeAccessKey.KeyElements.Concat(new[]
                    {
                        new ReferenceIdentifierElement(ItemTypeEnum.Element, value),
                        new ReferenceIdentifierElement(referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId)
                    });
                    var elementDataRid = rIdBuilder.CreateSimpleRid(referenceIdentifierElement.ItemType, new CompoundKey(keyElements));
                    var elementTypeKeyElements = keyEleArray.Concat(new[]
                    {
                        new ReferenceIdentifierElement(ItemTypeEnum.Element, value),
                        new ReferenceIdentifierElement(referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId)
                    });
                    var elementTypeRid = rIdBuilder.CreateSimpleRid(referenceIdentifierElement.ItemType, new CompoundKey(elementTypeKeyElements));
                    // A new data item is created for each child on every call and is not added to
                    // arrayElements, so this enumeration leaves the cache unchanged.
                    IList<IdentifiedValue> collection = DataItemFactory.CreateDataItem(referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId, eddService, context, KeyElements).BuildListElementRids(elementDataRid, elementTypeRid, dataSource, eddService, wsStorage, systemId, context);
                    result.AddRange(collection);
                }
            }
        }
        catch (ObjectDisposedException)
        {
            result.Clear();
        }
        return result;
    }

    /// <summary>
    /// Called to build the references to the individual sub items that may be changed. This represents ValueArray and pointers for now.
    /// </summary>
    /// <param name="arrayRid">The identifier of the array item whose elements are to be built.</param>
    /// <param name="eddService">The <see cref="IEddService"/> instance to be used to access the data in the Structure.</param>
    /// <param name="wsStorage">Interface to access properties of an object quickly.</param>
    /// <param name="systemId">The system Id.</param>
    /// <param name="context">The execution context.</param>
    /// <returns>
    /// The sequence of <see cref="IdentifiedValue" /> RIDs of variables who's values may have changed.
    /// </returns>
    /// <exception cref="System.ArgumentException">dataRid</exception>
    public override IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier arrayRid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        if (!(arrayRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentException("dataRid");
        }
        var idedNonValueItemReferenceIdentifier = (IdedNonValueItemReferenceIdentifier) arrayRid;
        var result = new List<IdentifiedValue>();

        try
        {
            // Only elements that have already been created are reported. With an empty cache, the
            // device description is not queried at all.
            Dictionary<uint, IDataItem> cachedElements;
            lock (arrayElements)
            {
                cachedElements = new Dictionary<uint, IDataItem>(arrayElements);
            }
            if (cachedElements.Count > 0)
            {
                var attributeRid = BuildAttributeRid(idedNonValueItemReferenceIdentifier, ItemTypeEnum.Elements);
                var eddChildrenSpecifier = new EddChildrenSpecifier(attributeRid, context);
                // Children are materialized once because they are scanned again for every cached
                // index.
                var eddServiceReferences = eddService.GetChildren(eddChildrenSpecifier).ToArray();
                foreach (var index in cachedElements.Keys)
                {
                    foreach (var childReference in eddServiceReferences)
                    {
                        var rIdBuilder = new ReferenceIdentifierBuilder();
                        var elementIndex = (uint)childReference.LookUpFeature(FeatureType.Index).Value;
                        // A cached index yields results only when the device description lists a
                        // child with the same Rid. Indices with no matching child add nothing.
                        if (elementIndex != index)
                        {
                            continue;
                        }
                        var referenceIdentifierElement = childReference.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray()[0];
                        var keyElements = attributeRid.AttributeAccessKey.KeyElements.Concat(new[]
                        {
                            new ReferenceIdentifierElement(ItemTypeEnum.Element, elementIndex),
                            new ReferenceIdentifierElement(referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId)
                        });
                        var dataRid = rIdBuilder.CreateSimpleRid(referenceIdentifierElement.ItemType, new CompoundKey(keyElements));
                        // Unlike the Build methods, this asks the cached element instance, so any
                        // state it holds is reflected in the result.
                        var collection = cachedElements[index].GetElementRids(dataRid, eddService, wsStorage, systemId, context);
                        result.AddRange(collection);
                    }
                }
            }
        }
        catch (ObjectDisposedException)
        {
            result.Clear();
        }
        return result;
    }

    /// <inheritdoc />
    public override IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        if (!(dataRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentException("dataRid");
        }
        var result = new List<IdedValueItemReferenceIdentifier>();
        try
        {
            var attributeRid = BuildAttributeRid((IdedNonValueItemReferenceIdentifier) dataRid, ItemTypeEnum.Elements);
            var eddChildrenSpecifier = new EddChildrenSpecifier(attributeRid, context);
            using (var enumerator = eddService.GetChildren(eddChildrenSpecifier).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    var rIdBuilder = new ReferenceIdentifierBuilder();
                    var referenceIdentifierElement = current.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray()[0];
                    uint value = (uint) current.LookUpFeature(FeatureType.Index).Value;
                    var keyElements = attributeRid.AttributeAccessKey.KeyElements.Concat(new[]
                    {
                        new ReferenceIdentifierElement(ItemTypeEnum.Element, value),
                        new ReferenceIdentifierElement(referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId)
                    });
                    var elementDataRid = rIdBuilder.CreateSimpleRid(referenceIdentifierElement.ItemType, new CompoundKey(keyElements));
                    // Each child is created fresh, and its identifiers are built with the data
                    // path only, because no type identifier is involved here.
                    IList<IdedValueItemReferenceIdentifier> collection = DataItemFactory.CreateDataItem(referenceIdentifierElement.ItemType, referenceIdentifierElement.ItemId, eddService, context, KeyElements).BuildAllElementRids(elementDataRid, dataSource, eddService, wsStorage, systemId, context);
                    result.AddRange(collection);
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // Disposal during enumeration discards partial results, so callers see either a
            // complete list or an empty one.
            result.Clear();
        }
        return result;
    }
}
