using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// DeviceTypeRuleFactory to get custom root menus based on device screen type.
    /// </summary>
    public interface IDeviceTypeRuleFactory
    {
        /// <summary>
        /// Gets the  screen type.
        /// </summary>
        /// <returns>Device Screen type</returns>
        DeviceScreenType GetDeviceScreenType();

        /// <summary>
        /// Gets the <see cref="IDeviceTypeRule"/> by calling the remote factory.
        /// </summary>
        /// <returns><see cref="IDeviceTypeRule"/></returns>
        IDeviceTypeRule GetRule();
    }
}
