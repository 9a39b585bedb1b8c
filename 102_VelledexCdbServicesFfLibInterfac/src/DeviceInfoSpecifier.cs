/*
 * Passes the device id straight to DeviceSpecifierBase and adds no members.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class DeviceInfoSpecifier : DeviceSpecifierBase
    {
        public DeviceInfoSpecifier(string deviceId) : base(deviceId)
        {
        }
    }
}
