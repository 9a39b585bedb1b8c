/*
 * Asks for the object dictionary index of one standard MIB entry, chosen by
 * MibStandardIndexesEnum, on a device.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class GetMibOdIndexSpecifier : DeviceSpecifierBase
    {
        public GetMibOdIndexSpecifier(string deviceId, MibStandardIndexesEnum mibStandardIndex) : base(deviceId)
        {
            MibStandardIndex = mibStandardIndex;
        }

        public MibStandardIndexesEnum MibStandardIndex { get; }
    }
}
