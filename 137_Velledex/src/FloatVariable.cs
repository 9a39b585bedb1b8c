/*
 * Stores a float device variable's value for the workspace. SetValueCore accepts float or double,
 * narrows the value to float and marks the item modified. ForceSetValueCore runs the same code,
 * and GetValueCore returns the stored float boxed as object. No range check is done in this class.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class FloatVariable : WorkspaceValueItem, IFloatVariable
{
    private float _floatValue;

    private float FloatValue
    {
        get { return _floatValue; }

        set { _floatValue = value; }
    }

    public FloatVariable(uint deviceVariableId,
        List<ReferenceIdentifierElement> referenceIdentifiers, IConfigurationSettings configurationSettings)
        : base(deviceVariableId, referenceIdentifiers, configurationSettings) { }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value, CallHandleContext context)
    {
        AssertTypeOneOf(new List<Type>
            {
                typeof (float),
                typeof (double)
            }, value.GetType());
        // A double loses precision when narrowed: 0.1 is stored as the nearest float, about
        // 0.100000001, and values beyond float's range become infinity.
        FloatValue = Convert.ToSingle(value);
        IsModified = true;
    }

    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value, CallHandleContext context)
    {
        SetValueCore(systemId, dataSource, eddService,
            referenceIdentifier, value, context);
    }

    /// <summary>
    /// Modified keyed values come straight from the base GetValueList, with no separate tracking in
    /// this class.
    /// </summary>
    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        return GetValueList();
    }

    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        return FloatValue;
    }
}
