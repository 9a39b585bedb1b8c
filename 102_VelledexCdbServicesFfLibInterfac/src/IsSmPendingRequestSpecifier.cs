/*
 * Names the device to ask about a pending system management request.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class IsSmPendingRequestSpecifier : DeviceSpecifierBase
    {
        public IsSmPendingRequestSpecifier(string deviceId) : base(deviceId)
        {
        }
    }
}
