namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// A builtin argument the engine passes by value: the builtin reads its value and may hand a value
    /// back through it.
    /// </summary>
    public interface IConfigurationBuiltinVariantArgument
    {
        object GetVariant();

        void SetVariant(object value);
    }
}
