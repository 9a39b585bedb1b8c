using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides a variable reference together with its source value.
/// </summary>
public interface IValueSource : IRequestContext
{
    /// <summary>
    /// Gets the reference identifier of the value.
    /// </summary>
    IdedValueItemReferenceIdentifier ValueReference { get; }

    /// <summary>
    /// Gets the source value.
    /// </summary>
    SourceValue SourceValue { get; }
}
