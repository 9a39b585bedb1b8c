/*
 * Dictionary-backed map in which the first value registered for a key wins and later registrations
 * for that key are silently ignored; Get returns the default value for unknown keys.
 */
using System.Collections.Generic;

namespace EddWrapperXP.Interop.Proxy.pInvoke.Helpers
{
    internal abstract class SingleRegistrationMap<TKey, TValue>
    {
        public void EnsureRegistered(TKey key, TValue value)
        {
            if (_map.ContainsKey(key))
                return;

            _map.Add(key, value);
        }

        public virtual TValue Get(TKey key)
        {
            return _map.ContainsKey(key) ? _map[key] : default(TValue);
        }
        private readonly Dictionary<TKey, TValue> _map = new Dictionary<TKey, TValue>();
    }
}
