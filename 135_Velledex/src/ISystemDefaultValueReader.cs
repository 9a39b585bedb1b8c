using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides default value for the variable based on device ID
/// </summary>
public interface ISystemDefaultValueReader
{
    /// <summary>
    /// Gets the default value of the specified variable.
    /// </summary>
    /// <param name="systemId">The system identifier.</param>
    /// <param name="variableReferenceIdentifier">The variable reference identifier.</param>
    /// <param name="context">Call handler context.</param>
    /// <returns>Default value</returns>
    DefaultValue ReadSystemDefaultValue(SystemId systemId, IdedValueItemReferenceIdentifier variableReferenceIdentifier, CallHandleContext context);
}
