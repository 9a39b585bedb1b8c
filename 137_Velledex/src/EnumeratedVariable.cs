/*
 * Holds an enumerated device variable's value as an unsigned 32-bit number in the workspace item
 * model. Writes go through SetValueCore, which checks the runtime type, converts the value and
 * flags the item as modified. ForceSetValueCore takes the same path, and reads return the stored
 * number boxed as uint.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class EnumeratedVariable : WorkspaceValueItem, IEnumeratedVariable
{
    private uint _enumeratedValue;

    public EnumeratedVariable(uint deviceVariableId, List<ReferenceIdentifierElement> referenceIdentifiers,
        IConfigurationSettings configurationSettings)
        : base(deviceVariableId, referenceIdentifiers, configurationSettings) { }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value, CallHandleContext context)
    {
        AssertTypeOneOf(new List<Type>
            {
                typeof(uint),
                typeof(int),
                typeof(byte),
                typeof(ushort),
                typeof(ulong)
            }, value.GetType());
        // Convert.ToUInt32 throws OverflowException for a negative int or for a ulong above
        // uint.MaxValue. Such a value never reaches the field, and IsModified is left unchanged.
        uint newValue = Convert.ToUInt32(value);
        EnumeratedValue = newValue;
        IsModified = true;
    }

    /// <summary>
    /// A forced write does no extra work here: it delegates to the normal setter, so the type check
    /// still applies.
    /// </summary>
    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value, CallHandleContext context)
    {
        SetValueCore(systemId, dataSource, eddService,
            referenceIdentifier, value, context);
    }

    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        return GetValueList();
    }

    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        return EnumeratedValue;
    }

    private uint EnumeratedValue
    {
        get { return _enumeratedValue; }
        set { _enumeratedValue = value; }
    }
}
