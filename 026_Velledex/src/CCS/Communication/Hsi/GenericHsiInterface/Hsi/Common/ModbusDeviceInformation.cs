/*
 * Extends DeviceInformation with the identity strings and revision number of a Modbus device, as
 * public fields with no checks.
 */
using Velledex.CCS.Communication.Interfaces;

// ReSharper disable once CheckNamespace
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    public class ModbusDeviceInformation : DeviceInformation
    {
        public string Manufacturer;
        public string DeviceModel;
        public string SerialNumber;
        public string Tag;
        public ushort DeviceRevision;
    }
}
