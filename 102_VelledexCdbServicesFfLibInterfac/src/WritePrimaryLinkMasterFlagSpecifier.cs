/*
 * Asks to set a device's primary link master flag to the given true or false value, fixed at
 * construction.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class WritePrimaryLinkMasterFlagSpecifier : DeviceSpecifierBase
    {
        public WritePrimaryLinkMasterFlagSpecifier(string deviceId, bool newPrimaryLinkMasterFlagValue) : base(deviceId)
        {
            NewPrimaryLinkMasterFlagValue = newPrimaryLinkMasterFlagValue;
        }

        public bool NewPrimaryLinkMasterFlagValue { get; }
    }
}
