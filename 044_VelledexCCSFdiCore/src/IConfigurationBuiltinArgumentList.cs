/*
 * Indexed builtin argument list, handing each argument back through an out parameter.
 */
namespace Velledex.CCS.Fdi.Core
{
    public interface IConfigurationBuiltinArgumentList
    {
        void GetArgument(uint nIndex, out IConfigurationBuiltinArgument builtinArgument);
        uint GetArgumentCount();
    }
}
