using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;

/// <summary>
/// Base class for data items that represent a value.
/// </summary>
public abstract class WorkspaceValueItem
    : DataItemBase, IVariable
{
    #region Fields

    /// <summary>
    /// Backing field for the <see cref="RefId"/> property.
    /// </summary>
    private IdedValueItemReferenceIdentifier _refId;

    /// <summary>
    /// Collection of attributes attached to the item
    /// </summary>
    private readonly Dictionary<ValueAttributeNameEnum, object> _valueAttributes = new Dictionary<ValueAttributeNameEnum, object>();
    protected readonly IConfigurationSettings ConfigurationSettings;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets whether or not the value has unsaved changes.
    /// </summary>
    public bool IsModified
    {
        get { return GetValueAttribute<bool>(ValueAttributeNameEnum.IsModified); }
        set { SetValueAttribute(ValueAttributeNameEnum.IsModified, value); }
    }

    /// <summary>
    /// Gets the reference identifier for the value.
    /// </summary>
    public IdedValueItemReferenceIdentifier RefId
    {
        get { return _refId; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Sets the value of the item while the item is locked.
    /// </summary>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="dataSource">Supplies the data source.</param>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="referenceIdentifier">Supplies the reference identifier of the item.</param>
    /// <param name="value">Supplies the value.</param>
    /// <param name="context">Supplies the context.</param>
    protected abstract void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context);

    /// <summary>
    /// Overrides the value of the item while the item is locked.
    /// </summary>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="dataSource">Supplies the data source.</param>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="referenceIdentifier">Supplies the reference identifier of the item.</param>
    /// <param name="value">Supplies the value.</param>
    /// <param name="context">Supplies the context.</param>
    protected abstract void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context);

    /// <summary>
    /// Gets the value of the item while the item is locked.
    /// </summary>
    /// <param name="referenceIdentifier">Supplies the reference identifier of the value whose value is desired.</param>
    /// <returns>The value.</returns>
    protected abstract object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier);

    /// <summary>
    /// Gets a value attribute
    /// </summary>
    /// <typeparam name="TValue">The type of the attribute value.</typeparam>
    /// <param name="attributeName">Specifies the attribute being accessed</param>
    /// <returns>value attribute or null</returns>
    /// <exception cref="InvalidCastException">thrown when the TValue is wrong type for the attribute</exception>
    /// <exception cref="KeyNotFoundException">thrown when the requested attribute is not in the data item</exception>
    public TValue GetValueAttribute<TValue>(ValueAttributeNameEnum attributeName)
    {
        // Attributes and values share the same monitor on this instance, so attribute access is
        // serialized with value reads and writes. Monitor locks are reentrant, so calling this
        // while already holding the lock does not deadlock.
        lock (this)
        {
            object attributeValue;

            // IsModified is the only attribute with a default. An item whose attribute was never
            // set reads as unmodified instead of throwing.
            if (attributeName == ValueAttributeNameEnum.IsModified)
            {
                if (_valueAttributes.TryGetValue(attributeName, out attributeValue))
                {
                    // The cast throws InvalidCastException if a non-bool was stored under
                    // IsModified.
                    return (TValue)attributeValue;
                }
                else
                {
                    // IsModified defaults to false
                    return (TValue)(object)false;
                }
            }
            else
            {
                // Every other attribute must have been set before it is read, or this throws
                // KeyNotFoundException.
                if (!_valueAttributes.TryGetValue(attributeName, out attributeValue))
                    throw new KeyNotFoundException(string.Format("Value attribute {0} not found.", attributeName));
            }

            // Unboxing requires TValue to match the stored type exactly. A stored int read as long
            // throws InvalidCastException.
            return (TValue)attributeValue;
        }
    }
    
    /// <summary>
    /// Sets the specified value attribute.
    /// </summary>
    /// <param name="attributeName">Specifies the attribute being accessed</param>
    /// <param name="attributeValue">The new attribute value</param>
    public void SetValueAttribute(ValueAttributeNameEnum attributeName, object attributeValue)
    {
        lock (this)
        {
            // Dictionary.Add throws on a duplicate key, so an existing entry is removed first.
            // Together the two steps act as an overwrite, and the last write wins.
            if (_valueAttributes.ContainsKey(attributeName))
            {
                // Because we do not want to overwrite valueAttribute[name]
                _valueAttributes.Remove(attributeName);
            }

            // A null attribute value is accepted and stored.
            _valueAttributes.Add(attributeName, attributeValue);
        }
    }

    /// <summary>
    /// set the quality below to bad for given items only 
    /// </summary>
    /// <param name="exceptedParamRefIds">Rid for the particular Item</param>
    /// <param name="quality">Quality to be set</param>
    /// <returns>return the modified variable list</returns>
    public override IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality)
    {
        var modifiedVariables = new List<IVariable>();
        // The quality is set only when this item's value access key equals one of the given
        // identifiers. An empty list changes nothing and returns an empty result. A null list
        // throws.
        if (exceptedParamRefIds.Any(ParamRefIdentifier))
        {
            SetValueAttribute(ValueAttributeNameEnum.Quality, quality);
            // The result holds at most this one item, and only when its quality was changed.
            modifiedVariables.Add(this);
        }
        return modifiedVariables;
    }

    /// <summary>
    /// Constructs the item.
    /// </summary>
    /// <param name="id">The id for the item</param>
    /// <param name="startingKeyElements">The list of reference identifier elements for the starting reference
    /// identifier.</param>
    /// <param name="configSettings">Settings used in the process of building the data item.</param>
    protected WorkspaceValueItem(uint id, List<ReferenceIdentifierElement> startingKeyElements, IConfigurationSettings configSettings)
        : base(id, ItemTypeEnum.Variable, startingKeyElements)
    {
        // ItemId is assigned before the reference identifier is built, because the final key
        // element uses it.
        ItemId = id;
        ConfigurationSettings = configSettings;

        // Create the item's reference identifier
        var keyElements = new List<ReferenceIdentifierElement>();
        // With no starting elements, KeyElements keeps what the base constructor set, and the key
        // holds only this item's own element.
        if (startingKeyElements != null)
        {
            KeyElements = startingKeyElements;
            // The key is built on a copy, so adding this item's element does not change the
            // starting list passed in. For example, starting elements [(T,3)] with id 7 give the
            // key [(T,3),(Value,7)].
            keyElements = KeyElements.ToList();
        }
        keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Variable, ItemId));
        // The same key list is used for both compound keys of the identifier.
        SetRefId(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, new CompoundKey(keyElements), new CompoundKey(keyElements)));
    }

    /// <summary>
    /// Validates the starting key element against the item and returns the item itself.
    /// </summary>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="startingKeyElements">Supplies the reference identifier of the parent of the item.</param>
    /// <param name="eddService">Service used to read values from DDs.</param>
    /// <param name="context">Context information for the current method call.</param>
    /// <returns>The data item.</returns>
    public override IDataItem Create(SystemId systemId, List<ReferenceIdentifierElement> startingKeyElements, IEddService eddService, CallHandleContext context)
    {
        // Only the first key element is checked against this item. An empty list throws before
        // validation runs.
        ValidateItemType(ItemTypeEnum.Variable, startingKeyElements[0].ItemType);
        ValidateItemId(ItemId, startingKeyElements[0].ItemId);
        return this;
    }

    /// <summary>
    /// Gets the item with the specified reference identifier from the root object.
    /// </summary>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="keyElements">Supplies the list of keys to follow to find the item.</param>
    /// <returns>The item.</returns>
    public override IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElements)
    {
        // As in Create, only the first element is checked, and the rest of the path is ignored
        // because a value item has no children to descend into.
        ValidateItemType(ItemTypeEnum.Variable, keyElements[0].ItemType);
        ValidateItemId(ItemId, keyElements[0].ItemId);
        return this;
    }

    /// <summary>
    /// Removes the item with the specified reference identifier from the root object.
    /// </summary>
    /// <param name="keyElements">Supplies the list of keys to follow to find the item.</param>
    /// <returns>Always false; the item can't be removed because values are fixed</returns>
    public override bool Remove(List<ReferenceIdentifierElement> keyElements)
    {
        // Value items are fixed, so removal is always refused and the item stays in place.
        return false;
    }

    /// <summary>
    /// Gets the value of the item.
    /// </summary>
    /// <param name="referenceIdentifier">Supplies the reference identifier of the value whose value is desired.</param>
    /// <returns>The value.</returns>
    public object GetValue(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // The lock makes a read wait for any set that is running on another thread, so a reader
        // never sees a half-applied value.
        lock (this)
        {
            return GetValueCore(referenceIdentifier);
        }
    }

    /// <summary>
    /// Throws a status exception with the bad type status if the two types aren't the same.
    /// </summary>
    /// <param name="expectedType">Supplies the expected type.</param>
    /// <param name="actualType">Supplies the actual type.</param>
    public static void AssertTypeEquals(Type expectedType, Type actualType)
    {
        if (expectedType != actualType)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BadType),
                                      string.Format("Expected <{0}> but received <{1}>.", expectedType, actualType));

        }
    }

    /// <summary>
    /// Throws a status exception with the bad type status if the provided type is not in the list.
    /// </summary>
    /// <param name="possibilities">Supplies the possible types.</param>
    /// <param name="actualType">Supplies the actual type.</param>
    public static void AssertTypeOneOf(IEnumerable<Type> possibilities, Type actualType)
    {
        IList<Type> possibilityList;
        // A sequence that is already a list is used as it is, so it is enumerated only once here
        // and again only if the message is built.
        if (possibilities as IList<Type> != null)
            possibilityList = (IList<Type>) possibilities;
        else
            possibilityList = possibilities.ToList();

        // Types are compared by identity, so a derived type does not match its base type.
        bool matches = possibilityList.Any(type => type == actualType);

        if (!matches)
        {
            // Each type name is prefixed with a space, so the message starts with a space. For
            // example, int and string give " System.Int32 System.String".
            string possibilityString = possibilityList.Aggregate(string.Empty, (x, y) => x + " " + y);
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BadType),
                                      string.Format("Expected <{0}> but received <{1}>.", possibilityString, actualType));
        }
    }

    /// <summary>
    /// Builds out a key value representation of the value.
    /// </summary>
    /// <returns>If the value has updates, a key value representation of the value; otherwise null.</returns>
    protected List<KeyedValue> GetValueList()
    {
        // Unmodified items return null, not an empty list. Callers must check for null before
        // using the result.
        if (!IsModified)
            return null;

        var retVal = new List<KeyedValue>();
        // The key holds only this item's own element, not the starting key elements. It is a key
        // relative to the parent.
        var keyElements = new List<ReferenceIdentifierElement>
        {
            new ReferenceIdentifierElement(ItemTypeEnum.Variable, ItemId)
        };
        retVal.Add(new KeyedValue(new CompoundKey(keyElements), this));
        return retVal;
    }

    /// <summary>
    /// Sets the value of the item.
    /// </summary>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="dataSource">Supplies the data source.</param>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="referenceIdentifier">Supplies the reference identifier of the item.</param>
    /// <param name="value">Supplies the value.</param>
    /// <param name="context">Supplies the context.</param>
    public void SetValue(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // The null check runs before the lock is taken, so a null value never reaches
        // SetValueCore.
        if (value == null)
            throw new ArgumentNullException("value");

        lock (this)
        {
            SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
        }
    }

    /// <summary>
    /// Overrides the value of the item.
    /// </summary>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="dataSource">Supplies the data source.</param>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="referenceIdentifier">Supplies the reference identifier of the item.</param>
    /// <param name="value">Supplies the value.</param>
    /// <param name="context">Supplies the context.</param>
    public void ForceSetValue(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // The null check runs before the lock is taken, so a null value never reaches
        // ForceSetValueCore.
        if (value == null)
            throw new ArgumentNullException("value");

        lock (this)
        {
            ForceSetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
        }
    }

    /// <summary>
    /// Overrides the value and multiple value attributes of the item.
    /// </summary>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="dataSource">Supplies the data source.</param>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="referenceIdentifier">Supplies the reference identifier of the item.</param>
    /// <param name="value">Supplies the value.</param>
    /// <param name="attributeNames">Supplies the attribute names.</param>
    /// <param name="attributeValues">Supplies the attribute values.</param>
    /// <param name="context">Supplies the context.</param>
    ///  <exception cref="ArgumentNullException">Thrown when a null value is provided</exception>
    public void ForceSetValueAndAttributes(SystemId systemId, IDataSource dataSource, IEddService eddService,
    IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEnumerable<ValueAttributeNameEnum> attributeNames,
    IEnumerable<object> attributeValues, CallHandleContext context)
    {
        if (value == null)
            throw new ArgumentNullException("value");

        lock (this)
        {
            // The value is written before the attributes, inside one lock. Other threads see
            // either none of the changes or all of them. If the attribute loop throws, the value
            // stays written.
            ForceSetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
            var index = 0;
            // Names and values are paired by position. A values sequence shorter than the names
            // throws partway through, after earlier attributes were already set. Extra values are
            // ignored.
            foreach (var name in attributeNames)
            {
                // ElementAt walks the sequence again on each call for sources that are not lists.
                SetValueAttribute(name, attributeValues.ElementAt(index));
                index++;
            }
        }
    }

    /// <summary>
    /// Helper function for obtaining a list of references to children items based on the current item.
    /// </summary>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="parentType">Supplies the type of the parent item.</param>
    /// <param name="childType">Supplies the type the of child item.</param>
    /// <param name="id">Supplies the identifier of the child.</param>
    /// <param name="context">Supplies the context.</param>
    /// <returns>An enumerator that enumerates the child items.</returns>
    protected IEnumerable<EddServiceReference> GetChildReferences(IEddService eddService, ItemTypeEnum parentType, ItemTypeEnum childType, uint id, CallHandleContext context)
    {
        try
        {
            List<ReferenceIdentifierElement> keyElements;
            // The child key is this item's key elements plus one parent element. With no key
            // elements, it is only the parent element.
            if (KeyElements != null)
            {
                keyElements = KeyElements.ToList();
                keyElements.Add(new ReferenceIdentifierElement(parentType, id));
            }
            else
            {
                keyElements = new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(parentType, id)
            };
            }

            // The children come from the EDD service, not from this item.
            return eddService.GetChildren(new EddChildrenSpecifier(
                new ReferenceIdentifierBuilder().CreateAttributeKeywordReferenceIdentifier(new CompoundKey(keyElements), childType), context));
        }
        catch (ObjectDisposedException)
        {
            // A disposed EDD service yields no children instead of an error.
            return new List<EddServiceReference>();
        }
    }

    /// <summary>
    /// Builds out the identified value for the element that makes up the value. The value is taken from the
    /// workspace when its type item is held there; otherwise it is read from the data source.
    /// </summary>
    /// <param name="dataRid">Supplies the item's reference identifier.</param>
    /// <param name="typeRid">Supplies the reference identifier for the type information associated with the item
    /// (if applicable)</param>
    /// <param name="dataSource">Used to read in values from DDs.</param>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="wsStorage">Supplies the workstorage.</param>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="context">Supplies the context.</param>
    /// <returns>A list containing the value item's identified value, or an empty list if no usable value was read.</returns>
    public override IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid, DdItemReferenceIdentifier typeRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId,
        CallHandleContext context)
    {
        // Figure out the type of the value
        var valueTypeRid = (IdedValueItemReferenceIdentifier) typeRid;
        
        var result = new List<IdentifiedValue>();
        // The type item is first looked up in the workspace storage. The device is read only when
        // the workspace does not hold it.
        var valueTypeReferenceIdentifier = GetTypeReferenceIdentifierFromParamRid(valueTypeRid);
        // The cast fails if the workspace holds something that is not an IVariable under that
        // identifier.
        var valueType = (IVariable) wsStorage.Get(systemId, valueTypeReferenceIdentifier);

        if (valueType == null)
        {
            // Either it hasn't been read in yet, or it's an unknown type.
            var readSpec = new GetSourceValueSpecifier(systemId, valueTypeReferenceIdentifier,
                ConfigurationSettings.DefaultParameterReadPriority, context, true);
            // EndGetSourceValue waits for the asynchronous read to finish, so the call is
            // synchronous. The callback is empty because the result is taken right here.
            var asyncResult = dataSource.BeginGetSourceValue(readSpec, context, ar => { }, null);
            var valueRetval = dataSource.EndGetSourceValue(asyncResult);

            // A failed read throws, while a successful read with no usable data returns an empty
            // list.
            if (!valueRetval.Status.IsSuccessful)
                throw new StatusException(valueRetval.Status, "Bad status in BuildListElementRids");

            // Only use the value when it has data and a quality other than the default
            var sourceValue = valueRetval.Value;

            // Null data, or a quality still at its default, counts as not read. The result then
            // stays empty and no exception is raised.
            if ((sourceValue.Data != null) && !sourceValue.Quality.IsDefault)
            {
                // The value read from the device is paired with the data identifier, not the type
                // identifier.
                result = new List<IdentifiedValue>
                {
                    new IdentifiedValue((IdedValueItemReferenceIdentifier) dataRid, sourceValue.Data)
                };
            }
        }
        else
        {
            // We have the value in memory
            result = new List<IdentifiedValue>
            {
                new IdentifiedValue((IdedValueItemReferenceIdentifier) dataRid, valueType.GetValue(valueTypeRid))
            };
        }

        // The result has at most one element.
        return result;
    }

    /// <summary>
    /// Gets a data item element's object id to access.
    /// </summary>
    /// <param name="varRid"> reference identifier that ends with the value data item's object id.</param>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="wsStorage">Supplies the workstorage.</param>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="context">Supplies the context.</param>
    /// <returns>A list containing the value item's identified value.</returns>
    public override IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier varRid,  IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId,
        CallHandleContext context)
    {
        // Only value item identifiers are accepted. Other identifier kinds are rejected before the
        // cast.
        if (!(varRid is IdedValueItemReferenceIdentifier))
        {
            throw new ArgumentException("dataRId");
        }
        var valueTypeRid = (IdedValueItemReferenceIdentifier)varRid;

        // GetValue takes this item's lock, so the value is read consistently with concurrent sets.
        return new List<IdentifiedValue>
        {
            new IdentifiedValue(valueTypeRid, GetValue(valueTypeRid))
        };
    }
    
    /// <summary>
    /// Builds out a list of reference identifiers to the variables that comprise the given type's element.
    /// If this method is not called within the scope of a DD, EddServices should be provided as parameters.
    /// </summary>
    /// <param name="dataRid">Supplies the element's reference identifier.</param>
    /// <param name="dataSource">Supplies the data source.</param>
    /// <param name="eddService">Supplies the EDD service.</param>
    /// <param name="wsStorage">Supplies the workstorage.</param>
    /// <param name="systemId">Supplies the Id of the system the context is being called from.</param>
    /// <param name="context">Supplies the context.</param>
    /// <returns>A list of identified reference identifiers to the variables that comprise the type.</returns>
    /// <exception cref="StatusException">Thrown when dataRId dont has object id to access.</exception>
    public override IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid, IDataSource dataSource, IEddService eddService, IWorkspaceStorage wsStorage, SystemId systemId,
        CallHandleContext context)
    {
        // Other identifier kinds fail with a BadTypeConstruction status instead of an
        // ArgumentException.
        if (!(dataRid is IdedValueItemReferenceIdentifier))
        {
            throw new StatusException(new Status(StatusCodes.ConfigurationStatusCode.BadTypeConstruction, StatusType.Bad, false));
        }
        // A value item consists of only itself, so the list holds just the given identifier.
        return new List<IdedValueItemReferenceIdentifier>
        {
            (IdedValueItemReferenceIdentifier)dataRid
        };
    }

    /// <summary>
    /// Sets a backing field.
    /// </summary>
    /// <param name="refId">Supplies the reference identifier of the value.</param>
    private void SetRefId(IdedValueItemReferenceIdentifier refId)
    {
        _refId = refId;
    }

    private IdedValueItemReferenceIdentifier GetTypeReferenceIdentifierFromParamRid(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        var longReferenceIdentifier = new ReferenceIdentifierBuilder().MakeValueAccessKey(referenceIdentifier.ValueAccessKey);
        // The item type of the new identifier is taken from the last element of the expanded key.
        // The same key is used for both compound keys.
        return new IdedValueItemReferenceIdentifier(longReferenceIdentifier.KeyElements.Last().ItemType, longReferenceIdentifier, longReferenceIdentifier);
    }

    /// <summary>
    /// Acts as a predicate to determine if the provided reference identifier matches.
    /// </summary>
    /// <param name="refId">The ReferenceIdentifier of the acted on parameter</param>
    /// <returns>True if the value access keys are equal.</returns>
    private bool ParamRefIdentifier(IdedValueItemReferenceIdentifier refId)
    {
        // Matching uses only the value access key, not the full identifier.
        return RefId.ValueAccessKeyEquals(refId);
    }

    #endregion
}
