using Velledex.CCS.Fdi.Core;

/// <summary>
/// Defines consumer access to value builtins for ConfigurationServices 
/// </summary>
public interface IVariantHolder : IConfigurationBuiltinArgument
{
    /// <summary>
    /// Returns the value held by this builtin argument, typed as object.
    /// </summary>
    object GetVariant();
    void SetVariant(object value);
}
