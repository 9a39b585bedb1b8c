using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Holds one string value. Derived classes decide how a value is accepted in SetValueCore.
/// </summary>
public abstract class StringVariableBase : WorkspaceValueItem, IStringTypeVariable
{
    /// <summary>
    /// Gets or sets the EditValue value of the variable.
    /// </summary>
    protected string StringValue { get; set; }

    protected StringVariableBase(uint variableKey, List<ReferenceIdentifierElement> searchPath, IConfigurationSettings settings)
        : base(variableKey, searchPath, settings)
    {
    }

    /// <summary>
    /// Used to store the passed value.
    /// </summary>
    protected abstract override void SetValueCore(SystemId deviceId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier,
                                                  object value, CallHandleContext context);

    /// <summary>
    /// Builds the list of values to be written.
    /// </summary>
    /// <returns>A list containing all the values to be modified.</returns>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // Adds nothing to the base list, so string variables are written as the base item builds
        // them.
        return base.GetValueList();
    } // BuildModifiedKeyedValues method

    /// <summary>
    /// This method exposes the value stored inside the Variable.
    /// </summary>
    /// <param name="referenceIdentifier">Identifies what part of the Variable to expose.</param>
    /// <returns>The processed value of the Variable.</returns>
    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // The whole string is returned whatever part the identifier names.
        return StringValue;
    } // GetValueCore method

} // StringVariableBase class
