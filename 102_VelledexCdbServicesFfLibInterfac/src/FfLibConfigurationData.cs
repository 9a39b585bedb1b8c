using System.Collections.Generic;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Settings of the FF stack by key (see FfLibConfig for the keys).
    /// </summary>
    public class FfLibConfigurationData : Dictionary<string, object>
    {
        public T Get<T>(string key, T defaultValue = default(T))
        {
            if (TryGetValue(key, out object valueAsObject))
            {
                return (T)valueAsObject;
            }
            return defaultValue;
        }
    }
}
