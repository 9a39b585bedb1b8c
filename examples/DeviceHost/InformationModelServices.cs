using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceMenuServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

namespace DeviceHost
{
    /// <summary>The host's devices: the system ids of the settings' Device elements.</summary>
    public class DeviceCollectionService : IDeviceCollectionService
    {
        private readonly DeviceHostSettings _settings;

        public DeviceCollectionService(DeviceHostSettings settings)
        {
            _settings = settings;
        }

        public IEnumerable<SystemId> GetAllSystemIds() => _settings.Devices.Select(d => new SystemId(d.Id)).ToList();
    }

    /// <summary>
    /// The menu shown for one purpose (Configure, ProcessVariables, Diagnostics): the menu the host names for it when the
    /// device has a top-level menu of that name, otherwise the device's first top-level menu.
    /// </summary>
    public class MenuMappingStrategy : IMenuMappingStrategy
    {
        private readonly string _menu;

        public MenuMappingStrategy(string purpose, string menu)
        {
            Purpose = purpose;
            _menu = menu;
        }

        public string Purpose { get; private set; }

        public string GetOverridingMenu(SystemId systemId, ReferenceIdentifier referenceIdentifier, IEnumerable<string> menuNames) =>
            menuNames.Contains(_menu) ? _menu : menuNames.FirstOrDefault();
    }
}
