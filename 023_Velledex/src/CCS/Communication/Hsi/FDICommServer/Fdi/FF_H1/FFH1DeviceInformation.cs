using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.FF_H1
{
    public class FFH1DeviceInformation : DeviceInformation
    {
        /// <summary>
        /// This class is a mutable bag of public fields. Unset string fields are null and numeric
        /// fields are zero.
        /// </summary>
        public class FoundationIdentificationT
        {
            //! ManufacturerID of the Device from resource block
            public UInt32 ManufactId;
            //! Device type from resource block
            public UInt16 DevType;
            //! Device revision of the device from resource block
            public UInt16 DevRev;
            //! ITK version of the device from resource block
            public UInt16 ItkVer;
            //! Hardware revision of the device from resource block
            public string HardwareRev;
            //! Software revision of the device from resource block
            public string SoftwareRev;
            //! Compatibility revision of the device from resource block
            public UInt32 CompatibilityRev;
            //! Device capability levels from resource block
            public byte CapabilityLev;
            //! SIF compatible ITK version of the device from resource block
            public UInt16 SifItkVer;
            //! Revision of the formal description supported by the device from resource block
            public UInt16 FdVer;
        };

        public class FoundationBlockIdentificationT
        {
            //! Tag value of a block
            public string BlockTag;
            //! Offset in the block directory for a block.
            public UInt32 DdItem;
            //! Position of the Block Directory in the Device
            public UInt16 DirectoryPosition;
        };

        /// <summary>
        /// This holds the resource-block identity as one shared object. Assigning it elsewhere
        /// shares the instance, so editing its fields affects every holder.
        /// </summary>
        private FoundationIdentificationT identification;
        private List<FoundationBlockIdentificationT> blockScanInstanceList;
        private byte address;
        private bool sifConnection;
        private UInt32 ordinalNumber;
        /// <summary>
        /// This is a separate 32-bit value, kept apart from Identification.DevRev, which is 16
        /// bits. The two are never synchronised.
        /// </summary>
        private UInt32 deviceRevision;
        private string devTag;
        private string deviceId;

        public FoundationIdentificationT Identification
        {
            get { return identification; }
            set { identification = value; }
        }

        /// <summary>
        /// The setter keeps the caller's list instance rather than a copy. Changes the caller makes
        /// to that list afterwards show up here.
        /// </summary>
        public List<FoundationBlockIdentificationT> BlockScanInstanceList
        {
            get { return blockScanInstanceList; }
            set { blockScanInstanceList = value; }
        }

        public byte Address
        {
            get { return address; }
            set { address = value; }
        }

        public bool SifConnection
        {
            get { return sifConnection; }
            set { sifConnection = value; }
        }

        public UInt32 OrdinalNumber
        {
            get { return ordinalNumber; }
            set { ordinalNumber = value; }
        }

        public UInt32 DeviceRevision
        {
            get { return deviceRevision; }
            set { deviceRevision = value; }
        }

        public string DevTag
        {
            get { return devTag; }
            set { devTag = value; }
        }

        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }

        /// <summary>
        /// The constructor never sets Identification or BlockScanInstanceList, so both stay null
        /// until assigned. Callers must check for null before reading them.
        /// </summary>
        public FFH1DeviceInformation(UInt32 manufacturerId, UInt32 deviceType, byte address, bool sifConnection, UInt32 ordinalNumber, UInt32 deviceRevision, string devTag, string deviceId)
        {
            // The manufacturer ID and device type are stored in inherited members, not in fields
            // of this class. A later change to Identification.ManufactId or DevType does not
            // update them.
            this.ManufacturerCode = manufacturerId;
            this.DeviceTypeCode = deviceType;
            this.Address = address;
            this.SifConnection = sifConnection;
            this.OrdinalNumber = ordinalNumber;
            this.DeviceRevision = deviceRevision;
            this.DevTag = devTag;
            this.DeviceId = deviceId;
        }
    }
}
