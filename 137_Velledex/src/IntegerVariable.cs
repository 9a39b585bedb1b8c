/*
 * Holds an integer workspace value as a long. Setting accepts any of five integer types, widens
 * the value and flags the item as modified, and reading returns the stored long.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class IntegerVariable : WorkspaceValueItem, IIntegerVariable, IVariable, IDataItem
{
    private long currentValue;

    private long CurrentValue
    {
        get { return currentValue; }
        set { currentValue = value; }
    }

    public IntegerVariable(uint itemId, List<ReferenceIdentifierElement> keyElements, IConfigurationSettings configurationSettings)
        : base(itemId, keyElements, configurationSettings)
    {
    }

    protected override void SetValueCore(SystemId systemId,
        IDataSource dataSource,
        IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value,
        CallHandleContext context)
    {
        AssertTypeOneOf(new List<Type> { typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long) }, value.GetType());
        // Storage is always long, so a ushort 7 set here is read back by GetValueCore as a boxed
        // long 7, not a ushort.
        CurrentValue = Convert.ToInt64(value);
        IsModified = true;
    }

    protected override void ForceSetValueCore(SystemId systemId,
        IDataSource dataSource,
        IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value,
        CallHandleContext context)
    {
        // Forced and normal sets behave identically here: same type check, same conversion and
        // same modified flag.
        SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
    }

    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // Modified keyed values come from the base class's value list rather than from
        // CurrentValue directly.
        return base.GetValueList();
    }

    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        return CurrentValue;
    }
}
