using Velledex.CCS.Common.Data.ReferenceIdentifier;

/// <summary>
/// Provides default value for the specified variable.
/// </summary>
public interface IDefaultValueFetcher
{
    /// <summary>
    /// Gets the default value of the specified variable.
    /// </summary>
    /// <param name="variableReferenceIdentifier">The variable reference identifier.</param>
    /// <param name="context">Call handler context.</param>
    Velledex.CCS.Common.Data.DefaultValue FetchDefaultValue(IdedValueItemReferenceIdentifier variableReferenceIdentifier, Velledex.CCS.Fdi.Core.CallHandleContext context);
}
