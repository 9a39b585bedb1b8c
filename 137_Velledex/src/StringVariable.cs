/*
 * Stores a string device variable's value through the inherited StringValue property. SetValueCore
 * requires the runtime type to be exactly string, assigns the value and marks the item modified.
 * ForceSetValueCore delegates to it, so forced writes pass the same type check.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class StringVariable : StringVariableBase, IEucVariable
{
    public StringVariable(uint deviceVariableId,
        List<ReferenceIdentifierElement> referenceIdentifiers, IConfigurationSettings configurationSettings)
        : base(deviceVariableId, referenceIdentifiers, configurationSettings) { }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value, CallHandleContext context)
    {
        AssertTypeEquals(typeof (string), value.GetType());
        // No length check happens here, and the value is stored as given, including an empty
        // string.
        StringValue = (string) value;
        IsModified = true;
    }

    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value, CallHandleContext context)
    {
        SetValueCore(systemId, dataSource, eddService,
            referenceIdentifier, value, context);
    }
}
