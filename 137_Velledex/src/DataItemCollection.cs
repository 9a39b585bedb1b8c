/*
 * Holds one collection node of a keyed data-item tree and routes key paths through it to one child
 * item per member. A path addressed to a collection is laid out as the collection element, a
 * Members element with id 0, a Member element carrying the member id, and then the child's own
 * path. Create, Get and Remove check index 0, use the id at index 2 as the dictionary key, and
 * hand the child the path from index 3 onward. Children live in a dictionary keyed by member id,
 * and every method that reads or changes it locks on that same dictionary. The remaining methods
 * walk the members the EDD service lists, or the stored children, and merge what each child
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;

/// <summary>
/// Children are created the first time Create names their member id, and are cached until Remove
/// drops them. Get never creates a child.
/// </summary>
public class DataItemCollection : DataItemBase, ICollection, IDataItem
{
    /// <summary>
    /// Builds a child item from an item type and id; the constructor rejects null.
    /// </summary>
    private IDataItemFactory dataItemFactory;
    /// <summary>
    /// Maps a member id to its child. The field is readonly, so the monitor object every method
    /// locks on never changes.
    /// </summary>
    private readonly Dictionary<uint, IDataItem> childDataItems;
    /// <summary>
    /// Key prefix given to the constructor. It may be null, in which case Create starts each
    /// child's path with only the first three elements of the incoming path.
    /// </summary>
    private List<ReferenceIdentifierElement> keyElements;

    private IDataItemFactory DataItemFactory
    {
        get { return this.dataItemFactory; }
        set { this.dataItemFactory = value; }
    }

    private List<ReferenceIdentifierElement> KeyElements
    {
        get { return this.keyElements; }
        set { this.keyElements = value; }
    }

    /// <summary>
    /// Passes the prefix to the base and also keeps its own reference for building child paths. The
    /// dictionary starts empty.
    /// </summary>
    public DataItemCollection(IDataItemFactory dataItemFactory, uint localId, List<ReferenceIdentifierElement> keyElements)
        : base(localId, ItemTypeEnum.Collection, keyElements)
    {
        if (dataItemFactory == null)
            throw new ArgumentNullException("dataItemFactory");
        this.DataItemFactory = dataItemFactory;
        this.ItemId = localId;
        this.KeyElements = keyElements;
        this.childDataItems = new Dictionary<uint, IDataItem>();
    }

    /// <summary>
    /// Example: for [Collection 7, Members 0, Member 3, T 12, …] with ItemId 7, member 3 is looked
    /// up. If it is missing, a child of type T and id 12 is built with the prefix KeyElements plus
    /// the first three elements, and stored under key 3. The child's Create then gets [T 12, …]. A
    /// one-element path returns this node.
    /// </summary>
    public override IDataItem Create(SystemId systemId, List<ReferenceIdentifierElement> startingKeyElements,
        IEddService eddService, CallHandleContext context)
    {
        IDataItem dataItem;
        object childDataItemsLock;
        bool lockTaken;
        List<ReferenceIdentifierElement> referenceIdentifierElementList;
        ReferenceIdentifierElement referenceIdentifierElement;
        uint memberId;

        if (systemId == null)
            throw new ArgumentNullException("systemId");
        if (eddService == null)
            throw new ArgumentNullException("eddService");
        if (startingKeyElements == null)
            throw new ArgumentNullException("startingKeyElements");
        // Accepts exactly one element (this collection itself) or at least four, since the lookup
        // of startingKeyElements[3] further down needs a fourth element.
        if (startingKeyElements.Count != 1 && startingKeyElements.Count < 4)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ArgumentInvalid), "KeyElements' contents");

        // Element 0 must name this collection. Both the id and the Collection type are checked
        // before anything else is read.
        referenceIdentifierElement = startingKeyElements[0];
        this.ValidateItemId(this.ItemId, referenceIdentifierElement.ItemId);
        this.ValidateItemType(ItemTypeEnum.Collection, referenceIdentifierElement.ItemType);
        if (startingKeyElements.Count == 1)
            return this;

        // Lookup, validation and insert all happen under one lock. Without it, two callers could
        // both miss member 3, and the second Dictionary.Add would throw on the duplicate key.
        childDataItemsLock = this.childDataItems;
        lockTaken = false;
        try
        {
            Monitor.Enter(childDataItemsLock, ref lockTaken);
            memberId = startingKeyElements[2].ItemId;
            // Only element 2 keys the child. Element 1 is not inspected here.
            if (!this.childDataItems.TryGetValue(memberId, out dataItem))
            {
                referenceIdentifierElementList = new List<ReferenceIdentifierElement>();
                if (this.KeyElements != null)
                {
                    // Copying the list keeps the AddRange below from growing the stored
                    // KeyElements list.
                    referenceIdentifierElementList = this.KeyElements.ToList<ReferenceIdentifierElement>();
                }
                referenceIdentifierElementList.AddRange(startingKeyElements.GetRange(0, 3));
                // Validation runs before the child is built. A member id that the description does
                // not list throws, and nothing is added.
                this.ValidateMemberReference(eddService, this.ItemId, memberId, context);
                dataItem = this.DataItemFactory.CreateDataItem(startingKeyElements[3].ItemType, startingKeyElements[3].ItemId,
                    eddService, context, referenceIdentifierElementList);
                this.childDataItems.Add(memberId, dataItem);
            }
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(childDataItemsLock);
        }
        // The call to the child runs outside the lock. The range starts at 3 so that the child
        // sees its own element at index 0, just as this method checks its own element there.
        return dataItem.Create(systemId, startingKeyElements.GetRange(3, startingKeyElements.Count - 3), eddService, context);
    }

    /// <summary>
    /// Returns this node for a one-element path. It returns null for a two-element path or for a
    /// member id with no stored child. Any other path is handed to the stored child with the first
    /// three elements removed.
    /// </summary>
    public override IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElements)
    {
        IDataItem dataItem;
        object childDataItemsLock;
        bool lockTaken;
        ReferenceIdentifierElement referenceIdentifierElement;

        if (systemId == null)
            throw new ArgumentNullException("systemId");
        if (keyElements == null)
            throw new ArgumentNullException("keyElements");

        referenceIdentifierElement = keyElements[0];
        this.ValidateItemId(this.ItemId, referenceIdentifierElement.ItemId);
        this.ValidateItemType(ItemTypeEnum.Collection, referenceIdentifierElement.ItemType);
        if (keyElements.Count == 1)
            return this;

        // A path such as [Collection 7, Members 0] names no member, so it yields null rather than
        // an exception.
        if (keyElements.Count < 3)
        {
            return null;
        }

        childDataItemsLock = this.childDataItems;
        lockTaken = false;
        try
        {
            Monitor.Enter(childDataItemsLock, ref lockTaken);
            if (!this.childDataItems.TryGetValue(keyElements[2].ItemId, out dataItem))
            {
                // Returning from inside the try still runs the finally block, so the lock is
                // released.
                return null;
            }
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(childDataItemsLock);
        }
        // The child is read under the lock, but its Get runs after the lock is released.
        return dataItem.Get(systemId, keyElements.GetRange(3, keyElements.Count - 3));
    }

    /// <summary>
    /// Needs at least four elements. [Collection 7, Members 0, Member 3, T 12] drops member 3's
    /// whole child. A longer path is passed to that child, so it can remove something below itself.
    /// An unknown member id returns false.
    /// </summary>
    public override bool Remove(List<ReferenceIdentifierElement> keyElements)
    {
        uint memberId;
        object childDataItemsLock;
        bool lockTaken;
        IDataItem dataItem;
        bool removed;
        ReferenceIdentifierElement referenceIdentifierElement;

        if (keyElements == null)
            throw new ArgumentNullException("keyElements");
        if (keyElements.Count < 4)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ArgumentInvalid), "KeyElements' contents");

        referenceIdentifierElement = keyElements[0];
        this.ValidateItemId(this.ItemId, referenceIdentifierElement.ItemId);
        this.ValidateItemType(ItemTypeEnum.Collection, referenceIdentifierElement.ItemType);
        memberId = keyElements[2].ItemId;
        childDataItemsLock = this.childDataItems;
        lockTaken = false;
        try
        {
            Monitor.Enter(childDataItemsLock, ref lockTaken);
            if (this.childDataItems.TryGetValue(memberId, out dataItem))
            {
                // With exactly four elements the entry is removed without comparing element 3 to
                // the stored child's type or id.
                if (keyElements.Count == 4)
                {
                    this.childDataItems.Remove(memberId);
                    removed = true;
                }
                else
                    removed = dataItem.Remove(keyElements.GetRange(3, keyElements.Count - 3));
            }
            else
                removed = false;
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(childDataItemsLock);
        }
        return removed;
    }

    /// <summary>
    /// Forwards the call to every stored child and concatenates the variables they return. Nothing
    /// is set on this node itself, and an empty collection yields an empty list.
    /// </summary>
    public override IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality)
    {
        List<IVariable> variables;
        object childDataItemsLock;
        bool lockTaken;
        IEnumerator<IDataItem> enumerator;

        variables = new List<IVariable>();
        childDataItemsLock = this.childDataItems;
        lockTaken = false;
        try
        {
            Monitor.Enter(childDataItemsLock, ref lockTaken);
            enumerator = this.childDataItems.Values.GetEnumerator();
            using (enumerator)
            {
                while (enumerator.MoveNext())
                {
                    IDataItem current = enumerator.Current;
                    variables.AddRange(current.SetQualityBelow(exceptedParamRefIds, quality));
                }
            }
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(childDataItemsLock);
        }

        return variables;
    }

    /// <summary>
    /// Returns normally only when the EDD service lists a member of collection collectionAccessKey
    /// whose MemberId feature equals childAccessKey; every other outcome throws a StatusException.
    /// An ObjectDisposedException anywhere in the lookup is swallowed, and the method then also
    /// returns normally, so Create goes on to build the child.
    /// </summary>
    protected void ValidateMemberReference(IEddService eddService, uint collectionAccessKey, uint childAccessKey, CallHandleContext context)
    {
        CompoundKey compoundKey;
        EddChildrenSpecifier childrenSpecifier;
        IEnumerable<EddServiceReference> children;
        List<EddServiceReference> list;
        bool found;

        try
        {
            // The query key [Collection collectionAccessKey, Members 0] matches the first two
            // elements of the paths that Create receives.
            compoundKey = new CompoundKey(
                new List<ReferenceIdentifierElement>()
                {
                    new ReferenceIdentifierElement(ItemTypeEnum.Collection,
                        collectionAccessKey),
                    new ReferenceIdentifierElement(ItemTypeEnum.Members, 0)
                });
            childrenSpecifier = new EddChildrenSpecifier(new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Members, compoundKey), context);
            children = eddService.GetChildren(childrenSpecifier);
            // An existing List is reused as it is. Any other sequence is copied once, so the Any
            // check and the loop do not enumerate the service result twice.
            list = children as List<EddServiceReference> ?? children.ToList<EddServiceReference>();
            // A collection with no members at all is reported with the NotLockedForWriting code
            // and a message naming the collection.
            if (!list.Any<EddServiceReference>())
                throw new StatusException(new ConfigurationStatus(StatusCodes.CommonStatus.NotLockedForWriting),
                    string.Format("Collection {0} has no member.", collectionAccessKey));

            using (List<EddServiceReference>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    EddServiceReference current = enumerator.Current;
                    try
                    {
                        // Convert.ToUInt32 accepts any convertible value. Any exception from the
                        // feature lookup or the conversion is turned into the same
                        // undefined-member status as a plain mismatch.
                        found = Convert.ToUInt32(
                            current.LookUpFeature(FeatureType.MemberId).Value) == childAccessKey;
                    }
                    catch (Exception)
                    {
                        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnknownEntry),
                            string.Format("Reference to undefined member {0}.", childAccessKey));
                    }
                    if (found)
                        return;
                }
            }
            // Reached only when every listed member was checked and none matched.
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnknownEntry),
                string.Format("Reference to undefined member {0}.", childAccessKey));
        }
        catch (ObjectDisposedException)
        {
        }
    }

    /// <summary>
    /// Reads childDataItems under the lock that Create and Remove use.
    /// </summary>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        List<KeyedValue> keyedValues;
        IEnumerator<KeyValuePair<uint, IDataItem>> enumerator;
        KeyValuePair<uint, IDataItem> current;
        List<KeyedValue> childKeyedValues;
        IEnumerator<KeyedValue> childEnumerator;
        KeyedValue keyedValue;
        List<ReferenceIdentifierElement> referenceIdentifierElements;

        keyedValues = new List<KeyedValue>();
        // The lock is held for the whole walk, including each child's own BuildModifiedKeyedValues
        // call.
        lock (this.childDataItems)
        using (enumerator = this.childDataItems.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                current = enumerator.Current;
                // A child returns null when it has nothing modified, so it adds nothing. This node
                // returns null in the same case, which lets a parent collection skip it the same
                // way.
                if ((childKeyedValues = current.Value.BuildModifiedKeyedValues()) == null)
                    continue;
                using (childEnumerator = childKeyedValues.GetEnumerator())
                {
                    while (childEnumerator.MoveNext())
                    {
                        keyedValue = childEnumerator.Current;
                        // Each child key gets this node's prefix. Example: ItemId 7, member key 3
                        // and child key [T 12] give [Collection 7, Members 0, Member 3, T 12], the
                        // same path shape that Create and Get accept.
                        referenceIdentifierElements = new List<ReferenceIdentifierElement>();
                        referenceIdentifierElements.Add(
                            new ReferenceIdentifierElement(ItemTypeEnum.Collection,
                                this.ItemId));
                        referenceIdentifierElements.Add(
                            new ReferenceIdentifierElement(ItemTypeEnum.Members, 0));
                        referenceIdentifierElements.Add(
                            new ReferenceIdentifierElement(ItemTypeEnum.Member,
                                current.Key));
                        referenceIdentifierElements.AddRange(keyedValue.Key.KeyElements);
                        keyedValues.Add(
                            new KeyedValue(new CompoundKey(referenceIdentifierElements),
                                keyedValue.Parameter));
                    }
                }
            }
        }
        // Null instead of an empty list, matching the null check a parent makes at its own child
        // loop.
        if (keyedValues.Count == 0)
            return null;
        return keyedValues;
    }

    /// <summary>
    /// Builds the element identifiers for every member the EDD service lists for dataRid, whether
    /// or not a child is stored for it. For each member, a data path and a parallel type path are
    /// built, ending in [Member id, member type and id]. A fresh child from the factory is then
    /// asked for its own list element identifiers.
    /// </summary>
    public override IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid,
        DdItemReferenceIdentifier typeRid, IDataSource dataSource, IEddService eddService,
        IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        List<IdentifiedValue> identifiedValues;
        IdedNonValueItemReferenceIdentifier itemRid;
        AttributeKeywordReferenceIdentifier attributeAccessKey;
        EddChildrenSpecifier childrenSpecifier;
        ReferenceIdentifierElement[] typeKeyElements;
        IEnumerator<EddServiceReference> enumerator;
        ReferenceIdentifierBuilder builder;
        ReferenceIdentifierElement keyElement;
        uint memberId;
        IEnumerable<ReferenceIdentifierElement> keyElements;
        DdItemReferenceIdentifier index;
        IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements;
        DdItemReferenceIdentifier ddItemReferenceIdentifier;
        IList<IdentifiedValue> memberIdentifiedValues;

        // Only this identifier type carries the item key needed by BuildAttributeRid. Any other
        // type throws at once.
        if (!(dataRid is IdedNonValueItemReferenceIdentifier))
            throw new ArgumentException("dataRid");

        itemRid = (IdedNonValueItemReferenceIdentifier) dataRid;

        identifiedValues = new List<IdentifiedValue>();
        try
        {
            attributeAccessKey = this.BuildAttributeRid(itemRid, ItemTypeEnum.Members);
            childrenSpecifier = new EddChildrenSpecifier(attributeAccessKey, context);
            // The cast throws InvalidCastException if typeRid is not an
            // IdedNonValueItemReferenceIdentifier. The type path gets Members 0 appended
            // explicitly here.
            typeKeyElements = ((IdedNonValueItemReferenceIdentifier) typeRid).AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[1]
            {
                new ReferenceIdentifierElement(ItemTypeEnum.Members, 0U)
            }).ToArray<ReferenceIdentifierElement>();
            using (enumerator = eddService.GetChildren(childrenSpecifier).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    EddServiceReference current = enumerator.Current;
                    builder = new ReferenceIdentifierBuilder();
                    // The first key element of the member's reference gives the item type and id
                    // that the child is built from.
                    keyElement = current.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray<ReferenceIdentifierElement>()[0];
                    // Unboxing with (uint) only succeeds when the feature value is a boxed uint.
                    // Any other type throws InvalidCastException, unlike the Convert.ToUInt32 used
                    // in ValidateMemberReference.
                    memberId = (uint)current.LookUpFeature(FeatureType.MemberId).Value;
                    keyElements = attributeAccessKey.AttributeAccessKey.KeyElements.Concat<ReferenceIdentifierElement>(new ReferenceIdentifierElement[2]
                    {
                        new ReferenceIdentifierElement(ItemTypeEnum.Member, memberId),
                        new ReferenceIdentifierElement(keyElement.ItemType, keyElement.ItemId)
                    });
                    index = builder.CreateSimpleRid(keyElement.ItemType, new CompoundKey(keyElements));
                    // Same two trailing elements as the data path above, but placed under the type
                    // prefix, so that the child receives matching data and type identifiers.
                    referenceIdentifierElements = typeKeyElements.Concat<ReferenceIdentifierElement>(new ReferenceIdentifierElement[2]
                    {
                        new ReferenceIdentifierElement(ItemTypeEnum.Member, memberId),
                        new ReferenceIdentifierElement(keyElement.ItemType, keyElement.ItemId)
                    });
                    ddItemReferenceIdentifier = builder.CreateSimpleRid(keyElement.ItemType, new CompoundKey(referenceIdentifierElements));
                    // The child is built fresh for each member and is not stored in
                    // childDataItems. It gets this node's KeyElements unchanged as its prefix.
                    memberIdentifiedValues = this.DataItemFactory.CreateDataItem(keyElement.ItemType, keyElement.ItemId, eddService, context, this.KeyElements).BuildListElementRids(index, ddItemReferenceIdentifier, dataSource, eddService, wsStorage, systemId, context);
                    identifiedValues.AddRange(memberIdentifiedValues);
                }
            }
        }
        catch (ObjectDisposedException ex)
        {
            // A disposed object drops any partial results, so the caller gets an empty list rather
            // than a partial one.
            identifiedValues.Clear();
        }
        return identifiedValues;
    }

    /// <summary>
    /// Unlike the build methods, this only visits members that have a stored child. It walks the
    /// description's member list and hands each matched child a path of the attribute key plus
    /// [Member id, member type and id]. The lock is held for the whole walk, including the EDD
    /// query and each child's call.
    /// </summary>
    public override IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier collectionRid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        IdedNonValueItemReferenceIdentifier itemRid;
        List<IdentifiedValue> identifiedValues;
        AttributeKeywordReferenceIdentifier expressionRid;
        EddChildrenSpecifier getChildrenSpec;
        IEnumerator<EddServiceReference> enumerator;
        EddServiceReference current;
        uint memberId;
        IEnumerator<uint> memberIdEnumerator;
        uint storedMemberId;
        ReferenceIdentifierBuilder builder;
        ReferenceIdentifierElement referenceId;
        IEnumerable<ReferenceIdentifierElement> fullKeyElements;
        DdItemReferenceIdentifier fullRid;
        IDataItem item;
        IList<IdentifiedValue> memberIdentifiedValues;

        if (!(collectionRid is IdedNonValueItemReferenceIdentifier))
            throw new ArgumentException("arrayRid");

        itemRid = (IdedNonValueItemReferenceIdentifier)collectionRid;

        identifiedValues = new List<IdentifiedValue>();
        try
        {
            // An empty dictionary returns an empty list without querying the EDD service.
            lock (this.childDataItems)
            if (this.childDataItems.Count > 0)
            {
                expressionRid = this.BuildAttributeRid(itemRid, ItemTypeEnum.Members);
                getChildrenSpec = new EddChildrenSpecifier(expressionRid, context);
                using (enumerator = eddService.GetChildren(getChildrenSpec).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        current = enumerator.Current;
                        memberId = (uint)current.LookUpFeature(FeatureType.MemberId).Value;
                        // This scans the keys because it matches member ids from the description
                        // against the ids stored here. It stops at the first match, and ids are
                        // unique dictionary keys. These reads happen under the lock.
                        using (memberIdEnumerator = this.childDataItems.Keys.GetEnumerator())
                        {
                            while (memberIdEnumerator.MoveNext())
                            {
                                storedMemberId = memberIdEnumerator.Current;
                                if (storedMemberId != memberId)
                                    continue;
                                builder = new ReferenceIdentifierBuilder();
                                referenceId = current.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray<ReferenceIdentifierElement>()[0];
                                fullKeyElements = expressionRid.AttributeAccessKey.KeyElements.Concat<ReferenceIdentifierElement>(new ReferenceIdentifierElement[2]
                                {
                                    new ReferenceIdentifierElement(ItemTypeEnum.Member, memberId),
                                    new ReferenceIdentifierElement(referenceId.ItemType, referenceId.ItemId)
                                });
                                fullRid = builder.CreateSimpleRid(referenceId.ItemType, new CompoundKey(fullKeyElements));
                                // The key was just read from the same dictionary under the lock,
                                // so the indexer finds it.
                                item = this.childDataItems[storedMemberId];
                                memberIdentifiedValues = item.GetElementRids(fullRid, eddService, wsStorage, systemId, context);
                                identifiedValues.AddRange(memberIdentifiedValues);
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (ObjectDisposedException ex)
        {
            // As in the other builders, a disposed object clears whatever was collected and an
            // empty list is returned.
            identifiedValues.Clear();
        }
        return identifiedValues;
    }

    /// <summary>
    /// Collects value identifiers for every member the EDD service lists for dataRid. For each
    /// member, a fresh child is built from the factory with this node's KeyElements, and the child
    /// receives the path of the attribute key plus [Member id, member type and id]. Stored children
    /// are not consulted.
    /// </summary>
    public override IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        List<IdedValueItemReferenceIdentifier> idedValueItemReferenceIdentifiers;
        IEnumerator<EddServiceReference> enumerator;
        IdedNonValueItemReferenceIdentifier itemRid;
        AttributeKeywordReferenceIdentifier identifier;
        EddServiceReference current;

        if (!(dataRid is IdedNonValueItemReferenceIdentifier))
            throw new ArgumentException("dataRid");
        itemRid = (IdedNonValueItemReferenceIdentifier)dataRid;

        idedValueItemReferenceIdentifiers = new List<IdedValueItemReferenceIdentifier>();
        try
        {
            identifier = this.BuildAttributeRid(itemRid, ItemTypeEnum.Members);

            EddChildrenSpecifier childrenSpecifier = new EddChildrenSpecifier(identifier, context);
            using (enumerator = eddService.GetChildren(childrenSpecifier).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    current = enumerator.Current;
                    ReferenceIdentifierBuilder builder = new ReferenceIdentifierBuilder();
                    ReferenceIdentifierElement keyElement = current.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray<ReferenceIdentifierElement>()[0];
                    uint memberId = (uint)current.LookUpFeature(FeatureType.MemberId).Value;
                    IEnumerable<ReferenceIdentifierElement> keyElements = identifier.AttributeAccessKey.KeyElements.Concat<ReferenceIdentifierElement>(new ReferenceIdentifierElement[2]
                    {
                        new ReferenceIdentifierElement(ItemTypeEnum.Member, memberId),
                        new ReferenceIdentifierElement(keyElement.ItemType, keyElement.ItemId)
                    });
                    // Example: attribute key K and member 3 of type T with id 12 give the index
                    // path K followed by [Member 3, T 12].
                    DdItemReferenceIdentifier index = builder.CreateSimpleRid(keyElement.ItemType, new CompoundKey(keyElements));

                    // Any child type the factory builds decides which value identifiers come back.
                    // Those identifiers are appended in the order the description lists the
                    // members.
                    IList<IdedValueItemReferenceIdentifier> valueItemReferenceIdentifiers =
                        this.DataItemFactory.CreateDataItem(keyElement.ItemType, keyElement.ItemId, eddService, context, this.KeyElements).BuildAllElementRids(index, dataSource, eddService, wsStorage, systemId, context);
                    idedValueItemReferenceIdentifiers.AddRange(valueItemReferenceIdentifiers);
                }
            }
        }
        catch (ObjectDisposedException ex)
        {
            // A disposed object discards partial results, so the caller gets an empty list.
            idedValueItemReferenceIdentifiers.Clear();
        }
        return idedValueItemReferenceIdentifiers;
    }
}
