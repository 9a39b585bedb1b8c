/*
 * Holds the Hornet flash parameters and the per-device facts used to size and place a firmware
 * image. HornetDeviceConfig keeps timeouts, flash maker IDs, application sizes and image addresses
 * as constants. HornetDeviceInfo holds byte fields describing one device, and its properties use
 * m_SystemRomMfgId to choose between the Atmel values and the values shared by AMD, ST and Micron.
 * Any maker ID not listed falls back to the shared, larger values.
 */
using Velledex.CdbServices.CdbUpdateInterfaces;

namespace Velledex.CdbServices.CdbUpdateImplementation
{
    /// <summary>
    /// Timeouts are in milliseconds: 90000 to start a download and 65000 to finish one. The Atmel
    /// area is 896 × 1024 = 917504 bytes and the other is 1572864. The high and low image addresses
    /// are 1 MiB apart for Atmel and 2 MiB apart for the others.
    /// </summary>
    class HornetDeviceConfig
    {
        public const uint POLLING_TIMEOUT_MS = 5000;
        public const uint INIT_DOWNLOAD_TIMEOUT_MS = 90*1000;
        public const uint INSTALL_APP_TIMEOUT_MS = 5000;
        public const uint TERMINATE_DOWNLOAD_TIMEOUT_MS = 65*1000;

        public const byte FLASH_MFG_ATMEL = 0x1F;    // Atmel flash chip
        public const uint APPLICATION_SIZE_HORNET_ATMEL_FLASH = (512 + 128 + 256) * 1024;
                                                        //             896 kB special flash for Hornet
        public const uint HIGH_IMAGE_ADDRESS_HORNET_ATMEL_FLASH = 0x10110000;
        public const uint LOW_IMAGE_ADDRESS_HORNET_ATMEL_FLASH = 0x10010000;

        public const byte FLASH_MFG_ST = 0x20;       // ST flash chip
        public const byte FLASH_MFG_MICRON = 0x89;   // Micron flash chip
        public const byte FLASH_MFG_AMD = 0x01;      // AMD flash chip
        public const uint APPLICATION_SIZE_HORNET_NUMONYX_FLASH = 1536 * 1024;                //             1536 kB high   
        public const uint HIGH_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH = 0x10220000;
        public const uint LOW_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH = 0x10020000;
    }

    /// <summary>
    /// Properties read only m_SystemRomMfgId and m_SoftwareRevMajor; the other fields are plain
    /// storage.
    /// </summary>
    class HornetDeviceInfo
    {
        public byte m_DeviceAddress;
        public byte m_SoftwareRevMajor;
        public byte m_SoftwareRevMinor;
        public byte m_SystemRam;
        public byte m_OtherRam;
        public byte m_SytemRom;
        public byte m_SystemEProm;
        public byte m_SystemClock;
        public byte m_SystemBusWidth;
        public byte m_SystemRomMfgId;
        public byte m_SystemRomPartId1;
        public byte m_SystemRomPartId2;
        public byte m_SystemRoomPartId3;
        public byte m_SystemRomLockStatus;

        /// <summary>
        /// Atmel gives 917504 bytes. AMD, ST, Micron and unknown IDs give 1572864, so the explicit
        /// cases return the same value as the fallback.
        /// </summary>
        public uint SystemApplicationSize
        {
            get
            {
                switch (m_SystemRomMfgId)
                {
                    case HornetDeviceConfig.FLASH_MFG_ATMEL:
                        return HornetDeviceConfig.APPLICATION_SIZE_HORNET_ATMEL_FLASH;
                    case HornetDeviceConfig.FLASH_MFG_AMD:
                    case HornetDeviceConfig.FLASH_MFG_ST:
                    case HornetDeviceConfig.FLASH_MFG_MICRON:
                        return HornetDeviceConfig.APPLICATION_SIZE_HORNET_NUMONYX_FLASH;
                }
                return HornetDeviceConfig.APPLICATION_SIZE_HORNET_NUMONYX_FLASH;        //Default to larger size.
            }
        }

        /// <summary>
        /// The mapping matches SystemApplicationSize, so size and start address always come from
        /// the same flash family.
        /// </summary>
        public uint LowApplicationStartAddress
        {
            get
            {
                switch (m_SystemRomMfgId)
                {
                    case HornetDeviceConfig.FLASH_MFG_ATMEL:
                        return HornetDeviceConfig.LOW_IMAGE_ADDRESS_HORNET_ATMEL_FLASH;
                    case HornetDeviceConfig.FLASH_MFG_AMD:
                    case HornetDeviceConfig.FLASH_MFG_ST:
                    case HornetDeviceConfig.FLASH_MFG_MICRON:
                        return HornetDeviceConfig.LOW_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH;
                }
                return HornetDeviceConfig.LOW_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH;
            }
        }

        public uint HighApplicationStartAddress
        {
            get
            {
                switch (m_SystemRomMfgId)
                {
                    case HornetDeviceConfig.FLASH_MFG_ATMEL:
                        return HornetDeviceConfig.HIGH_IMAGE_ADDRESS_HORNET_ATMEL_FLASH;
                    case HornetDeviceConfig.FLASH_MFG_AMD:
                    case HornetDeviceConfig.FLASH_MFG_ST:
                    case HornetDeviceConfig.FLASH_MFG_MICRON:
                        return HornetDeviceConfig.HIGH_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH;
                }
                return HornetDeviceConfig.HIGH_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH; // Default to larger size image size
            }
        }

        /// <summary>
        /// True when the major revision is nonzero; a new object, whose fields are all zero,
        /// reports false, and so does a device reporting 0.x.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                if (m_SoftwareRevMajor != 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
