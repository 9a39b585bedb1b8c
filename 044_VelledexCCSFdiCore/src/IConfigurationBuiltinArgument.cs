/*
 * Lets a builtin argument report its own argument type enumeration.
 */
namespace Velledex.CCS.Fdi.Core
{
    public interface IConfigurationBuiltinArgument
    {
        ConfigurationArgumentTypeEnumerations GetArgumentType();
    }
}
