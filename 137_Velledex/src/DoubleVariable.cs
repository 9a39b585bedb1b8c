using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides basic function for the Standard Velledex Variable: DoubleVariable of type Double
/// </summary>
public class DoubleVariable : WorkspaceValueItem, IDoubleVariable
{
    #region Private Members
    /// <summary>
    /// Starts at 0.0 until the first set.
    /// </summary>
    private double m_SystemVariableValue;
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the actual value of the variable.
    /// </summary>
    private double SystemVariableValue
    {
        get { return m_SystemVariableValue; }
        set { m_SystemVariableValue = value; }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleVariable"/> class.
    /// </summary>
    /// <param name="deviceSpecificVariableIndex">The identifier for this variable instance.</param>
    /// <param name="referenceIdentifierElement">The reference identifier element.</param>
    /// <param name="iDeviceServiceConnection">The i device service connection.</param>
    public DoubleVariable(uint deviceSpecificVariableIndex, List<ReferenceIdentifierElement> referenceIdentifierElement, IConfigurationSettings iDeviceServiceConnection) : base(deviceSpecificVariableIndex, referenceIdentifierElement, iDeviceServiceConnection)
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
    /// <param name="variableValue">Double value of the variable.</param>
    /// <param name="context">The context of a call to edd.</param>
    protected override void SetValueCore(SystemId systemId, IDataSource deviceVariableMediator, IEddService eddService, IdedValueItemReferenceIdentifier variableReferenceIdentifier, object variableValue, CallHandleContext context)
    {
        // The exact double type is required, so a boxed int or float is rejected instead of being
        // widened.
        Type inputType = typeof(double);
        Type valueType = variableValue.GetType();
        double value;
        AssertTypeEquals(inputType, valueType);
        value = (double)variableValue;
        // The stored value may be NaN or infinity, since no range check happens on this path.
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
    /// <param name="variableValue">Double value of the variable.</param>
    /// <param name="context">The context of a call to edd.</param>
    protected override void ForceSetValueCore(SystemId systemId, IDataSource deviceVariableMediator, IEddService eddService, IdedValueItemReferenceIdentifier variableReferenceIdentifier, object variableValue, CallHandleContext context)
    {
        // The forced path behaves exactly like SetValueCore, including setting IsModified.
        SetValueCore(systemId, deviceVariableMediator, eddService, variableReferenceIdentifier, variableValue, context);
    }

    /// <summary>
    /// Reads variable value from device's memory.
    /// </summary>
    /// <param name="variableReferenceIdentifier">IdedValueEdd Reference Identifier.</param>
    /// <returns>Double value of the variable.</returns>
    protected override object GetValueCore(IdedValueItemReferenceIdentifier variableReferenceIdentifier)
    {
        // Returns the stored double boxed.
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
