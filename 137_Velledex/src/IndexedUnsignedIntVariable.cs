/*
 * Stores one uint for an indexed variable: SetValueCore accepts a uint, int, ulong or long,
 * narrows it to uint and marks the item modified, ForceSetValueCore takes the same path, and
 * GetValueCore hands the stored number back.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class IndexedUnsignedIntVariable : IndexVariableBase, IReferenceArrayIndex, IIndexVariable
{
    private uint Number { get; set; }
    private ILogger Logger { get; }

    public IndexedUnsignedIntVariable(ILogger logger, uint id, uint size, List<ReferenceIdentifierElement> variableReference,
        IConfigurationSettings configurationSettings)
        : base(id, size, variableReference, configurationSettings)
    {
        Logger = logger;
    }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // A null value throws NullReferenceException at GetType before the type list is consulted.
        AssertTypeOneOf(new List<Type> { typeof(uint), typeof(int), typeof(ulong), typeof(long) }, value.GetType());
        // Convert.ToUInt32 throws OverflowException outside 0..4294967295, e.g. int -1 or ulong
        // 4294967296, leaving Number and IsModified unchanged; long 42 becomes 42u.
        Number = Convert.ToUInt32(value);
        IsModified = true;
    }

    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // A forced set runs the same type check and narrowing as a normal set.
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
        return Number;
    }
}
