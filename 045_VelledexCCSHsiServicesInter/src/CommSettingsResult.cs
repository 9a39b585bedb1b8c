/*
 * Stores communication settings by name and reads one back as a given type, using the caller's
 * default when the key is absent.
 */
using System.Collections.Generic;

namespace Velledex.CCS.HsiServices.Interfaces
{
    public class CommSettingsResult : Dictionary<string, object>
    {
        public T Get<T>(string key, T defaultValue = default(T))
        {
            T value;
            if (TryGetValue(key, out var objValue))
            {
                // Casts rather than converts, so an int stored here cannot be read back as long.
                value = (T)objValue;
            }      
            else
            {
                value = defaultValue;
            }

            return value;
        }
    }
}
