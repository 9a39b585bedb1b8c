/*
 * Byte-sized FMS error classes 1 to 8; Block is another name for 8, and no member has the value 0.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum FmsErrorClass : byte
    {
        DeviceVfdState = 1,
        DeviceAppRef = 2,
        DeviceDefinition = 3,
        DeviceResource = 4,
        DeviceService = 5,
        DeviceAccess = 6,
        DeviceOd = 7,
        DeviceOther = 8,
        Block = DeviceOther
    }
}
