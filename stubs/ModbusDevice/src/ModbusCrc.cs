// Part of the simulated Modbus devices (stand-in): the RTU CRC-16 the device checks and appends.
namespace ModbusDevice
{
    public static class ModbusCrc
    {
        /// <summary>
        /// CRC-16/MODBUS of count bytes from offset; the low byte goes on the line first.
        /// </summary>
        public static ushort Compute(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
