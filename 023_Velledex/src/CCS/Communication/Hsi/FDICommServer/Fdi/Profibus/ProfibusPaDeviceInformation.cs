/*
 * Stores the identification data of a PROFIBUS PA device as plain get/set properties on top of the
 * shared DeviceInformation base; setters store values unchecked.
 */
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.Profibus
{
    public class ProfibusPaDeviceInformation : DeviceInformation
    {
        private byte address;
        private ushort identNumber;

        /// <summary>
        /// Kept in its own 16-bit field; nothing in this class copies it into the base type's
        /// manufacturer members.
        /// </summary>
        private ushort manufacturerId;

        private string serialNumber;
        /// <summary>
        /// Held as text, not as a number.
        /// </summary>
        private string deviceRevision;

        public byte Address
        {
            get { return address; }
            set { address = value; }
        }

        public ushort IdentNumber
        {
            get { return identNumber; }
            set { identNumber = value; }
        }

        public ushort ManufacturerId
        {
            get { return manufacturerId; }
            set { manufacturerId = value; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public string DeviceRevision
        {
            get { return deviceRevision; }
            set { deviceRevision = value; }
        }
    }
}
