/*
 * Names the device whose upload state is requested; adds nothing to DeviceSpecifierBase.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class GetDeviceUploadStateSpecifier : DeviceSpecifierBase
    {
        public GetDeviceUploadStateSpecifier(string deviceId) : base(deviceId)
        {
        }
    }
}
