/*
 * Rule tied to DeviceOfflineView that sends a value to the EddEngine whenever its quality carries
 * the default flag. No further detail of the quality is checked.
 */
using System;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;

namespace Velledex.CCS.Configuration.Bootstrapper.DefaultValueRules
{
    public class DeviceOfflineDefaultValueRule : IDefaultValueRule
    {
        public Type SupportedViewType { get; private set; }

        public DeviceOfflineDefaultValueRule()
        {
            SupportedViewType = typeof(DeviceOfflineView);
        }
        
        public bool ShouldSendToEddEngine(Value value)
        {
            // A null value throws before Quality is dereferenced.
            if (value == null) throw new ArgumentNullException(nameof(value));
            return value.Quality.IsDefault;
        }
    }
}
