/*
 * Outcome codes for the lookup; Success is zero, the default value.
 */
namespace Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService
{
    public enum ParamValueByConfigChangeCounterStatusCode
    {
        Success,
        ValueNotAvailable,
        DataSourceNotFound,
        UnexpectedCounterValue
    }
}
