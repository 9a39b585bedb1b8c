using System.Collections.Generic;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Indexer class for configuration data passed to a Hsi Provider or Hsi Communication module
    /// </summary>
    public class HsiConfigurationData : Dictionary<string, object>
    { 

        /// <summary>
        /// Get a value associated with a specific key from the configuration dictionary
        /// </summary>
        /// <param name="key">The key of the value to get from the data dictionary</param>
        /// <param name="defaultValue">A default value of the appropriate type</param>
        /// <returns>The object from the data dictionary associated with the passed in key. If none is found, returns the passed in default object</returns>
        public T Get<T>(string key, T defaultValue = default(T))
        {
            // A key that is present but holds null returns null for reference types and throws
            // when T is a value type.
            if (TryGetValue(key, out object valueAsObject))
            {
                // This is a direct cast with no conversion, so a stored int requested as uint
                // throws InvalidCastException.
                return (T)valueAsObject;
            }
            else
            {
                // A missing key returns the default value, which is default(T) when no default is
                // given.
                return defaultValue;
            }

        }
    }
}
