/*
 * Carries data about a device found on an FF network. FFDeviceInformation adds an address, a SIF
 * connection flag, an ordinal number, identification data and a block list to the inherited
 * DeviceInformation. FoundationIdentificationT and FoundationBlockIdentificationT are plain
 * public-field holders that fill the identification and the block list.
 */
using System.Collections.Generic;
using Velledex.CCS.Communication.Interfaces;

namespace FFHsiInterface.Hsi.Common
{
    /// <summary>
    /// This class extends the basic DeviceInformation by specific for FF fields.
    /// </summary>
    public class FFDeviceInformation : DeviceInformation
    {
        /// <summary>
        /// Also sets the inherited ManufacturerCode and DeviceTypeCode. Identification and
        /// BlockScanInstanceList stay null until someone assigns them, so readers must check them
        /// first.
        /// </summary>
        public FFDeviceInformation(uint manufacturerId, uint deviceType, byte address, bool sifConnection, uint ordinalNumber) {
            ManufacturerCode = manufacturerId;
            DeviceTypeCode = deviceType;
            Address = address;
            SifConnection = sifConnection;
            OrdinalNumber = ordinalNumber;
        }

        public FoundationIdentificationT Identification { get; set; }

        public List<FoundationBlockIdentificationT> BlockScanInstanceList { get; set; }

        public byte Address { get; set; }

        public bool SifConnection { get; set; }

        public uint OrdinalNumber { get; set; }
    }

    public class FoundationIdentificationT
    {
        public uint ManufactId;
        public ushort DevType;
        public ushort DevRev;
        public ushort ItkVer;
        public string HardwareRev;
        public string SoftwareRev;
        public uint CompatibilityRev;
        public byte CapabilityLev;
        public ushort SifItkVer;
        public ushort FdVer;
    }

    public class FoundationBlockIdentificationT
    {
        public string BlockTag;
        public uint DdItem;
        public ushort DirectoryPosition;
    }
}
