namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// A builtin argument carrying the engine's callback for the user's answer to a prompt, one getter
    /// per kind of prompt.
    /// </summary>
    public interface IConfigurationBuiltinUIResponseArgument
    {
        void GetAckBuiltinResponseCallback(out IUIBuiltinCallback ackCallback);

        void GetSelectBuiltinResponseCallback(out IUIBuiltinCallback selectCallback);

        void GetValueBuiltinResponseCallback(out IUIBuiltinCallback valueCallback);

        void GetParamInputBuiltinResponseCallback(out IUIBuiltinCallback paramInputCallback);
    }
}
