/*
 * Declares package lookups keyed by SystemId, four of which return a status paired with a value,
 * plus a status-code enum.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces
{
    public interface IPackageService
    {
        GetDdPathResult GetDdPath(SystemId systemId);
        GetDdPathResult GetShortDdPath(SystemId systemId);
        /// <summary>
        /// Takes no SystemId and returns a bare string, with no status attached.
        /// </summary>
        string GetEngineConfigurationInformation();
        GetNonDdSpecMenusResult GetNonDdSpecMenus(SystemId systemId);
        GetIsFdiCompliantResult GetIsFdiCompliant(SystemId systemId);
    }

    public enum PackageServiceStatusCode
    {
        Success = 0,
        NoPath = 1
    }
}
