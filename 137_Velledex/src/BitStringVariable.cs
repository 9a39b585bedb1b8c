using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;

/// <summary>
/// The class for BitStringVariable.
/// </summary>
public class BitStringVariable : BitStringVariableBase, IBitStringVariable
{
    #region Public constructors
    
    /// <summary>
    ///     The constructor for BitStringVariable.
    /// </summary>
    /// <param name="itemId">The item ID for the BitStringVariable.</param>
    /// <param name="referenceIdentifier">The reference identifier for the BitStringVariable.</param>
    /// <param name="configurationSettings">The workspace data configuration settings.</param>
    public BitStringVariable(uint itemId, List<ReferenceIdentifierElement> referenceIdentifier, IConfigurationSettings configurationSettings)
        : base(itemId, referenceIdentifier, configurationSettings)
    {
    }

    #endregion Public constructors
}
