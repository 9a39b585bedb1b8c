using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// The base class for bit string variables.
/// </summary>
public abstract class BitStringVariableBase : WorkspaceValueItem
{
    /// <summary>
    ///     Gets or sets the current value of the bit string.
    /// </summary>
    private byte[] Values { get; set; }

    #region Protected constructors

    /// <summary>
    ///     The constructor for BitStringVariableBase.
    /// </summary>
    /// <param name="itemId">The item ID for the BitStringVariable.</param>
    /// <param name="referenceIdentifier">The reference identifier for the BitStringVariable.</param>
    /// <param name="configurationSettings">The workspace data configuration settings.</param>
    protected BitStringVariableBase(uint itemId, List<ReferenceIdentifierElement> referenceIdentifier, IConfigurationSettings configurationSettings)
        : base(itemId, referenceIdentifier, configurationSettings)
    {
    }

    #endregion Protected constructors

    #region Public methods

    /// <summary>
    ///     Sets the value of the variable after checking that it is a byte array, and marks the variable as modified.
    /// </summary>
    /// <param name="source">The source of this operation.</param>
    /// <param name="dataSource">The data source where the data item is located.</param>
    /// <param name="eddService">The EDD services for which to interact to validate data item.</param>
    /// <param name="valueItemType">The type of the value item to set.</param>
    /// <param name="value">The input value to be set.</param>
    /// <param name="context">The call handle context for this request.</param>
    protected override void SetValueCore(SystemId source, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier valueItemType, object value, CallHandleContext context)
    {
        // The value must be exactly a byte array, because GetValueCore hands back this same object
        // and callers read it as byte[]. A null value fails here with a null reference before any
        // type check.
        AssertTypeEquals(typeof(byte[]), value.GetType());
        // The array is stored as given, not copied, so later changes the caller makes to it show
        // through GetValueCore. No length check is made here; size rules are left to the
        // validator.
        Values = (byte[])value;
        IsModified = true;
    }

    /// <summary>
    ///  Sets the value of the variable without validating.
    /// </summary>
    /// <param name="source">The data identification of the requester.</param> 
    /// <param name="dataSource">Data source where the value is set.</param> 
    /// <param name="eddService">The EDD services of the data item.</param> 
    /// <param name="valueItemType">The attribute to set.</param> 
    /// <param name="value">The input value to be set.</param>
    /// <param name="context">The call handle context for this request.</param>
    protected override void ForceSetValueCore(SystemId source, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier valueItemType, object value, CallHandleContext context)
    {
        // Forcing still performs the byte[] type check, since the stored value must stay a byte
        // array for GetValueCore to return.
        SetValueCore(source, dataSource, eddService, valueItemType, value, context);
    }

    /// <summary>
    /// Gets the value of the variable without validating.
    /// </summary>
    /// <param name="valueItemType">The attribute for which to get value.</param> 
    /// <returns>The current value of the variable.</returns>
    protected override object GetValueCore(IdedValueItemReferenceIdentifier valueItemType)
    {
        // Returns null until a value has been set.
        return Values;
    }

    /// <summary>
    ///    Builds Modified Keyed Values for BitString.
    /// </summary>
    /// <returns>New Modified Keyed Values.</returns>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // Every keyed value is rebuilt rather than only the changed ones, so a bit string is
        // always sent as a whole.
        return base.GetValueList();
    }

    #endregion Public methods
}
