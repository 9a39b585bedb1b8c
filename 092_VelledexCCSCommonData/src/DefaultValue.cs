using Velledex.CCS.Common.Data.ValueData;

namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// The default value of a parameter (from the device description, the device or the host) with its quality.
    /// </summary>
    public class DefaultValue
    {
        public DefaultValue(object data, DataQuality quality)
        {
            Data = data;
            Quality = quality;
        }

        public object Data { get; private set; }

        public DataQuality Quality { get; private set; }
    }
}
