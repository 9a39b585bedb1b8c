/*
 * Contract for fetching a parameter's last value from a specifier, and for querying or signalling
 * Ccc monitoring.
 */
namespace Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService
{
    public interface IConfigChangeCounterService
    {
        ParamValueByConfigChangeCounterResult GetParameterLastValue(ParamValueByConfigChangeCounterSpecifier paramValueByConfigChangeCounterSpecifier);
        bool HostWantsToMonitorCcc { get; }
        void NotifyThatCccChanged();
    }
}
