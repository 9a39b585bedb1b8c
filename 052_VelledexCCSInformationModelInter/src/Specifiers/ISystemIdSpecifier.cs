/*
 * Declares a specifier that exposes a read-only system identifier.
 */
namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using Velledex.CCS.Common.Data;

    public interface ISystemIdSpecifier
    {
        SystemId Id { get; }
    }
}
