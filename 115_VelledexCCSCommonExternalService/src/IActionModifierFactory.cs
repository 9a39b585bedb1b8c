using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface representing a factory object that creates objects that modify MENU_ITEMS' ACTIONS attribute values.
    /// </summary>
    public interface IActionModifierFactory
    {
        /// <summary>
        /// Creates a modifier object.
        /// </summary>
        /// <param name="devInfoService">Device information service.</param>
        /// <param name="packageService">Package service.</param>
        /// <param name="systemId">The system identifier against which the modifier is instantiated.</param>
        /// <returns>The action modifier object that was created.</returns>
        IActionModifier CreateActionModifier(IDeviceInformationService devInfoService, IPackageService packageService, SystemId systemId);
    }
}
