using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System;


namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Class to override the number of major tick marks drawn on the Linear Gauge Chart
    /// </summary>
    public class GaugeChartTickMarksCountOverrideService : ITickMarksCountOverrideService
    {
        private readonly IDeviceTypeInfoProvider _deviceTypeInfoProvider;

        public GaugeChartTickMarksCountOverrideService(IDeviceTypeInfoProvider deviceTypeInfoProvider)
        {
            if (deviceTypeInfoProvider == null)
            {
                // Fails at construction so GetMajorTickMarksCount never has to deal with a missing
                // provider.
                throw new ArgumentNullException(nameof(deviceTypeInfoProvider));
            }

            _deviceTypeInfoProvider = deviceTypeInfoProvider;
        }

        public int GetMajorTickMarksCount()
        {
            // The provider value is taken as it is; any zero or negative result is replaced
            // below.
            int count = _deviceTypeInfoProvider.GetNumScaleTicks();

            // fall back to 7 ticks when the device type gives no usable count
            if (count <= 0)
            {
                // For example, a provider reporting 0 or -3 yields 7 major ticks, while 10 is
                // returned as is.
                count = 7;
            }

            return count;
        }
    }
}
