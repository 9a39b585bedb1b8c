using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A container for both VariableItems and RecordItems. Other types of DataItems always expect their parents to be RecordItems.
/// Implements the Record interface.
/// </summary>
public class RecordDataItem : DataItemBase, IDataItem, IRecord
{
    IDataItemFactory DataItemFactory { get; set; }

    ///<summary>Holds Dictionary of child items in this instance</summary>
    private readonly Dictionary<uint, IDataItem> ChildItems;

    ///<summary>Holds the key elements of this instance</summary>
    private List<ReferenceIdentifierElement> keyElements;

    private new List<ReferenceIdentifierElement> KeyElements
    {
        get { return keyElements; }
        set { keyElements = value; }
    }

    ///<summary>prepares key elements collection for use by others</summary>
    public RecordDataItem(IDataItemFactory dataItemFactory, uint itemId, IEnumerable<ReferenceIdentifierElement> keyElements)  // a key element is an itemtype and itemid pair
        : base(itemId, ItemTypeEnum.Record, keyElements)
    {
        if (dataItemFactory == null){throw new ArgumentNullException("dataItemFactory");}

        DataItemFactory = dataItemFactory;
        // The id is set again here before any key lookup uses it, because every key-based method
        // compares the first key element against ItemId.
        ItemId = itemId;  // Very important, extremely bad things will happen if the ItemId of this instance doesn't get updated properly before any key-based operations occur!
        ChildItems = new Dictionary<uint, IDataItem>();
        // The cast needs the argument to be a List or null: any other IEnumerable throws
        // InvalidCastException here. A null list is later read as an empty prefix when child keys
        // are built.
        KeyElements = (List<ReferenceIdentifierElement>)keyElements;
    }

