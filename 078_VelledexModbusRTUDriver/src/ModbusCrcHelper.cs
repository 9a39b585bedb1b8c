using System;

namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// Modbus RTU CRC-16 (polynomial 0xA001 reflected, start value 0xFFFF).
    /// </summary>
    public static class ModbusCrcHelper
    {
        /// <summary>
        /// Computes the CRC of length bytes of data from offset. The value is returned in the order
        /// the two check bytes travel on the line (low CRC byte first), read first-byte-high, so it
        /// equals the check bytes of a received frame combined high-first, and a frame is sent with
        /// (crc &gt;&gt; 8) followed by (crc &amp; 0xFF). Example: 01 03 00 00 00 01 gives 0x840A.
        /// </summary>
        public static int GetCrcData(byte[] data, int offset, int length)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            int crc = 0xFFFF;
            for (int i = offset; i < offset + length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x0001) != 0)
                    {
                        crc = (crc >> 1) ^ 0xA001;
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
            }

            return ((crc & 0xFF) << 8) | (crc >> 8);
        }
    }
}
