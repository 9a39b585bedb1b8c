/*
 * Declares an octet variable that adds only a constructor to its bit-string base class.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;

public class OctetVariable : BitStringVariableBase, IOctetVariable
{
  #region Construction

  /// <summary>
  /// Passes all three arguments unchanged to the base constructor, which does any setup.
  /// </summary>
  public OctetVariable(uint configurationSourceId, List<ReferenceIdentifierElement> elements, IConfigurationSettings settings)
    : base(configurationSourceId, elements, settings)
  {
  }

  #endregion
}