    ///<summary>creates an identified instance of a data item</summary>
    public override IDataItem Create(SystemId systemId, List<ReferenceIdentifierElement> startingKeyElements, IEddService eddService, CallHandleContext context)
    {
        IDataItem resultItem;

        if (systemId == null) { throw new ArgumentNullException("systemId"); }

        if (eddService == null){throw new ArgumentNullException("eddService");}

        if (startingKeyElements == null){throw new ArgumentNullException("startingKeyElements");}

        // Only a key of exactly one element (this record itself) or of four or more elements gets
        // through. Counts 0, 2 and 3 are rejected, because a child is reached only through the
        // layout record, instance, parameter, child item.
        if (startingKeyElements.Count != 1 && startingKeyElements.Count < 4){throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidParameter), "keyElements' contents");}

        ReferenceIdentifierElement firstElement = startingKeyElements[0];
        ValidateItemId(ItemId, firstElement.ItemId);
        ValidateItemType(ItemTypeEnum.Record, firstElement.ItemType);

        // A single element names the record itself, so no child is created.
        if (startingKeyElements.Count == 1)
        {
            return this;
        }

        // The lookup and the add are done under one lock so that two threads creating the same
        // member cannot both add it. Dictionary.Add would throw on the duplicate key.
        lock(ChildItems)
        {
            // Children are keyed by the parameter id found at index 2. Index 1 is the instance
            // element and is not used for the lookup.
            var paramItemId = startingKeyElements[2].ItemId;
            if (!ChildItems.TryGetValue(paramItemId, out resultItem))
            {
                // The child's prefix is this record's own key elements plus the record, instance
                // and parameter elements. For a 6-element key the child gets its prefix plus
                // elements 0 to 2, and is created from the type and id at index 3.
                List<ReferenceIdentifierElement> childKeyElements = KeyElements != null ? KeyElements.ToList() : new List<ReferenceIdentifierElement>();
                childKeyElements.AddRange(startingKeyElements.GetRange(0, 3));
                resultItem = DataItemFactory.CreateDataItem(startingKeyElements[3].ItemType,
                                                             startingKeyElements[3].ItemId, eddService, context,
                                                             childKeyElements);
                ChildItems.Add(paramItemId, resultItem);
            }
        }

        // The child is asked to continue with the key from index 3 on. For 6 elements it receives
        // 3, and its own first element is the child item itself.
        return resultItem.Create(systemId, startingKeyElements.GetRange(3, startingKeyElements.Count - 3), eddService, context);
    }

    ///<summary>sets the quality of all records in an identified instance of a data item tree below a given quality</summary>
    public override IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality)
    {
        // The list is empty when the record has no children.
        var result = new List<IVariable>();

        // Need to lock ChildItems while iterating through loop because other threads could potentially perform an Add or
        // a remove through the Rid mechanism (which methinks activates this bit of code(s) in this method).
        lock(ChildItems)
        {
            foreach(var childItem in ChildItems)
            {
                result.AddRange(childItem.Value.SetQualityBelow(exceptedParamRefIds, quality));
            }
        }

        return result;
    }

    ///<summary>removes the ith instance of a data item from a data item tree</summary>
    public override bool Remove(List<ReferenceIdentifierElement> keyElements)
    {
        // An unknown parameter id is not an error; false is returned and nothing changes.
        bool result = false;

        if (keyElements == null)
        {
            throw new ArgumentNullException("keyElements");
        }

        // Fewer than four elements cannot name a child of this record, so such a key is rejected
        // and the record never removes itself.
        if (keyElements.Count < 4)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidParameter),
                "keyElements' contents");
        }

        ReferenceIdentifierElement firstElement = keyElements[0];
        ValidateItemId(ItemId, firstElement.ItemId);
        ValidateItemType(ItemTypeEnum.Record, firstElement.ItemType);

        var keyItemId = keyElements[2].ItemId;
        lock (ChildItems)
        {
            IDataItem childItemToDelete;

            if (ChildItems.TryGetValue(keyItemId, out childItemToDelete))
            {
                // A key of exactly four elements ends at the direct child, which is dropped with
                // its whole subtree. Longer keys are passed down so only a deeper member is
                // removed.
                if (keyElements.Count == 4)
                {
                    ChildItems.Remove(keyItemId);
                    result = true;
                }
                else
                {
                    result = childItemToDelete.Remove(keyElements.GetRange(3, keyElements.Count - 3));
                }
            }
        }

        return result;
    }

    ///<summary>called on the data item tree to create iterated by key versions of modified values</summary>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        List<KeyedValue> result = new List<KeyedValue>();
        // This loop takes the lock on ChildItems that the other methods use.
        lock (ChildItems)
        foreach (var kvp in ChildItems)
        {
            List<KeyedValue> kvs = kvp.Value.BuildModifiedKeyedValues();
            if (kvs != null)
            {
                foreach (var keyValue in kvs)
                {
                    List<ReferenceIdentifierElement> referenceIdentifierElement = new List<ReferenceIdentifierElement>();
                    // Each child key is prefixed with record, instance 0 and parameter elements,
                    // so a child key [V,5] under parameter 7 becomes [Record ItemId, Instance 0,
                    // Parameter 7, V, 5].
                    referenceIdentifierElement.Add(new ReferenceIdentifierElement(ItemTypeEnum.Record, ItemId));
                    referenceIdentifierElement.Add(new ReferenceIdentifierElement(ItemTypeEnum.Members, 0));  // always instance 0
                    referenceIdentifierElement.Add(new ReferenceIdentifierElement(ItemTypeEnum.Member, kvp.Key));
                    referenceIdentifierElement.AddRange(keyValue.Key.KeyElements);
                    result.Add(new KeyedValue(new CompoundKey(referenceIdentifierElement), keyValue.Parameter));
                }
            }
        }
        // Callers get null, not an empty list, when no child reports a change. Children returning
        // null are skipped in the same way.
        return result.Count == 0 ? null : result;
    }

    /// <summary>
    /// Given a value's RID, find sub-value RIDs. Throws if dataRid is not an IdedNonValueItemReferenceIdentifier.
    /// Warning: This method might throw an System.ObjectDisposedException if deletion happens while iterating through ChildItems
    /// </summary>
    /// <param name="dataRid">A value's RID</param>
    /// <param name="dataSource">All FDI data read/written through this source</param>
    /// <param name="eddService">eddService Provides access to names and values for EDD defined entities</param>
    /// <param name="wsStorage">The current workspace Data storage. Cannot reference IWorkspaceStorage because that would
    /// cause a circular dependency. So utilize the one passed in from the ConfigurationService.</param>
    /// <param name="context">unique instance for the thread</param>
    /// <param name="systemId">destination for communications, contains address and network number</param>
    /// <returns>the list of sub-value RIDs</returns>
    public override IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid, DdItemReferenceIdentifier typeRid,
       IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        if (!(dataRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentNullException("dataRid");
        }

        List<IdentifiedValue> listElementRids = new List<IdentifiedValue>();

        IdedNonValueItemReferenceIdentifier valueRid = (IdedNonValueItemReferenceIdentifier)dataRid;

        try
        {
            // The record's instance RID is what the EDD service is asked for, so the members come
            // from the device description and not from the children held in this tree.
            var recordRid = BuildAttributeRid(valueRid, ItemTypeEnum.Members);
            EddChildrenSpecifier parameterSpecifier = new EddChildrenSpecifier((DdItemReferenceIdentifier)recordRid, context);
            // The type key is the type RID's key elements with instance 0 appended, matching the
            // data key built from recordRid.
            List<ReferenceIdentifierElement> keyElements = ((IdedNonValueItemReferenceIdentifier)typeRid).AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[]{new ReferenceIdentifierElement(ItemTypeEnum.Members, 0) }).ToList();
            IEnumerable<EddServiceReference> eddServiceReferences = eddService.GetChildren(parameterSpecifier);

            foreach (EddServiceReference eddServiceRef in eddServiceReferences)
            {
                ReferenceIdentifierBuilder builder = new ReferenceIdentifierBuilder();
                // The first key element of the member's reference gives its item type and id. The
                // parameter id comes from the Id feature and is cast to uint.
                var recordParameter = eddServiceRef.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray()[0];
                uint paramId = (uint)eddServiceRef.LookUpFeature(FeatureType.MemberId).Value;

                // get rid for record member data value and its data type
                var dataKeys = recordRid.AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[] {
                    new ReferenceIdentifierElement(ItemTypeEnum.Member, paramId),
                    new ReferenceIdentifierElement(recordParameter.ItemType, recordParameter.ItemId),
                });
                DdItemReferenceIdentifier recordMemberRid = builder.CreateSimpleRid(recordParameter.ItemType, new CompoundKey(dataKeys));

                // get rid for record member data value's type (typeof record member data value = typeRid)
                var typeKeys = keyElements.Concat(new ReferenceIdentifierElement[] {
                    new ReferenceIdentifierElement(ItemTypeEnum.Member,  paramId),
                    new ReferenceIdentifierElement(recordParameter.ItemType, recordParameter.ItemId),
                });
                DdItemReferenceIdentifier typeOfRecordMemberRid = builder.CreateSimpleRid(recordParameter.ItemType, new CompoundKey(typeKeys));

                // A new data item is made for each member only to build its RIDs. It is never
                // added to ChildItems, so this call does not grow the tree.
                IList<IdentifiedValue> memberAsList = DataItemFactory.CreateDataItem(recordParameter.ItemType, recordParameter.ItemId, eddService, context, KeyElements).
                    BuildListElementRids(recordMemberRid, typeOfRecordMemberRid, dataSource, eddService, wsStorage, systemId, context);
                listElementRids.AddRange(memberAsList);
            }
        }
        catch (ObjectDisposedException)
        {
            // A disposal during the walk ends the whole call with an empty list, not a partial
            // one.
            listElementRids.Clear();
        }

        return listElementRids;
    }
    #region IDataItem Members

    /// <summary>
    /// Given a RID, find sub-value RIDs. Throws if recordRid is not an IdedNonValueItemReferenceIdentifier.
    /// This method might throw an System.ObjectDisposedException if deletion happens while iterating through ChildItems
    /// </summary>
    /// <param name="recordRid">A record's RID</param>
    /// <param name="eddService">eddService Provides access to names and values for EDD defined entities</param>
    /// <param name="wsStorage">The current workspace Data storage. Cannot reference IWorkspaceStorage because that would
    /// cause a circular dependency. So utilize the one passed in from the ConfigurationService.</param>
    /// <param name="context">unique instance for the thread</param>
    /// <param name="systemId">Device instance identifier in ConfigurationService.DeviceLookupService.Instances</param>
    /// <returns>the list of sub-value RIDs</returns>
    public override IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier recordRid, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        if (!(recordRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentNullException("recordRid");
        }

        IdedNonValueItemReferenceIdentifier referenceIdentifier = (IdedNonValueItemReferenceIdentifier)recordRid;

        List<IdentifiedValue> listElementIds = new List<IdentifiedValue>();

        try
        {
            // With no children the EDD service is never queried and an empty list is returned.
            lock (ChildItems)
            if (ChildItems.Count > 0)
            {
                var recordParameterRid = BuildAttributeRid(referenceIdentifier, ItemTypeEnum.Members);
                EddChildrenSpecifier parameterSpecifier = new EddChildrenSpecifier((DdItemReferenceIdentifier)recordParameterRid, context);
                IEnumerable<EddServiceReference> eddServiceReferences = eddService.GetChildren(parameterSpecifier);

                foreach (EddServiceReference eddServiceRef in eddServiceReferences)
                {
                    uint paramId = (uint)eddServiceRef.LookUpFeature(FeatureType.MemberId).Value;

                    // Now that we know the paramID get all the get the DataItem's for all of the records keys and get their Valid Identifiers so the client can access those variables
                    foreach (var keyValuePair in ChildItems)
                    {
                        if (keyValuePair.Key == paramId)
                        {
                            ReferenceIdentifierBuilder builder = new ReferenceIdentifierBuilder();
                            var recordParameter = eddServiceRef.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray()[0];
                            var dataKeys = recordParameterRid.AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[] {
                                new ReferenceIdentifierElement(ItemTypeEnum.Member, paramId),
                                new ReferenceIdentifierElement(recordParameter.ItemType, recordParameter.ItemId),
                            });
                            DdItemReferenceIdentifier recordMemberRid = builder.CreateSimpleRid(recordParameter.ItemType, new CompoundKey(dataKeys));
                            IList<IdentifiedValue> elementIdsForKeyValPair = ChildItems[keyValuePair.Key].GetElementRids(recordMemberRid, eddService, wsStorage, systemId, context);
                            listElementIds.AddRange(elementIdsForKeyValPair);
                            // Each parameter id is a single dictionary key, so the search stops at
                            // the first match.
                            break;
                        }
                    }
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // A partial result is dropped when disposal interrupts the walk.
            listElementIds.Clear();
        }

        return listElementIds;
    }

    /// <summary>
    /// Given a value's RID, find sub-value RIDs. Throws if dataRid is not an IdedNonValueItemReferenceIdentifier.
    /// Warning: This method might throw an System.ObjectDisposedException if deletion happens while iterating through ChildItems
    /// </summary>
    /// <param name="dataRid">A value's RID</param>
    /// <param name="dataSource">All FDI data read/written through this source</param>
    /// <param name="eddService">eddService Provides access to names and values for EDD defined entities</param>
    /// <param name="wsStorage">The current workspace Data storage. Cannot reference IWorkspaceStorage because that would
    /// cause a circular dependency. So utilize the one passed in from the ConfigurationService.</param>
    /// <param name="context">unique instance for the thread</param>
    /// <param name="systemId">destination for communications, contains address and network number</param>
    /// <returns>the list of sub-value RIDs</returns>
    public override IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid,
       IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId, CallHandleContext context)
    {
        if (!(dataRid is IdedNonValueItemReferenceIdentifier))
        {
            throw new ArgumentNullException("dataRid");
        }

        List<IdedValueItemReferenceIdentifier> listElementRids = new List<IdedValueItemReferenceIdentifier>();

        IdedNonValueItemReferenceIdentifier valueRid = (IdedNonValueItemReferenceIdentifier)dataRid;

        try
        {
            var recordRid = BuildAttributeRid(valueRid, ItemTypeEnum.Members);
            EddChildrenSpecifier parameterSpecifier = new EddChildrenSpecifier((DdItemReferenceIdentifier)recordRid, context);
            IEnumerable<EddServiceReference> eddServiceReferences = eddService.GetChildren(parameterSpecifier);
            
            foreach (EddServiceReference eddServiceRef in eddServiceReferences)
            {
                ReferenceIdentifierBuilder builder = new ReferenceIdentifierBuilder();
                var recordParameter = eddServiceRef.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray()[0];
                uint paramId = (uint)eddServiceRef.LookUpFeature(FeatureType.MemberId).Value;

                // get rid for record member data value and its data type
                var dataKeys = recordRid.AttributeAccessKey.KeyElements.Concat(new ReferenceIdentifierElement[] {
                    new ReferenceIdentifierElement(ItemTypeEnum.Member, paramId),
                    new ReferenceIdentifierElement(recordParameter.ItemType, recordParameter.ItemId),
                });
                DdItemReferenceIdentifier recordMemberRid = builder.CreateSimpleRid(recordParameter.ItemType, new CompoundKey(dataKeys));

                // As in BuildListElementRids, the member item is temporary and is not stored in
                // ChildItems.
                IList<IdedValueItemReferenceIdentifier> memberAsList = DataItemFactory.CreateDataItem(recordParameter.ItemType, recordParameter.ItemId, eddService, context, KeyElements).
                    BuildAllElementRids(recordMemberRid, dataSource, eddService, wsStorage, systemId, context);
                listElementRids.AddRange(memberAsList);
            }
        }
        catch (ObjectDisposedException)
        {
            listElementRids.Clear();
        }

        return listElementRids;
    }

    /// <summary>called additional get method used to find a specific container (aka a record or a variable) and its contents within the data item tree</summary>
    public override IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElementList)
    {
        IDataItem resultItem = null;

        if (systemId == null) { throw new ArgumentNullException("systemId"); }

        if (keyElementList == null){throw new ArgumentNullException("keyElementList");}

        // An empty list throws ArgumentOutOfRangeException here, because there is no count check
        // before the first element is read.
        ReferenceIdentifierElement firstElement = keyElementList[0];
        ValidateItemId(ItemId, firstElement.ItemId);
        ValidateItemType(ItemTypeEnum.Record, firstElement.ItemType);

        if (keyElementList.Count == 1)
        {
            return this;
        }

        // A key of exactly two elements ends in the instance element and names nothing, so it
        // falls through to null.
        if (keyElementList.Count >= 3)
        {
            lock (ChildItems)
            {
                if (!ChildItems.TryGetValue(keyElementList[2].ItemId, out resultItem))
                {
                    return null;  // there's no such container in this tree (valid when retrieving from a server)
                }
            }

            // The child gets the key from index 3 on. For a three-element key that range is empty.
            return resultItem.Get(systemId, keyElementList.GetRange(3, keyElementList.Count - 3));
        }

        return null;
    }

    #endregion

}
