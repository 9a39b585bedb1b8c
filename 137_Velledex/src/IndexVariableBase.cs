/*
 * Base for index variables that carry a uint index, set once through the protected constructor.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;

public abstract class IndexVariableBase : WorkspaceValueItem, IIndexVariable
{
    private uint _indexValue;

    /// <summary>
    /// Declared with new, so it hides the base ItemId: a caller holding the object as
    /// WorkspaceValueItem sees the base member, not this index.
    /// </summary>
    public new uint ItemId
    {
        get { return _indexValue; }

        private set { _indexValue = value; }
    }

    protected IndexVariableBase(uint deviceVariableId, uint val,
        List<ReferenceIdentifierElement> referenceIdentifiers, IConfigurationSettings configurationSettings)
        : base(deviceVariableId, referenceIdentifiers, configurationSettings)
    {
        ItemId = val;
    }
}
