using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Reads the default value of a variable.
/// </summary>
public interface IDefaultValueReader
{
    /// <summary>
    /// Gets the default value of the specified variable.
    /// </summary>
    /// <param name="variableReferenceIdentifier">The variable reference identifier.</param>
    /// <param name="context">Call handler context.</param>
    Velledex.CCS.Common.Data.DefaultValue ReadDefaultValue(IdedValueItemReferenceIdentifier variableReferenceIdentifier, Velledex.CCS.Fdi.Core.CallHandleContext context);
}
