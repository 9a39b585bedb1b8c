/*
 * Holds a time value as a signed 64-bit number: any of six integer types is converted to long on
 * set and the item is marked modified, a forced set reuses that path, and get returns the stored
 * long boxed.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class TimeValueLongVariable : WorkspaceValueItem, ITimeValueVariable
{
    private long TimeValue { get; set; }

    public TimeValueLongVariable(uint id, List<ReferenceIdentifierElement> variableReference,
        IConfigurationSettings configurationSettings)
        : base(id, variableReference, configurationSettings)
    {
    }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // A null value throws NullReferenceException at GetType before this check.
        AssertTypeOneOf(new List<Type>
        {
            typeof(ushort), typeof(uint), typeof(short), typeof(int), typeof(ulong), typeof(long)
        }, value.GetType());
        // Among the accepted types only a ulong above 9223372036854775807 makes Convert.ToInt64
        // throw OverflowException, and then TimeValue and IsModified stay as they were.
        TimeValue = Convert.ToInt64(value);
        IsModified = true;
    }

    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
    }

    /// <summary>
    /// Returns the base GetValueList result as is, without looking at IsModified.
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
