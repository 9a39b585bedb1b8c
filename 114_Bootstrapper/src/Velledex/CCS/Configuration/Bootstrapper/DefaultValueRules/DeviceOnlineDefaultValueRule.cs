/*
 * Rule tied to DeviceOnlineView that decides whether a value goes to the EddEngine, and is
 * stricter than the other view rules. A default-flagged value qualifies only when the reason
 * nested in its quality leads to a configuration status. The check walks two levels of
 * AdditionalInformation, first a DataQuality and then a Status, using type tests, so any other
 * shape yields false.
 */
using System;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;

namespace Velledex.CCS.Configuration.Bootstrapper.DefaultValueRules
{
    public class DeviceOnlineDefaultValueRule : IDefaultValueRule
    {
        public Type SupportedViewType { get; private set; }

        public DeviceOnlineDefaultValueRule()
        {
            SupportedViewType = typeof(DeviceOnlineView);
        }
        
        public bool ShouldSendToEddEngine(Value value)
        {
            // Without the default flag nothing is sent, whatever the nested details hold.
            if (!value.Quality.IsDefault) return false;

            // True only when the default flag is set, the extra quality is ValueOutOfRange, and
            // its status carries one of three configuration codes; every other path returns false.
            DataQuality dataQuality = value.Quality.AdditionalInformation as DataQuality;
            if (dataQuality != null && dataQuality.Quality == QualityEnum.ValueOutOfRange)
            {
                Status status = dataQuality.AdditionalInformation as Status;
                if (status != null)
                {
                    // Status data of any other type, or any other configuration code, falls
                    // through to false.
                    if (status.StatusData is ConfigurationStatusCode configurationStatusCode)
                    {
                        switch (configurationStatusCode)
                        {
                            case ConfigurationStatusCode.Inhibit:
                            case ConfigurationStatusCode.ValueOutOfBounds:
                            case ConfigurationStatusCode.ValueNotInEnumeration:
                                return true;
                            default:
                                break;
                        }
                    }
                }
            }

            return false;
        }
    }
}
