/*
 * Keeps a DateTime for a time variable: set requires the value's runtime type to be exactly
 * DateTime, unboxes it into the field and marks the item modified, a forced set goes through the
 * same check, and get returns the stored DateTime.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class TimeVariable : WorkspaceValueItem, ITimeVariable
{
    private DateTime Time { get; set; }

    public TimeVariable(uint id, List<ReferenceIdentifierElement> variableReference,
        IConfigurationSettings configurationSettings)
        : base(id, variableReference, configurationSettings)
    {
    }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // A null value throws NullReferenceException at GetType before the comparison.
        AssertTypeEquals(typeof(DateTime), value.GetType());
        // The unbox copies the value as given, Kind included, with no conversion.
        Time = (DateTime)value;
        IsModified = true;
    }

    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
    }

    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // Returns default(DateTime) until a value has been set.
        return Time;
    }

    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // Hands back the base GetValueList result without looking at IsModified.
        return GetValueList();
    }
}
