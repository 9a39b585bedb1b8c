using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

using System.Collections.Generic;

/// <summary>
/// A visible string variable.
/// </summary>
public class VisibleStringVariable : StringVariableBase, IVisibleVariable, IVariable, IDataItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref = "VisibleStringVariable"/> class.
    /// </summary>
    /// <param name="id">
    /// The variable id.
    /// </param>
    /// <param name="referenceIdentifiers">
    /// The reference identifiers.
    /// </param>
    /// <param name="configurationSettings">
    /// The configurationSettings
    /// </param>
    public VisibleStringVariable(
        uint id, 
        List<ReferenceIdentifierElement> referenceIdentifiers, 
        IConfigurationSettings configurationSettings) :
        base(id, referenceIdentifiers, configurationSettings)
    {
    }

    /// <summary>
    /// Overrides SetValueCore() method.
    /// </summary>
    /// <param name="systemId">
    /// The system id.
    /// </param>
    /// <param name="dataSource">
    /// The data source.
    /// </param>
    /// <param name="eddService">
    /// The EDD service.
    /// </param>
    /// <param name="referenceIdentifier">
    /// The referenceIdentifier.
    /// </param>
    /// <param name="value">
    /// The value to assign to the variable.
    /// </param>
    /// <param name="context">
    /// The context for the call.
    /// </param>
    protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // Only an exact string runtime type is checked here. A null value throws
        // NullReferenceException from GetType before the check runs.
        WorkspaceValueItem.AssertTypeEquals(typeof(string), value.GetType());

        // Nothing in this method checks length or character range, so a caller that needs those
        // checks must run VisibleVariableValidator first.
        var tempValue = (string)value;

        this.StringValue = tempValue;
        // Set after the value is stored so the flag only marks a completed assignment.
        this.IsModified = true;
    }
    
    protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
    {
        // The forced path applies the same string type check as a normal assignment.
        this.SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
    }
}
