/*
 * Caches data item trees per workspace. Each tree is keyed by the item id of the first element of
 * a reference identifier's key path. A missing root is built through the injected factory, and the
 * whole path is then handed to that root's own Create, Get or Remove. After construction, every
 * read or write of the root dictionary happens inside a lock on that dictionary. Modified values
 * are gathered across all roots, DiscardChanges drops every root, and variable values are checked
 * by the validator registered for the variable type reported by the EDD service.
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
using ConfigurationStatusCode = Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode;

namespace Velledex.CCS.Configuration.Common.Data
{
    public class DataItemWorkspace : IWorkspaceStorage
    {
        /// <summary>
        /// Backing field for DataItemFactory, used only when a root item is missing from the cache.
        /// </summary>
        private IDataItemFactory dataItemFactory;

        /// <summary>
        /// Holds one root item per first-element ItemId. It also serves as the lock object guarding
        /// all the lookups, inserts and enumerations below.
        /// </summary>
        private readonly IDictionary<uint, IDataItem> dataItems;

        /// <summary>
        /// Maps each variable type to its validator. It is filled once in the constructor, where
        /// Dictionary.Add throws ArgumentException if two validators report the same VariableType.
        /// </summary>
        private readonly IDictionary<VariableTypeEnum, IVariableValidator> variableValidators = new
            Dictionary<VariableTypeEnum, IVariableValidator>();

        /// <summary>
        /// Outside code can replace the factory but not read it. A replacement affects only roots
        /// created afterwards; roots already cached stay as they were built.
        /// </summary>
        public IDataItemFactory DataItemFactory
        {
            private get
            {
                return this.dataItemFactory;
            }

            set
            {
                this.dataItemFactory = value;
            }
        }

        /// <summary>
        /// Validators are registered before the factory is checked, but either argument being null
        /// still aborts construction.
        /// </summary>
        public DataItemWorkspace(
            IDataItemFactory dataItemFactory,
            IEnumerable<IVariableValidator> variableValidators)
        {
            if (variableValidators == null)
                throw new ArgumentNullException("variableValidators");

            foreach (IVariableValidator validator in variableValidators)
            {
                this.variableValidators.Add(validator.VariableType, validator);
            }

            if (dataItemFactory == null)
                throw new ArgumentNullException("dataItemFactory");

            this.DataItemFactory = dataItemFactory;
            this.dataItems = new Dictionary<uint, IDataItem>();
        }

        /// <summary>
        /// Returns the item addressed by the path, building the root if needed and letting the root
        /// build the rest. The key path must have at least one element, because elements[0] is
        /// read.
        /// </summary>
        public IDataItem Create(
            SystemId systemId,
            IdedItemReferenceIdentifier valueRid,
            IDataSource dataSource,
            IEddService eddService,
            CallHandleContext context)
        {
            if (systemId == null)
                throw new ArgumentNullException("systemId");
            if (valueRid == null)
                throw new ArgumentNullException("valueRid");
            if (dataSource == null)
                throw new ArgumentNullException("dataSource");
            if (eddService == null)
                throw new ArgumentNullException("eddService");

            List<ReferenceIdentifierElement> elements;
            // Value references address the item through ValueAccessKey, and all other references
            // through AttributeAccessKey. Both yield the same root-first list of key elements.
            if (valueRid is IdedValueItemReferenceIdentifier)
                elements = ((IdedValueItemReferenceIdentifier)valueRid).ValueAccessKey.KeyElements.ToList();
            else
                elements = valueRid.AttributeAccessKey.KeyElements.ToList();

            // The lookup, insert and descent share one lock. Without it, two callers with the same
            // root id could both miss the lookup, and the second Dictionary.Add would throw on the
            // duplicate key.
            lock (this.dataItems)
            {
                IDataItem item;
                if (!this.dataItems.TryGetValue(elements[0].ItemId, out item))
                {
                    item = this.DataItemFactory.CreateDataItem(elements[0].ItemType, elements[0].ItemId, eddService, context, null);
                    this.dataItems.Add(elements[0].ItemId, item);
                }

                // The root receives the full element list, including its own element. For a key
                // path of [Record 10, Variable 20], root 10 is built from the first element's
                // ItemType, and root 10's Create then resolves Variable 20 beneath it.
                return item.Create(systemId, elements, eddService, context);
            }
        }

        /// <summary>
        /// Works like Create, but when the resulting item is a variable it also forces
        /// sourceValue's data, quality and timestamp onto it. A non-variable result is returned
        /// exactly as created.
        /// </summary>
        public IDataItem CreateWithValue(
            SystemId systemId,
            IdedItemReferenceIdentifier valueRid,
            IDataSource dataSource,
            IEddService eddService,
            CallHandleContext context,
            SourceValue sourceValue)
        {
            if (systemId == null)
                throw new ArgumentNullException("systemId");
            if (valueRid == null)
                throw new ArgumentNullException("valueRid");
            if (dataSource == null)
                throw new ArgumentNullException("dataSource");
            if (eddService == null)
                throw new ArgumentNullException("eddService");

            List<ReferenceIdentifierElement> elements;
            if (valueRid is IdedValueItemReferenceIdentifier)
                elements = ((IdedValueItemReferenceIdentifier)valueRid).ValueAccessKey.KeyElements.ToList();
            else
                elements = valueRid.AttributeAccessKey.KeyElements.ToList();

            lock (this.dataItems)
            {
                IDataItem item;
                if (!this.dataItems.TryGetValue(elements[0].ItemId, out item))
                {
                    item = this.DataItemFactory.CreateDataItem(elements[0].ItemType, elements[0].ItemId, eddService, context, null);
                    this.dataItems.Add(elements[0].ItemId, item);
                }

                IDataItem dataItem = item.Create(systemId, elements, eddService, context);
                IVariable ivariable = dataItem as IVariable;
                if (ivariable != null)
                {
                    // The names and values lists are parallel: index 0 pairs QUALITY with
                    // sourceValue.Quality, and index 1 pairs TIMESTAMP with sourceValue.Timestamp.
                    // Reordering one list without the other would swap the attributes.
                    List<ValueAttributeNameEnum> attributeNames = new List<ValueAttributeNameEnum>()
                    {
                        ValueAttributeNameEnum.QUALITY,
                        ValueAttributeNameEnum.TIMESTAMP
                    };
                    List<object> attributeValues = new List<object>()
                    {
                        sourceValue.Quality,
                        sourceValue.Timestamp
                    };
                    ivariable.ForceSetValueAndAttributes(systemId, dataSource, eddService, (IdedValueItemReferenceIdentifier)valueRid, sourceValue.Data, attributeNames, attributeValues, context);
                }

                return dataItem;
            }
        }

        /// <summary>
        /// Never creates anything. It returns null when the root id is not cached; otherwise it
        /// returns whatever the root's Get finds for the full path.
        /// </summary>
        public IDataItem Get(
            SystemId systemId,
            IdedItemReferenceIdentifier valueRid)
        {
            if (systemId == null)
                throw new ArgumentNullException("systemId");
            if (valueRid == null)
                throw new ArgumentNullException("valueRid");

            List<ReferenceIdentifierElement> elements;
            if (valueRid is IdedValueItemReferenceIdentifier)
                elements = ((IdedValueItemReferenceIdentifier)valueRid).ValueAccessKey.KeyElements.ToList();
            else
                elements = valueRid.AttributeAccessKey.KeyElements.ToList();

            lock (this.dataItems)
            {
                IDataItem item;
                if (this.dataItems.TryGetValue(elements[0].ItemId, out item))
                    return item.Get(systemId, elements);

                return null;
            }
        }

        /// <summary>
        /// Returns the variables whose quality the items report as set. A configuration-wide
        /// reference reaches every cached root. A non-value item reference reaches only that
        /// container. Any other reference type throws ArgumentException.
        /// </summary>
        public IEnumerable<IVariable> SetQualityBelow(
            SystemId systemId,
            ReferenceIdentifier refId,
            List<IdedValueItemReferenceIdentifier> exceptedParamRefIds,
            DataQuality quality)
        {
            List<IVariable> list = new List<IVariable>();

            if (refId is ConfigurationReferenceIdentifier)
            {
                lock (this.dataItems)
                {
                    foreach (KeyValuePair<uint, IDataItem> current in this.dataItems)
                    {
                        list.AddRange(current.Value.SetQualityBelow(exceptedParamRefIds, quality));
                    }
                }

                return list;
            }

            // In this branch a null refId also throws ArgumentException, since the "is" test fails
            // for null.
            if (!(refId is IdedNonValueItemReferenceIdentifier))
                throw new ArgumentException("invalid reId");

            // GetContainer takes the lock itself, and an uncached container leaves the result list
            // empty.
            IDataItem container = this.GetContainer(systemId, (IdedNonValueItemReferenceIdentifier)refId);
            if (container != null)
                list.AddRange(container.SetQualityBelow(exceptedParamRefIds, quality));

            return list;
        }

        /// <summary>
        /// Returns false when the root is not cached. A one-element path such as [5] drops root 5
        /// and everything beneath it from the cache. A longer path such as [5, 7] is handed to root
        /// 5, and its result is returned.
        /// </summary>
        public bool Remove(IdedItemReferenceIdentifier valueRid)
        {
            if (valueRid == null)
                throw new ArgumentNullException("valueRid");

            List<ReferenceIdentifierElement> elements;
            if (valueRid is IdedValueItemReferenceIdentifier)
                elements = ((IdedValueItemReferenceIdentifier)valueRid).ValueAccessKey.KeyElements.ToList();
            else
                elements = valueRid.AttributeAccessKey.KeyElements.ToList();

            lock (this.dataItems)
            {
                IDataItem container;
                if (!this.dataItems.TryGetValue(elements[0].ItemId, out container))
                    return false;

                if (elements.Count() == 1)
                {
                    this.dataItems.Remove(elements[0].ItemId);
                    return true;
                }

                return container.Remove(elements);
            }
        }

        /// <summary>
        /// Concatenates each root's modified values in dictionary enumeration order. Roots
        /// returning null are skipped, and an empty workspace yields an empty list.
        /// </summary>
        public List<KeyedValue> BuildModifiedKeyedValues()
        {
            List<KeyedValue> keyedValues = new List<KeyedValue>();

            lock (this.dataItems)
            {
                foreach (KeyValuePair<uint, IDataItem> current in this.dataItems)
                {
                    List<KeyedValue> modifiedValues = current.Value.BuildModifiedKeyedValues();
                    if (modifiedValues != null)
                        keyedValues.AddRange(modifiedValues);
                }
            }

            return keyedValues;
        }

        /// <summary>
        /// Clearing the roots forgets every pending modification, so later Create calls rebuild
        /// roots through the factory.
        /// </summary>
        public void DiscardChanges()
        {
            lock (this.dataItems)
            {
                this.dataItems.Clear();
            }
        }

        /// <summary>
        /// Container paths always come from AttributeAccessKey. Only the root lookup and insert
        /// happen under the lock; the root's Create for the rest of the path runs after the lock is
        /// released.
        /// </summary>
        public IDataItem CreateContainer(
            SystemId systemId,
            IdedNonValueItemReferenceIdentifier containerRid,
            IDataSource dataSource,
            IEddService eddService,
            CallHandleContext context)
        {
            if (systemId == null)
                throw new ArgumentNullException("systemId");
            if (containerRid == null)
                throw new ArgumentNullException("containerRid");
            if (eddService == null)
                throw new ArgumentNullException("eddService");

            List<ReferenceIdentifierElement> elements = ((IdedItemReferenceIdentifier)containerRid).AttributeAccessKey.KeyElements.ToList();
            IDataItem dataItem;

            lock (this.dataItems)
            {
                if (!this.dataItems.TryGetValue(elements[0].ItemId, out dataItem))
                {
                    dataItem = this.DataItemFactory.CreateDataItem(elements[0].ItemType, elements[0].ItemId, eddService, context, null);
                    this.dataItems.Add(elements[0].ItemId, dataItem);
                }
            }

            return dataItem.Create(systemId, elements, eddService, context);
        }

        /// <summary>
        /// Container counterpart of Get: it returns null when the root id is not cached and creates
        /// nothing.
        /// </summary>
        public IDataItem GetContainer(
            SystemId systemId,
            IdedNonValueItemReferenceIdentifier containerRid)
        {
            if (systemId == null)
                throw new ArgumentNullException("systemId");
            if (containerRid == null)
                throw new ArgumentNullException("containerRid");

            List<ReferenceIdentifierElement> elements = ((IdedItemReferenceIdentifier)containerRid).AttributeAccessKey.KeyElements.ToList();

            lock (this.dataItems)
            {
                IDataItem item;
                if (this.dataItems.TryGetValue(elements[0].ItemId, out item))
                    return item.Get(systemId, elements);

                return null;
            }
        }

        /// <summary>
        /// Lists the value references of every element under a container. An
        /// ObjectDisposedException raised anywhere inside yields an empty list instead of an error.
        /// </summary>
        public IList<IdedValueItemReferenceIdentifier> GetContainerAllElementRids(
            SystemId systemId,
            IdedNonValueItemReferenceIdentifier containerRid,
            IDataSource dataSource,
            IEddService eddService,
            CallHandleContext context)
        {
            try
            {
                ItemTypeEnum itemType = ((DdItemReferenceIdentifier)containerRid).ResolvedItemType;
                // Only Record, ARRAY, List, Collection and File count as containers. Any other
                // resolved type is rejected with StatusInvalidIdentifier.
                if (itemType != ItemTypeEnum.Record
                    && itemType != ItemTypeEnum.ARRAY
                    && itemType != ItemTypeEnum.List
                    && itemType != ItemTypeEnum.Collection
                    && itemType != ItemTypeEnum.File)
                {
                    // The last key element is the container itself, so its id is the one reported.
                    ReferenceIdentifierElement referenceIdentifierElement = ((IdedItemReferenceIdentifier)containerRid).AttributeAccessKey.KeyElements.Last();
                    string message = string.Format("GetContainerElements() receives non-container item ({0}, {1})", referenceIdentifierElement.ItemId, itemType.ToString());
                    throw new StatusException(new Status(ConfigurationStatusCode.StatusInvalidIdentifier, StatusType.Error, false), message);
                }

                IDataItem dataItem = this.GetContainer(systemId, containerRid);
                // A container that is not cached in this workspace has no elements to list.
                if (dataItem == null)
                    return new List<IdedValueItemReferenceIdentifier>();

                IEnumerable<AttributeSpecifier> attrSpecifiers = new AttributeSpecifier[1]
                {
                    new AttributeSpecifier(AttributeNameEnum.TypeDefinition)
                };
                EddAttributesSpecifier attributesSpecifier = new EddAttributesSpecifier((DdItemReferenceIdentifier)containerRid, attrSpecifiers, context);
                AttributeResult[] attributeResults = eddService.GetAttributes(attributesSpecifier).ToArray();
                // The TypeDefinition attribute must come back and succeed before elements are
                // built. A missing result and a failed result both throw StatusAttributeNotFound,
                // and only the failed case carries the EDD status.
                AttributeResult attributeResult = attributeResults.FirstOrDefault(result => result.AttributeName == AttributeNameEnum.TypeDefinition);

                if (attributeResult == null)
                    throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.StatusAttributeNotFound), "Failed to get type definition");

                if (!attributeResult.Status.IsSuccessful)
                    throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.StatusAttributeNotFound, attributeResult.Status), "Failed to get type definition");

                // The workspace passes itself so the container can look up or create elements
                // while building their references.
                return dataItem.BuildAllElementRids((DdItemReferenceIdentifier)containerRid, dataSource, eddService, this, systemId, context);
            }
            catch (ObjectDisposedException)
            {
                return new List<IdedValueItemReferenceIdentifier>();
            }
        }

        /// <summary>
        /// Looks up the variable's type through the EDD service and dispatches to the validator
        /// registered for it. Validation failures surface as exceptions from the validator. If the
        /// service or a collaborator is already disposed, the method returns silently without
        /// validating.
        /// </summary>
        public void ValidateVariableValue(
            IdedValueItemReferenceIdentifier referenceIdentifier,
            object value,
            IEddService eddService,
            CallHandleContext context)
        {
            try
            {
                IEnumerable<AttributeSpecifier> attrSpecifiers = new AttributeSpecifier[1]
                {
                    new AttributeSpecifier(AttributeNameEnum.VariableType)
                };
                EddAttributesSpecifier attributesSpecifier = new EddAttributesSpecifier((DdItemReferenceIdentifier)referenceIdentifier, attrSpecifiers, context);
                // Single() requires exactly one attribute result and throws otherwise.
                AttributeResult attributeResult = eddService.GetAttributes(attributesSpecifier).Single();
                if (!attributeResult.Status.IsSuccessful)
                    throw new StatusException(attributeResult.Status, string.Format("Error encountered Fetching Variable Type for validating variable value {0}", referenceIdentifier));

                // The attribute value is cast directly to VariableTypeEnum and used as the
                // validator key. A type with no registered validator throws StatusException.
                VariableTypeEnum key = (VariableTypeEnum)attributeResult.Value;
                if (!this.variableValidators.ContainsKey(key))
                    throw new StatusException(attributeResult.Status, string.Format("Missing Validator encountered validitating variable value VariableType: {0}, RefId: {1}", key, referenceIdentifier));

                this.variableValidators[key].ValidateVariableValue(referenceIdentifier, value, eddService, context);
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
