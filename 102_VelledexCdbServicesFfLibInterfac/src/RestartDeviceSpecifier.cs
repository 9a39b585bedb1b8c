/*
 * Asks for a device restart, with the kind of restart given by RestartDeviceRestartTypeEnum and
 * fixed at construction.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class RestartDeviceSpecifier : DeviceSpecifierBase
    {
        public RestartDeviceSpecifier(string deviceId, RestartDeviceRestartTypeEnum restartDeviceRestartType) : base(deviceId)
        {
            RestartDeviceRestartType = restartDeviceRestartType;
        }

        public RestartDeviceRestartTypeEnum RestartDeviceRestartType { get; }
    }
}
