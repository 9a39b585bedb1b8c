/*
 * Passes the device id straight to DeviceSpecifierBase and adds no members.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class BlockListSpecifier : DeviceSpecifierBase
    {
        public BlockListSpecifier(string deviceId) : base(deviceId)
        {
        }
    }
}
