/*
 * Describes a detected PIC device by its device ID, processor ID and boot block software revision,
 * and derives its memory geometry from PicDeviceConfig. Every property switches on m_DeviceId, and
 * the one known ID returns that device's constants. Any other ID returns 0, or DS_PIC30_F for
 * Family, so a caller reading an unknown device gets zero sizes, addresses and page counts.
 */
using System;

namespace Velledex.CdbServices.CdbUpdateImplementation
{
    internal class PicDeviceInfo
    {
        /// <summary>
        /// These public fields are set by the caller. The properties below read m_DeviceId on every
        /// access, so changing it changes every derived value.
        /// </summary>
        public UInt16 m_DeviceId;
        public byte m_ProcessorId;
        public byte m_BblkSWRev;

        public uint ProgramMemStartAddress
        {
            get
            {
                switch(m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_PROGRAM_MEM_START_ADDRESS;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Divides the flash size by the page size using integer division. For example, 65536 /
        /// 1536 gives 42, so a trailing partial page is not counted. An unknown ID returns 0
        /// without dividing.
        /// </summary>
        public UInt16 NumProgramMemPages
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return (UInt16)(PicDeviceConfig.PIC33_FJ64_GP804_FLASH_SIZE / ProgramMemPageSize);
                    default:
                        return 0;
                }
            }
        } 
        /// <summary>
        /// Computes bytes per page at 3 bytes per instruction: 512 × 3 = 1536, which fits in a
        /// UInt16.
        /// </summary>
        public UInt16 ProgramMemPageSize
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return (UInt16)(NumInstProgramMemPage * 3);
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Gives 8 instructions per row × 64 rows = 512 instructions per page.
        /// </summary>
        public uint NumInstProgramMemPage
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_NUM_INSTRUCTION_ROW * PicDeviceConfig.PIC33_NUM_ROW_PROGRAM_MEM_PAGE;
                    default:
                        return 0;
                }
            }
        } 
        public byte PicInstSizeByte
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return 3;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Returns 2 for the known device, matching PIC33_INSTRUCTION_SIZE_WORDS, alongside the 3
        /// given by PicInstSizeByte.
        /// </summary>
        public uint PicInstSizeWords
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return 2;
                    default:
                        return 0;
                }
            }
        }

        public uint ConfigMemStartAddress
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_CONFIG_MEM_START_ADDRESS;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Together with ConfigWordSize this gives 8 words of 3 bytes, 24 bytes in all, starting at
        /// ConfigMemStartAddress.
        /// </summary>
        public UInt16 NumConfigWords
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_NUM_CONFIG_WORDS;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// A configuration word takes one instruction's width, 3 bytes.
        /// </summary>
        public UInt16 ConfigWordSize
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_INSTRUCTION_SIZE_BYTES;
                    default:
                        return 0;
                }
            }
        } 
        public UInt16 NumInstConfigPage
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_NUM_INSTRUCTION_CONFIG_WORD;
                    default:
                        return 0;
                }
            }
        } 
        /// <summary>
        /// Unknown device IDs fall back to DS_PIC30_F instead of a zero value like the other
        /// properties.
        /// </summary>
        public PicFamily Family
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicFamily.DS_PIC33_F;
                    default:
                        return PicFamily.DS_PIC30_F;
                }
            }
        }
    }
}
