/*
 * Holds a time value as an unsigned 64-bit number: set checks the runtime type against ushort,
 * uint, ulong and long, converts it to ulong and marks the item modified, a forced set reuses that
 * path, and get returns the stored ulong boxed.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class TimeValueUnsignedLongVariable : WorkspaceValueItem, ITimeValueVariable
{
    private ulong TimeValue { get; set; }

    public TimeValueUnsignedLongVariable(uint id, List<ReferenceIdentifierElement> variableReference,
        IConfigurationSettings configurationSettings)
        : base(id, variableReference, configurationSettings)
    {
    }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // A null value throws NullReferenceException at GetType; short and int are not in this
        // list, unlike the signed variant.
        AssertTypeOneOf(new List<Type> { typeof(ushort), typeof(uint), typeof(ulong), typeof(long) }, value.GetType());
        // Only a negative long can fail here: Convert.ToUInt64(-1L) throws OverflowException and
        // leaves TimeValue and IsModified untouched, while 5L becomes 5UL.
        TimeValue = Convert.ToUInt64(value);
        IsModified = true;
    }

    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
    }

    /// <summary>
    /// Reports the same list as GetValueList.
    /// </summary>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        return GetValueList();
    }

    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // Returns 0 until a value has been set.
        return TimeValue;
    }
}
