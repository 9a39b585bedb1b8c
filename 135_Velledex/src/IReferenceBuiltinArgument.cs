using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Defines consumer access to the extended builtins for ConfigurationServices 
/// </summary>
public interface IReferenceBuiltinArgument : IConfigurationBuiltinArgument
{
    /// <summary>
    /// Gets the non-value item reference identifier
    /// </summary>
    /// <param name="blockInstance">Block instance, or -1 for no block instance</param>
    /// <param name="context">Call context</param>
    /// <returns>Reference identifier</returns>
    IdedNonValueItemReferenceIdentifier GetNonValueReference(int blockInstance, CallHandleContext context);

    /// <summary>
    /// Gets the value item reference identifier
    /// </summary>
    /// <param name="blockInstance">Block instance, or -1 for no block instance</param>
    /// <param name="context">Call context</param>
    /// <returns>Reference identifier</returns>
    IdedValueItemReferenceIdentifier GetValueReference(int blockInstance, CallHandleContext context);

    /// <summary>
    /// Gets a reference Identifier Identifier
    /// </summary>
    /// <param name="blockInstance">Block instance, or -1 for no block instance</param>
    /// <param name="context">Call context</param>
    /// <returns>Reference Identifier</returns>
    IdedItemReferenceIdentifier GetSimpleOrWholeParameterReference(int blockInstance, CallHandleContext context);

    /// <summary>
    /// Gets the list item reference identifier
    /// </summary>
    /// <param name="blockInstance">Block instance, or -1 for no block instance</param>
    /// <param name="context">Call context</param>
    /// <returns>Reference identifier</returns>
    DdItemReferenceIdentifier GetListItemReference(int blockInstance, CallHandleContext context);
}
