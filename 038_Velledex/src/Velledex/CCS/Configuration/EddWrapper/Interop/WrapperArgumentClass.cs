namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Base of every managed builtin argument: value, reference and UI-response arguments all report
    /// their kind through GetArgumentType.
    /// </summary>
    public abstract class WrapperArgumentClass : WrapperArgument
    {
        public abstract WrapperArgumentTypeEnumerations GetArgumentType();
    }
}
