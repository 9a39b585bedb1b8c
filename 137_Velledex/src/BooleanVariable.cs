/*
 * Keeps one bool for a workspace item: both setters funnel into SetValueCore, which checks the
 * incoming value's type, stores it and flags the item modified, while reads hand back the stored
 * flag.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// A variable of the EDD type boolean, as 114's DataItemFactory creates it: holds a bool.
/// </summary>
public class BooleanVariable : WorkspaceValueItem
{
    private bool Flag { get; set; }

    public BooleanVariable(uint id, List<ReferenceIdentifierElement> variableReference,
        IConfigurationSettings configurationSettings)
        : base(id, variableReference, configurationSettings)
    {
    }

    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // A null value throws here at GetType, so callers must pass a boxed bool.
        AssertTypeEquals(typeof(bool), value.GetType());
        Flag = (bool)value;
        IsModified = true;
    }

    /// <summary>
    /// Forcing takes the same path as a normal set, so it also flags the item modified.
    /// </summary>
    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
    }

    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        // The modified values come straight from the base class's GetValueList, with no
        // bool-specific filtering here.
        return GetValueList();
    }

    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        return Flag;
    }
}
