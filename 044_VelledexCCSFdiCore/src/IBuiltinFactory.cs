/*
 * Looks up the builtin implementation for a builtin type enumeration value.
 */
namespace Velledex.CCS.Fdi.Core
{
    public interface IBuiltinFactory
    {
        IBuiltinSupport GetBuiltin(ConfigurationBuiltinTypeEnums wrapperBuiltinType);
    }
}
