using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides basic function for the Standard Velledex Variable: DateTime_0x09 of DateTime type.
/// </summary>
public class DateTimeVariable : WorkspaceValueItem, IDateTimeVariable
{
    #region Private Members
    /// <summary>
    /// Holds default(DateTime), 0001-01-01 00:00, until the first set, so a read before any write
    /// returns that value.
    /// </summary>
    private DateTime m_SystemVariableValue;
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the actual value of the variable.
    /// </summary>
    private DateTime SystemVariableValue
    {
        get { return m_SystemVariableValue; }


        set { m_SystemVariableValue = value; }
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DateTimeVariable"/> class.
    /// </summary>
    /// <param name="deviceSpecificVariableIndex">The identifier for this variable instance.</param>
    /// <param name="referenceIdentifierElement">The reference identifier element.</param>
    /// <param name="iDeviceServiceConnection">The i device service connection.</param>
    public DateTimeVariable(uint deviceSpecificVariableIndex, List<ReferenceIdentifierElement> referenceIdentifierElement, IConfigurationSettings iDeviceServiceConnection) : base(deviceSpecificVariableIndex, referenceIdentifierElement, iDeviceServiceConnection)
    {
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Writes the variable value to device's memory.
    /// </summary>
    /// <param name="systemId">The device context.</param>
    /// <param name="deviceVariableMediator">The device variable mediator.</param>
    /// <param name="eddService">The eddService.</param>
    /// <param name="variableReferenceIdentifier">IdedValueEdd Reference Identifier.</param>
    /// <param name="variableValue">DateTime value of the variable.</param>
    /// <param name="context">The context of a call to edd.</param>
    protected override void SetValueCore(SystemId systemId, IDataSource deviceVariableMediator, IEddService eddService, IdedValueItemReferenceIdentifier variableReferenceIdentifier, object variableValue, CallHandleContext context)
    {
        // The type check must come before the unboxing cast so a wrong type is rejected by
        // AssertTypeEquals rather than by an invalid cast; a null value fails earlier, at GetType.
        Type inputType = typeof(DateTime);
        Type valueType = variableValue.GetType();
        DateTime value;
        AssertTypeEquals(inputType, valueType);
        value = (DateTime)variableValue;
        // Nothing here checks the range; the 1984 minimum is applied only by a validator run
        // separately on this value.
        SystemVariableValue = value;

        //this change value updates the workspace (in memory) without updating the edd.
        this.IsModified = true;
    }

    /// <summary>
    /// Writes the verified variable value to device's memory.
    /// </summary>
    /// <param name="systemId">The device context.</param>
    /// <param name="deviceVariableMediator">The device variable mediator.</param>
    /// <param name="eddService">The eddService.</param>
    /// <param name="variableReferenceIdentifier">IdedValueEdd Reference Identifier.</param>
    /// <param name="variableValue">DateTime value of the variable.</param>
    /// <param name="context">The context of a call to edd.</param>
    protected override void ForceSetValueCore(SystemId systemId, IDataSource deviceVariableMediator, IEddService eddService, IdedValueItemReferenceIdentifier variableReferenceIdentifier, object variableValue, CallHandleContext context)
    {
        // The forced path adds no step of its own, so it stores the value and sets IsModified
        // exactly as the normal set does.
        SetValueCore(systemId, deviceVariableMediator, eddService, variableReferenceIdentifier, variableValue, context);
    }

    /// <summary>
    /// Reads variable value from device's memory.
    /// </summary>
    /// <param name="variableReferenceIdentifier">IdedValueEdd Reference Identifier.</param>
    /// <returns>DateTime value of the variable.</returns>
    protected override object GetValueCore(IdedValueItemReferenceIdentifier variableReferenceIdentifier)
    {
        // Returned boxed as object; callers must unbox it to DateTime.
        return SystemVariableValue;
    }
    #endregion

    /// <summary>
    /// Builds modified keyed values.
    /// </summary>
    /// <returns>list of Keyed values</returns>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // Only delegates to the base, so this type adds nothing of its own to the modified keyed
        // values.
        return base.GetValueList();
    }
}
