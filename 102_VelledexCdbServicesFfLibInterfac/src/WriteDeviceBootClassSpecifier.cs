/*
 * Asks to write a device's boot functional class, taken from DeviceBootFunctionalClassEnum and
 * fixed at construction.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class WriteDeviceBootClassSpecifier : DeviceSpecifierBase
    {
        public WriteDeviceBootClassSpecifier(string deviceId, DeviceBootFunctionalClassEnum deviceBootFunctionalClass) : base(deviceId)
        {
            DeviceBootFunctionalClass = deviceBootFunctionalClass;
        }

        public DeviceBootFunctionalClassEnum DeviceBootFunctionalClass { get; }
    }
}
