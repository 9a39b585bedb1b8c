using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class PasswordVariable : StringVariableBase, IPasswordVariable
{
  #region Construction

  public PasswordVariable(uint configurationSourceId, List<ReferenceIdentifierElement> elements, IConfigurationSettings settings)
    : base(configurationSourceId, elements, settings)
  {
  }

  #endregion

  #region IDataItem Members

  /// <summary>
  /// Sets the string value of the item and marks the item as modified.
  /// </summary>
  /// <param name="systemId">System Id</param>
  /// <param name="dataSource"><see cref="IDataSource"/></param>
  /// <param name="eddService"><see cref="IEddService"/></param>
  /// <param name="referenceIdentifier"><see cref="ReferenceIdentifier"/></param>
  /// <param name="value">New value to be set.</param>
  /// <param name="context">the call handle within this variable will be validated</param>
  protected override void SetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
  {
    // The value must be exactly a string; a subclass or another type fails the assertion, and null
    // throws on GetType.
    WorkspaceValueItem.AssertTypeEquals(typeof(string), value.GetType());
    // No size or character check happens here; that is left to the validator, which runs before
    // assignment.
    StringValue = (string)value;
    // Set after the value is stored, so a failed assertion leaves the item unmodified.
    IsModified = true;
  }

  /// <summary>
  /// Sets the string value of the item unconditionally.
  /// </summary>
  /// <param name="systemId">System Id</param>
  /// <param name="dataSource"><see cref="IDataSource"/></param>
  /// <param name="eddService"><see cref="IEddService"/></param>
  /// <param name="referenceIdentifier"><see cref="ReferenceIdentifier"/></param>
  /// <param name="value">New value to be set.</param>
  /// <param name="context">the call handle within this variable will be validated</param>
  protected override void ForceSetValueCore(SystemId systemId, IDataSource dataSource, IEddService eddService, IdedValueItemReferenceIdentifier referenceIdentifier, object value, CallHandleContext context)
  {
    // A forced set behaves the same as a normal set for this type, including marking the item
    // modified.
    SetValueCore(systemId, dataSource, eddService, referenceIdentifier, value, context);
  }
  #endregion
}
