using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.HsiServices.Interfaces;

namespace DeviceHost
{
    /// <summary>
    /// Names the HSI instance (provider type and sid) serving an HSI sid or a device, as the settings file lists
    /// them; null where the file names none.
    /// </summary>
    public class HsiResolver : IHsiResolver
    {
        private readonly DeviceHostSettings _settings;

        public HsiResolver(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public HsiInstanceSpecifier FindHsi(HsiSid hsiSid)
        {
            var hsi = _settings.Hsis.FirstOrDefault(h => hsiSid != null && h.Sid == hsiSid.Sid);
            return hsi == null ? null : new HsiInstanceSpecifier(hsi.ProviderType, new HsiSid(hsi.Sid));
        }

        public HsiInstanceSpecifier FindDeviceHsi(SystemId device)
        {
            var entry = _settings.Devices.FirstOrDefault(d => device != null && d.Id == device.Sid);
            return entry == null ? null : FindHsi(new HsiSid(entry.HsiSid));
        }
    }
}
