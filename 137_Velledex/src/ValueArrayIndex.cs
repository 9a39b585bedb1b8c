using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

using System;
using System.Collections.Generic;

/// <summary>
/// An index variable for value arrays.
/// </summary>
public class ValueArrayIndex : IndexVariableBase, IValueArrayIndex, IIndexVariable, IVariable, IDataItem
{
    /// <summary>
    /// Holds the index as an unsigned 32-bit number; it starts at 0 until a value is set, and
    /// GetValueCore returns it boxed as uint.
    /// </summary>
    private uint Value { set; get; }

    /// <summary>
    /// Initializes a new instance of the <see cref = "ValueArrayIndex"/> class.
    /// </summary>
    /// <param name="deviceKey">
    /// The device key.
    /// </param>
    /// <param name="id">
    /// The control variable id.
    /// </param>
    /// <param name="aliasReferenceIdentifiers">
    /// The alias reference identifiers.
    /// </param>
    /// <param name="configurationSettings">
    /// The configurationSettings
    /// </param>
    public ValueArrayIndex(uint deviceKey, uint id, List<ReferenceIdentifierElement> aliasReferenceIdentifiers, IConfigurationSettings configurationSettings) :
        base(deviceKey, id, aliasReferenceIdentifiers, configurationSettings)
    {
    }

    /// <summary>
    /// Overrides SetValueCore() method.
    /// </summary>
    /// <param name="systemId">
    /// The system id.
    /// </param>
    /// <param name="dataSource">
    /// The data source.
    /// </param>
    /// <param name="eddService">
    /// The EDD service.
    /// </param>
    /// <param name="referenceIdentifier">
    /// The referenceIdentifier.
    /// </param>
    /// <param name="value">
    /// The value to assign to the variable.
    /// </param>
    /// <param name="context">
    /// The context for the call.
    /// </param>
    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // Convert.ToUInt32 throws OverflowException for negative or too-large numbers and
        // FormatException for non-numeric strings, so a failing value leaves the stored index and
        // IsModified unchanged. A null value converts to 0. A fractional double rounds to the
        // nearest integer, so 2.5 becomes 2 and 3.5 becomes 4.
        var tempValue = Convert.ToUInt32(value);

        Value = tempValue;
        // Set after the value is stored so the flag only marks a completed assignment.
        IsModified = true;
    }

    /// <summary>
    /// Overrides ForceSetValueCore() method. Assigns the value through SetValueCore().
    /// </summary>
    /// <param name="systemId">
    /// The system id.
    /// </param>
    /// <param name="dataSource">
    /// The data source.
    /// </param>
    /// <param name="eddService">
    /// The EDD service.
    /// </param>
    /// <param name="referenceIdentifier">
    /// The referenceIdentifier.
    /// </param>
    /// <param name="value">
    /// The value to assign to the variable.
    /// </param>
    /// <param name="context">
    /// The context for the call.
    /// </param>
    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // The forced path has no extra handling here, so forced and normal assignments convert and
        // fail the same way.
        this.SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
    }

    /// <summary>
    /// Builds the list of modifed KeyedValues.
    /// </summary>
    /// <returns>
    /// This control variable's <see cref = "KeyedValue" />.
    /// </returns>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // Returns every keyed value, not only modified ones, so the result does not depend on
        // IsModified.
        return this.GetValueList();
    }

    /// <summary>
    /// Gets the value of the field.
    /// </summary>
    /// <param name="referenceIdentifier">
    /// The reference identifier.
    /// </param>
    /// <returns>
    /// The stored <see cref = "Value" /> field <see cref="object" />.
    /// </returns>
    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        return this.Value;
    }
}
