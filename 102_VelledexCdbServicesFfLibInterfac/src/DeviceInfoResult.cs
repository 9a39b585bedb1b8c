/*
 * Carries a device's manufacturer id, device type and revision together with the FfLib status. The
 * constructor sets every value once, and all of them are read-only afterwards.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class DeviceInfoResult : FfLibResultBase
    {
        public DeviceInfoResult(uint manufacturerId, ushort deviceType, byte deviceRev, FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(ffLibStatus, ffLibStatusString)
        {
            ManufacturerId = manufacturerId;
            DeviceType = deviceType;
            DeviceRev = deviceRev;
        }

        public uint ManufacturerId { get; }

        public ushort DeviceType { get; }

        public byte DeviceRev { get; }
    }
}
