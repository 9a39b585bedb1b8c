/*
 * Holds the fixed timeouts and memory-layout constants for the single supported PIC device, which
 * PicDeviceInfo uses to size program and configuration memory.
 */
namespace Velledex.CdbServices.CdbUpdateImplementation
{
    internal class PicDeviceConfig
    {
        #region Hard Code parameters
        public const uint READ_ID_TIMEOUT_MS = 5000u;
        public const uint READ_PAGE_MEM_TIMEOUT_MS = 3000u;
        public const uint WRITE_PAGE_MEM_TIMEOUT_MS = 3000u;
        public const uint WRITE_CONFIG_MEM_TIMEOUT_MS = 3000u;
        #endregion Hard Code parameters
        #region PIC33-FJ64-GP804
        public const ushort PIC33_FJ64_GP804_DEVICE_ID = 0x061F;
        public const byte PIC33_FJ64_GP804_PROCESSOR_ID = 0x03;
        /// <summary>
        /// 64 &lt;&lt; 10 is 65536 bytes.
        /// </summary>
        public const uint PIC33_FJ64_GP804_FLASH_SIZE = 64u << 10;
        public const uint PIC33_PROGRAM_MEM_START_ADDRESS = 0x000000;
        /// <summary>
        /// Program memory is laid out in rows of 8 instructions with 64 rows to a page, so one page
        /// holds 512 instructions.
        /// </summary>
        public const byte PIC33_NUM_INSTRUCTION_ROW = 8;
        public const byte PIC33_NUM_ROW_PROGRAM_MEM_PAGE = 64;
        public const byte PIC33_INSTRUCTION_SIZE_BYTES = 3;
        public const byte PIC33_INSTRUCTION_SIZE_WORDS = 2;

        public const uint PIC33_CONFIG_MEM_START_ADDRESS = 0xF80000;
        public const ushort PIC33_NUM_INSTRUCTION_CONFIG_WORD = 1;
        public const ushort PIC33_NUM_CONFIG_WORDS = 8;

        #endregion PIC33-FJ64-GP804
    }
}
