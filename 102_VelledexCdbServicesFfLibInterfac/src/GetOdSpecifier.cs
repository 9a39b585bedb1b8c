namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Request for the object description of one OD index in a VFD of a device.
    /// </summary>
    public class GetOdSpecifier : DeviceSpecifierBase
    {
        public GetOdSpecifier(string deviceId, ushort odIndex, VfdEnum vfd) : base(deviceId)
        {
            OdIndex = odIndex;
            Vfd = vfd;
        }

        public ushort OdIndex { get; }

        public VfdEnum Vfd { get; }
    }
}
