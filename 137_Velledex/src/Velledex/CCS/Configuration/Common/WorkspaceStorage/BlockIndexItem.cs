/*
 * Keeps one block level of a tree of data items that are addressed by lists of
 * ReferenceIdentifierElement, storing its children by item id. Create, Get and Remove each check
 * that the first key element names this block. Each then either acts on this node or strips that
 * element and forwards the rest of the key to the child picked by the second element. Create
 * builds missing children through the factory, while Get and Remove only look children up. Quality
 * changes and modified values are gathered from all children. Every access to the child dictionary
 * locks on that dictionary.
 */
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.WorkspaceStorage
{
    public class BlockIndexItem : DataItemBase, IBlockIndex, IDataItem
    {
        /// <summary>
        /// Maps each child's item id to its child item, and is the lock object for every read or
        /// write of itself.
        /// </summary>
        readonly Dictionary<uint, IDataItem> contents;
        IDataItemFactory dataItemFactory;

        /// <summary>
        /// Hides the base KeyElements and keeps the key elements given to the constructor, which
        /// Create uses as the start of each new child's key prefix.
        /// </summary>
        private new List<ReferenceIdentifierElement> KeyElements { get; set; }

        public BlockIndexItem(IDataItemFactory dataItemFactory, uint itemId, List<ReferenceIdentifierElement> keyElements)
                : base(itemId, ItemTypeEnum.Block, keyElements)
        {
            // A null factory is rejected here because Create would need it later to build
            // children.
            if (dataItemFactory == null)
            {
                throw new ArgumentNullException("dataItemFactory");
            }

            this.dataItemFactory = dataItemFactory;
            this.ItemId = itemId;
            this.KeyElements = keyElements;

            this.contents = new Dictionary<uint, IDataItem>(); 
       }

        public override IDataItem Create(SystemId systemId, List<ReferenceIdentifierElement> startingKeyElements, IEddService eddService, CallHandleContext context)
        {
            // Parameter validation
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

            // An empty key cannot name this block, so it is rejected with an InvalidArgumentValue
            // status rather than failing on the index below.
            if (startingKeyElements.Count < 1)
            {
                throw new StatusException((Status)new Fdi.Core.ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.InvalidArgumentValue), "keyElements' contents");
            }

            ReferenceIdentifierElement key = startingKeyElements[0];
            this.ValidateItemId(this.ItemId, key.ItemId);
            this.ValidateItemType(ItemTypeEnum.Block, key.ItemType);

            // A one-element key addresses this block itself, so no child is created.
            if (startingKeyElements.Count == 1)
            {
                return this;
            }
            else
            {
                IDataItem dataItem;
                uint childItemId = startingKeyElements[1].ItemId;

                // Doing the lookup and the add under one lock means two concurrent Create calls
                // for the same child id end up with a single child.
                lock (contents)
                {
                    if (this.contents.TryGetValue(childItemId, out dataItem) == false)
                    {
                        // The child's prefix is this block's own key elements plus the first
                        // element of the incoming key. For example, KeyElements [A] and an
                        // incoming key [B, C, D] give child C the prefix [A, B].
                        List<ReferenceIdentifierElement> elements = new List<ReferenceIdentifierElement>(this.KeyElements);
                        elements.AddRange(startingKeyElements.GetRange(0, 1));
                        dataItem = this.dataItemFactory.CreateDataItem(startingKeyElements[1].ItemType, startingKeyElements[1].ItemId, eddService, context, elements );

                        this.contents.Add(childItemId, dataItem);
                    }
                }

                // Recursion runs outside the lock and passes the key starting at the child's
                // element. In the example above, child C receives [C, D].
                return dataItem.Create(systemId, startingKeyElements.GetRange(1, startingKeyElements.Count - 1), eddService, context);
            }
        }

        /// <summary>
        /// Asks every child to change its quality and returns all the variables they report, which
        /// is an empty list when there are no children.
        /// </summary>
        public override IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality)
        {
            List<IVariable> variables = new List<IVariable>();
            lock (contents)
            {
                foreach (var dataItem in this.contents)
                {
                    variables.AddRange(dataItem.Value.SetQualityBelow(exceptedParamRefIds, quality));
                }
            }

            return variables;
        }

        public override bool Remove(List<ReferenceIdentifierElement> keyElements)
        {
            if (keyElements == null)
            {
                throw new ArgumentNullException("keyElements");
            }

            // A block cannot remove itself, so the key must name at least this block and one
            // child.
            if (keyElements.Count < 2)
            {
                throw new StatusException((Status)new Fdi.Core.ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.InvalidArgumentValue), "keyElementList's contents");
            }

            ReferenceIdentifierElement key = keyElements[0];
            this.ValidateItemId(this.ItemId, key.ItemId);
            this.ValidateItemType(ItemTypeEnum.Block, key.ItemType);

            uint itemId = keyElements[1].ItemId;
            bool removed;

            lock (contents)
            {
                IDataItem childDataItem;
                if (this.contents.TryGetValue(itemId, out childDataItem))
                {
                    // An exact two-element key drops the whole child; a longer key lets the child
                    // remove something further down and report the result.
                    if (keyElements.Count == 2)
                    {
                        this.contents.Remove(itemId);
                        removed = true;
                    }
                    else
                    {
                        removed = childDataItem.Remove(keyElements.GetRange(1, keyElements.Count - 1));
                    }
                }
                else
                {
                    // An unknown child id is reported as false rather than thrown.
                    removed = false;
                }
            }

            return removed;
        }

        public override List<KeyedValue> BuildModifiedKeyedValues()
        {
            List<KeyedValue> result = new List<KeyedValue>();
            List<KeyValuePair<uint, IDataItem>> children;
            lock (contents)
            {
                // A snapshot is taken under the lock so that the children's own builds run without
                // holding it.
                children = this.contents.ToList();
            }

            foreach (var x in children)
            {
                List<KeyedValue> modifiedKeyedValues;

                // A null from a child means that child has nothing modified and is skipped.
                if ((modifiedKeyedValues = x.Value.BuildModifiedKeyedValues()) != null)
                {
                    foreach (var value in modifiedKeyedValues)
                    {
                        // Since the parent does not know about this "block index", it will generate a key that
                        // starts with the 2nd key element. This is then automatically added to its own key
                        // element list.  To compensate for this, we need to add this key onto whatever the
                        // child is returning.
                        List<ReferenceIdentifierElement> keyElements = new List<ReferenceIdentifierElement>();
                        // For example, a child key [C, D] becomes [Block(this ItemId), C, D].
                        keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Block, this.ItemId));
                        keyElements.AddRange(value.Key.KeyElements);
                        result.Add(new KeyedValue(new CompoundKey(keyElements), value.Parameter));
                    }
                }
            }

            // Returns null instead of an empty list when nothing was modified, the same value this
            // method checks for in its children.
            if (result.Count == 0)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// A block index node does not build element reference identifiers; this method and the
        /// next two always throw InvalidOperationException.
        /// </summary>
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

        public override IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElementList)
        {
            // Parameter validation
            if (systemId == null)
            {
                throw new ArgumentNullException("systemId");
            }

            if (keyElementList == null)
            {
                throw new ArgumentNullException("keyElementList");
            }

            // As in Create, the first element must name this block before any child lookup.
            ReferenceIdentifierElement key = keyElementList[0];
            this.ValidateItemId(this.ItemId, key.ItemId);
            this.ValidateItemType(ItemTypeEnum.Block, key.ItemType);

            if (keyElementList.Count == 1)
            {
                return this;
            }
            else
            {
                IDataItem dataItem;

                lock (contents)
                {
                    // Get never creates children; a missing child gives null, which is returned
                    // without further descent.
                    if (this.contents.TryGetValue(keyElementList[1].ItemId, out dataItem) == false)
                    {
                        return null;
                    }
                }

                // The child is searched outside the lock, with the key starting at the child's own
                // element.
                return dataItem.Get(systemId, keyElementList.GetRange(1, keyElementList.Count - 1));
            }
        }
    }
}
