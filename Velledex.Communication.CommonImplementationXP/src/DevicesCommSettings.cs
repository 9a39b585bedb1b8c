using System;
using System.Collections.Concurrent;
using Velledex.CCS.Common.Data;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.Communication.CommonImplementationXP
{
    /// <summary>
    /// The handheld's store of per-device communication settings (host path, device id ...): the host
    /// fills it, the HSI request builders read it. Safe for concurrent use.
    /// </summary>
    public class DevicesCommSettings : IDevicesCommSettings
    {
        private readonly ConcurrentDictionary<string, CommSettingsResult> _settings = new ConcurrentDictionary<string, CommSettingsResult>();

        /// <summary>
        /// Sets (or replaces) the communication settings of a device.
        /// </summary>
        public void SetCommSetting(SystemId device, CommSettingsResult settings)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            _settings[device.Sid] = settings;
        }

        /// <summary>
        /// Gets the communication settings of a device; null for a device that has none.
        /// </summary>
        public CommSettingsResult GetCommSetting(SystemId device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            return _settings.TryGetValue(device.Sid, out var settings) ? settings : null;
        }
    }
}
