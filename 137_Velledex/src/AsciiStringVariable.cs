using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Specialization for a variable of ASCII string type.
/// </summary>
public class AsciiStringVariable : StringVariableBase, IAsciiVariable
{
    /// <summary>
    /// All state handling is in StringVariableBase. This class adds only the string store.
    /// </summary>
    public AsciiStringVariable(uint variableKey, List<ReferenceIdentifierElement> searchPath, IConfigurationSettings settings)
        : base(variableKey, searchPath, settings)
    {
    }

    /// <summary>
    /// Used to store the passed value directly.
    /// </summary>
    /// <param name="deviceId">The device SystemId</param>
    /// <param name="dataSource">An IDataSource on which to put the VariableId used to ensure the correctness of the values.</param>
    /// <param name="eddService">The IEDDServer interface on which to make the necessary calls to the EDD.</param>
    /// <param name="referenceIdentifier"></param>
    /// <param name="value">The new value.</param>
    /// <param name="context">In which context to call value.</param>
    protected override void SetValueCore(SystemId deviceId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier,
                                         object value, CallHandleContext context)
    {
        // begin, put value in variable...
        AssertTypeEquals(typeof (string), value.GetType());
        // The type assertion above runs first, so the cast only meets a string.
        StringValue = (string) value;
        // Setting IsModified makes the upload workspace return this stored string instead of
        // reading the device.
        IsModified = true;
    } // SetValueCore method

    /// <summary>
    /// Forces the passed value to be stored.
    /// </summary>
    /// <param name="deviceId">The device SystemId.</param>
    /// <param name="dataSource">An IDataSource on which to get the VariableId value used to ensure the correctness of the required properties.</param>
    /// <param name="eddService">The IEDDServer interface on which to make the necessary calls to the EDD.</param>
    /// <param name="referenceIdentifier"></param>
    /// <param name="value">The new value.</param>
    /// <param name="context">In which context to call value.</param>
    protected override void ForceSetValueCore(SystemId deviceId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier,
                                              object value, CallHandleContext context)
    {
        // Forcing a value goes through exactly the same path as a normal set. No extra checks are
        // skipped or added.
        SetValueCore(deviceId, dataSource, eddService, referenceIdentifier, value, context);
    } // ForceSetValueCore method
} // AsciiStringVariable class
