using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides basic function for the Standard Velledex Variable: DateTime_0x1F of type TimeSpan
/// </summary>
public class DurationVariable : WorkspaceValueItem, IDurationVariable
{
    #region Private Members
    /// <summary>
    /// Starts as TimeSpan.Zero until the first set.
    /// </summary>
    private TimeSpan m_SystemVariableValue;
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the actual value of the variable.
    /// </summary>
    private TimeSpan SystemVariableValue
    {
        get { return m_SystemVariableValue; }
        set { m_SystemVariableValue = value; }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="DurationVariable"/> class.
    /// </summary>
    /// <param name="deviceSpecificVariableIndex">The identifier for this variable instance.</param>
    /// <param name="referenceIdentifierElement">The reference identifier element.</param>
    /// <param name="iDeviceServiceConnection">The i device service connection.</param>
    public DurationVariable(uint deviceSpecificVariableIndex, List<ReferenceIdentifierElement> referenceIdentifierElement, IConfigurationSettings iDeviceServiceConnection) : base(deviceSpecificVariableIndex, referenceIdentifierElement, iDeviceServiceConnection)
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
    /// <param name="variableReferenceIdentifier">Value Edd Reference Identifier.</param>
    /// <param name="variableValue">TimeSpan value of the variable.</param>
    /// <param name="context">The context of a call to edd.</param>
    protected override void SetValueCore(SystemId systemId, IDataSource deviceVariableMediator, IEddService eddService, IdedValueItemReferenceIdentifier variableReferenceIdentifier, object variableValue, CallHandleContext context)
    {
        // The exact TimeSpan type is required; the check runs before the cast so a wrong type is
        // rejected by AssertTypeEquals.
        Type inputType = typeof(TimeSpan);
        Type valueType = variableValue.GetType();
        TimeSpan value;
        AssertTypeEquals(inputType, valueType);
        value = (TimeSpan)variableValue;
        // Negative durations are stored as given, since nothing here checks the sign or range.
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
    /// <param name="variableReferenceIdentifier">Value Edd Reference Identifier.</param>
    /// <param name="variableValue">TimeSpan value of the variable.</param>
    /// <param name="context">The context of a call to edd.</param>
    protected override void ForceSetValueCore(SystemId systemId, IDataSource deviceVariableMediator, IEddService eddService, IdedValueItemReferenceIdentifier variableReferenceIdentifier, object variableValue, CallHandleContext context)
    {
        // The forced path stores the value and sets IsModified just as SetValueCore does.
        SetValueCore(systemId, deviceVariableMediator, eddService, variableReferenceIdentifier, variableValue, context);
    }

    /// <summary>
    /// Reads variable value from device's memory.
    /// </summary>
    /// <param name="variableReferenceIdentifier">IdedValueEdd Reference Identifier.</param>
    /// <returns>TimeSpan value of the variable.</returns>
    protected override object GetValueCore(IdedValueItemReferenceIdentifier variableReferenceIdentifier)
    {
        // Returns the stored TimeSpan boxed.
        return SystemVariableValue;
    }
    #endregion

    /// <summary>
    /// Builds modified keyed values.
    /// </summary>
    /// <returns>list of Keyed values</returns>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // Only delegates to the base implementation.
        return base.GetValueList();
    }
}
