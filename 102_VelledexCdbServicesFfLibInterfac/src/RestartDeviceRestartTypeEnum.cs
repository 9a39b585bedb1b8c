/*
 * Restart types stored as bytes 1 to 4; no member is 0.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum RestartDeviceRestartTypeEnum : byte
    {
        Run = 1,
        RestartResource = 2,
        RestartWithDefaults = 3,
        RestartProcessor = 4
    }
}
