using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

/// <summary>
/// Applies a DD template.
/// </summary>
public interface IDdTemplateApplier
{
    /// <summary>
    /// Applies the DD template described by the specifier.
    /// </summary>
    /// <param name="specifier">The template specifier.</param>
    ApplyDdTemplateResult ApplyDdTemplate(ApplyDdTemplateSpecifier specifier);
}
