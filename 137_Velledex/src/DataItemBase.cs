/*
 * Abstract base for data items, each identified by a reference identifier built from a chain of
 * starting key elements plus the item's own type and id. Derived classes supply creation, lookup,
 * removal, quality marking and the building of element reference identifiers. The base keeps the
 * item's id and reference identifier and offers shared helpers. Attribute reads depend on ItemRid,
 * which the constructor sets and any caller may later replace through the public setter. The
 * validation helpers report a mismatch by throwing a StatusException with a configuration status
 * code rather than by returning a result.
 */
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;

public abstract class DataItemBase : IDataItem
{
    private DdItemReferenceIdentifier itemRid;
    /// <summary>
    /// The base constructor never assigns this, so it stays null until a derived class sets
    /// KeyElements.
    /// </summary>
    private List<ReferenceIdentifierElement> keyElements;
    private uint itemId;

    #region Abstract methods

    public abstract IDataItem Create(SystemId systemId,
        List<ReferenceIdentifierElement> startingKeyElements,
        IEddService eddService,
        CallHandleContext context);
    public abstract IDataItem Get(SystemId systemId, List<ReferenceIdentifierElement> keyElementList);
    public abstract bool Remove(List<ReferenceIdentifierElement> keyElementList);

    public abstract IList<IdentifiedValue> BuildListElementRids(DdItemReferenceIdentifier dataRid,
        DdItemReferenceIdentifier typeRid,
        IDataSource dataSource,
        IEddService eddService,
        IWorkspaceStorage wsStorage,
        SystemId systemId,
        CallHandleContext context);
    public abstract IList<IdentifiedValue> GetElementRids(DdItemReferenceIdentifier rid,
        IEddService eddService,
        IWorkspaceStorage wsStorage,
        SystemId systemId,
        CallHandleContext context);
    public abstract IList<IdedValueItemReferenceIdentifier> BuildAllElementRids(DdItemReferenceIdentifier dataRid,
        IDataSource dataSource,
        IEddService eddService,
        IWorkspaceStorage wsStorage,
        SystemId systemId,
        CallHandleContext context);

    public abstract List<KeyedValue> BuildModifiedKeyedValues();
    public abstract IEnumerable<IVariable> SetQualityBelow(List<IdedValueItemReferenceIdentifier> exceptedParamRefIds, DataQuality quality);

    #endregion
    #region Properties

    public DdItemReferenceIdentifier ItemRid
    {
        get
        {
            return itemRid;
        }

        set
        {
            itemRid = value;
        }
    }

    public List<ReferenceIdentifierElement> KeyElements
    {
        get
        {
            return keyElements;
        }

        protected set
        {
            keyElements = value;
        }
    }

    public uint ItemId
    {
        get
        {
            return itemId;
        }

        protected set
        {
            itemId = value;
        }
    }

    #endregion
    #region Constructor

    protected DataItemBase(uint itemId, ItemTypeEnum itemType, IEnumerable<ReferenceIdentifierElement> startingKeyElements)
    {
        ItemId = itemId;
        var refIdBuilder = new ReferenceIdentifierBuilder();
        // The cast requires startingKeyElements to actually be a List<ReferenceIdentifierElement>;
        // any other sequence type throws InvalidCastException here.
        ItemRid = refIdBuilder.CreateReferenceIdentifier((List<ReferenceIdentifierElement>)startingKeyElements, itemType, itemId);
    }

    #endregion
    #region Protected helpers

    /// <summary>
    /// Reads the attribute for this item's current ItemRid, returning the reader's status and
    /// passing its value through the out parameter.
    /// </summary>
    protected Status ReadAttribute(IEddService eddService, AttributeNameEnum attribute, CallHandleContext context, out object value)
    {
        return AttributeReader.TryReadAttribute(ItemRid, eddService, attribute, context, out value);
    }

    /// <summary>
    /// Returns normally when the types match, otherwise throws with DataTypeInvalid and both types
    /// in the message.
    /// </summary>
    protected void ValidateItemType(ItemTypeEnum typeExpected, ItemTypeEnum typeActual)
    {
        if (typeActual != typeExpected)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DataTypeInvalid),
                $"Expected data type <{typeExpected}> but received <{typeActual}>.");
        }
    }

    /// <summary>
    /// Same pattern as ValidateItemType but reports ItemIdValueInvalid.
    /// </summary>
    protected void ValidateItemId(uint itemIdExpected, uint itemIdActual)
    {
        if (itemIdActual != itemIdExpected)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ItemIdValueInvalid),
                $"Expected item id <{itemIdExpected}> but received <{itemIdActual}>.");
        }
    }

    /// <summary>
    /// Appends one element of the given type with id 0 after the unit's attribute access key
    /// elements, in order. For example, unit key elements [A, B] give the compound key [A, B,
    /// (itemType, 0)].
    /// </summary>
    protected AttributeKeywordReferenceIdentifier BuildAttributeRid(IdedNonValueItemReferenceIdentifier unitRefId, ItemTypeEnum itemType)
    {
        var referenceIds = new ReferenceIdentifierElement(itemType, 0u);
        var compoundKey = new CompoundKey(unitRefId.AttributeAccessKey.KeyElements.Concat(
            new[]
            {
                referenceIds
            }));
        return new AttributeKeywordReferenceIdentifier(itemType, compoundKey);
    }

    #endregion
}
