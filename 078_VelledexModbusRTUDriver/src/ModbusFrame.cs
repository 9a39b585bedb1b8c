using System;

namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// Modbus RTU frame: the request layout of uModbus.TCPDriver.ModbusFrame (slave address,
    /// function code, body) followed by the two CRC bytes the serial line needs. The serial master
    /// sends the request bytes as they are, so the CRC is added here.
    /// </summary>
    public class ModbusFrame : uModbus.TCPDriver.ModbusFrame
    {
        /// <summary>
        /// Method to get byte array representation of request, CRC included
        /// </summary>
        /// <returns>byte array representation</returns>
        public override byte[] GetRequest()
        {
            byte[] frame = base.GetRequest();
            int crc = ModbusCrcHelper.GetCrcData(frame, 0, frame.Length);

            byte[] request = new byte[frame.Length + 2];
            Array.Copy(frame, request, frame.Length);
            request[frame.Length] = (byte)(crc >> 8);
            request[frame.Length + 1] = (byte)(crc & 0xFF);
            return request;
        }
    }
}
