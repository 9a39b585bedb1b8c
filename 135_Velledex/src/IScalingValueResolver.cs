using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Converts values between their scaled and unscaled forms.
/// </summary>
public interface IScalingValueResolver
{
    /// <summary>
    /// Converts the given value to its scaled form.
    /// </summary>
    /// <param name="specifier">The value specifier.</param>
    /// <param name="context">Call context</param>
    /// <param name="value">The value to convert.</param>
    object ToScaledValue(GetValueSpecifier specifier, CallHandleContext context, object value);

    /// <summary>
    /// Converts the given value to its unscaled form.
    /// </summary>
    /// <param name="specifier">The value specifier.</param>
    /// <param name="context">Call context</param>
    /// <param name="value">The value to convert.</param>
    object ToUnscaledValue(GetValueSpecifier specifier, CallHandleContext context, object value);
}
