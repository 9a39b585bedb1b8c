/*
 * Stores an unsigned variable as a ulong: set accepts a ulong, int, byte, ushort or uint, converts
 * it to ulong and marks the item modified, a forced set takes the same path, and get returns the
 * stored number boxed as ulong.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class UnsignedVariable : WorkspaceValueItem, IUnsignedVariable
{
    private ulong Number { get; set; }

    public UnsignedVariable(uint id, List<ReferenceIdentifierElement> variableReference,
        IConfigurationSettings configurationSettings)
        : base(id, variableReference, configurationSettings)
    {
    }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // long is not among the accepted types, and a null value throws NullReferenceException at
        // GetType.
        AssertTypeOneOf(new List<Type>
        {
            typeof(ulong), typeof(int), typeof(byte), typeof(ushort), typeof(uint)
        }, value.GetType());
        // Only a negative int can overflow: -3 throws OverflowException and leaves Number and
        // IsModified unchanged, while byte 200 becomes 200UL.
        Number = Convert.ToUInt64(value);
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
        // Returns 0 until the first set.
        return Number;
    }
}
