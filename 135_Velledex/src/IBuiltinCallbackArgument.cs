using Velledex.CCS.Fdi.Core;

/// <summary>
/// Defines consumer access to send builtins for ConfigurationServices 
/// </summary>
public interface IBuiltinCallbackArgument : IConfigurationBuiltinArgument
{
    /// <summary>
    /// Gets the 'Enter Indication' builtin response callback 
    /// workspace in the /param/ call contexxt call data object.
    /// </summary>
    void GetAckBuiltinResponseCallback(out IUIBuiltinCallback ackCallback);
    
    /// <summary>
    /// Gets the 'Selection Indication' builtin response callback
    /// workspace in the /param/ call contexxt call data object.
    /// </summary>
    void GetSelectBuiltinResponseCallback(out IUIBuiltinCallback ackCallback);

    /// <summary>
    /// Gets the 'Value Indication' builtin response callback 
    /// workspace in the /param/ call contexxt call data object.
    /// </summary>
    void GetValueBuiltinResponseCallback(out IUIBuiltinCallback ackCallback);

    /// <summary>
    /// Gets the 'Param Input' builtin response callback 
    /// workspace in the /param/ call contexxt call data object.
    /// </summary>
    void GetParamInputBuiltinResponseCallback(out IUIBuiltinCallback ackCallback);
}
