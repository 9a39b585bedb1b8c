// Stand-in for a Modbus field device: the register/coil memory of one slave and the answers it
// computes for each request PDU (function code + data), shared by the RTU and TCP transports.
using System;
using System.Collections.Generic;
using System.Text;

namespace ModbusDevice
{
    /// <summary>
    /// One simulated Modbus slave. Holds coils, discrete inputs, holding and input registers in
    /// memory and answers read/write coils and registers (1-6, 15, 16) and read device
    /// identification (0x2B/0x0E). Addresses outside the memory give exception 02, other function
    /// codes exception 01, bad quantities exception 03.
    /// </summary>
    public class ModbusSlave
    {
        public const byte IllegalFunction = 0x01;
        public const byte IllegalDataAddress = 0x02;
        public const byte IllegalDataValue = 0x03;

        private readonly object _lock = new object();

        public ModbusSlave(int size = 1000)
        {
            Coils = new bool[size];
            DiscreteInputs = new bool[size];
            HoldingRegisters = new ushort[size];
            InputRegisters = new ushort[size];
            // Basic identification objects: 0 vendor name, 1 product code, 2 major/minor revision.
            Identification = new Dictionary<byte, string>
            {
                { 0, "Velledex Sim" },
                { 1, "SIM-MB" },
                { 2, "2" }
            };
        }

        public bool[] Coils { get; }
        public bool[] DiscreteInputs { get; }
        public ushort[] HoldingRegisters { get; }
        public ushort[] InputRegisters { get; }
        public Dictionary<byte, string> Identification { get; }

        /// <summary>
        /// Number of request PDUs this slave was addressed with.
        /// </summary>
        public int RequestCount { get; private set; }

        /// <summary>
        /// When set, requests are counted but not answered (a device that went quiet).
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// Answers one request PDU; null when the slave stays silent.
        /// </summary>
        public byte[] Process(byte[] pdu)
        {
            lock (_lock)
            {
                RequestCount++;
                if (Silent || pdu == null || pdu.Length == 0)
                {
                    return null;
                }

                byte function = pdu[0];
                try
                {
                    switch (function)
                    {
                        case 0x01: return ReadBits(function, pdu, Coils);
                        case 0x02: return ReadBits(function, pdu, DiscreteInputs);
                        case 0x03: return ReadRegisters(function, pdu, HoldingRegisters);
                        case 0x04: return ReadRegisters(function, pdu, InputRegisters);
                        case 0x05: return WriteSingleCoil(pdu);
                        case 0x06: return WriteSingleRegister(pdu);
                        case 0x0F: return WriteMultipleCoils(pdu);
                        case 0x10: return WriteMultipleRegisters(pdu);
                        case 0x2B: return ReadDeviceIdentification(pdu);
                        default: return Exception(function, IllegalFunction);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    // Request shorter than its function needs.
                    return Exception(function, IllegalDataValue);
                }
            }
        }

        private static ushort Word(byte[] pdu, int index)
        {
            return (ushort)((pdu[index] << 8) | pdu[index + 1]);
        }

        private static byte[] Exception(byte function, byte code)
        {
            return new[] { (byte)(function | 0x80), code };
        }

        private static bool InRange(int address, int count, int size)
        {
            return address + count <= size;
        }

        private byte[] ReadBits(byte function, byte[] pdu, bool[] bits)
        {
            int address = Word(pdu, 1), count = Word(pdu, 3);
            if (count < 1 || count > 2000)
            {
                return Exception(function, IllegalDataValue);
            }
            if (!InRange(address, count, bits.Length))
            {
                return Exception(function, IllegalDataAddress);
            }
            int byteCount = (count + 7) / 8;
            byte[] response = new byte[2 + byteCount];
            response[0] = function;
            response[1] = (byte)byteCount;
            for (int i = 0; i < count; i++)
            {
                if (bits[address + i])
                {
                    response[2 + i / 8] |= (byte)(1 << (i % 8));
                }
            }
            return response;
        }

        private byte[] ReadRegisters(byte function, byte[] pdu, ushort[] registers)
        {
            int address = Word(pdu, 1), count = Word(pdu, 3);
            if (count < 1 || count > 125)
            {
                return Exception(function, IllegalDataValue);
            }
            if (!InRange(address, count, registers.Length))
            {
                return Exception(function, IllegalDataAddress);
            }
            byte[] response = new byte[2 + 2 * count];
            response[0] = function;
            response[1] = (byte)(2 * count);
            for (int i = 0; i < count; i++)
            {
                response[2 + 2 * i] = (byte)(registers[address + i] >> 8);
                response[3 + 2 * i] = (byte)registers[address + i];
            }
            return response;
        }

        private byte[] WriteSingleCoil(byte[] pdu)
        {
            int address = Word(pdu, 1), value = Word(pdu, 3);
            if (value != 0xFF00 && value != 0x0000)
            {
                return Exception(0x05, IllegalDataValue);
            }
            if (!InRange(address, 1, Coils.Length))
            {
                return Exception(0x05, IllegalDataAddress);
            }
            Coils[address] = value == 0xFF00;
            return Echo(pdu, 5);
        }

        private byte[] WriteSingleRegister(byte[] pdu)
        {
            int address = Word(pdu, 1);
            if (!InRange(address, 1, HoldingRegisters.Length))
            {
                return Exception(0x06, IllegalDataAddress);
            }
            HoldingRegisters[address] = Word(pdu, 3);
            return Echo(pdu, 5);
        }

        private byte[] WriteMultipleCoils(byte[] pdu)
        {
            int address = Word(pdu, 1), count = Word(pdu, 3), byteCount = pdu[5];
            if (count < 1 || count > 1968 || byteCount != (count + 7) / 8)
            {
                return Exception(0x0F, IllegalDataValue);
            }
            if (!InRange(address, count, Coils.Length))
            {
                return Exception(0x0F, IllegalDataAddress);
            }
            for (int i = 0; i < count; i++)
            {
                Coils[address + i] = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
            }
            return Echo(pdu, 5);
        }

        private byte[] WriteMultipleRegisters(byte[] pdu)
        {
            int address = Word(pdu, 1), count = Word(pdu, 3), byteCount = pdu[5];
            if (count < 1 || count > 123 || byteCount != 2 * count)
            {
                return Exception(0x10, IllegalDataValue);
            }
            if (!InRange(address, count, HoldingRegisters.Length))
            {
                return Exception(0x10, IllegalDataAddress);
            }
            for (int i = 0; i < count; i++)
            {
                HoldingRegisters[address + i] = Word(pdu, 6 + 2 * i);
            }
            return Echo(pdu, 5);
        }

        private static byte[] Echo(byte[] pdu, int length)
        {
            byte[] response = new byte[length];
            Array.Copy(pdu, response, length);
            return response;
        }

        /// <summary>
        /// MEI 0x0E. Stream access (codes 1-3) returns the objects of the category from object 0
        /// in one frame (this device has only basic objects, so every stream is 0, 1, 2); code 4
        /// returns the one object asked for; an unknown object there gives exception 02.
        /// </summary>
        private byte[] ReadDeviceIdentification(byte[] pdu)
        {
            byte meiType = pdu[1], code = pdu[2], objectId = pdu[3];
            if (meiType != 0x0E || code < 1 || code > 4)
            {
                return Exception(0x2B, IllegalDataValue);
            }

            var objects = new List<KeyValuePair<byte, string>>();
            if (code == 4)
            {
                if (!Identification.ContainsKey(objectId))
                {
                    return Exception(0x2B, IllegalDataAddress);
                }
                objects.Add(new KeyValuePair<byte, string>(objectId, Identification[objectId]));
            }
            else
            {
                // Stream access here always starts at object 0 and ignores the object id in the
                // request. Under the Modbus specification, a server starts at the requested object
                // and restarts at 0 only when that object is unknown.
                for (byte id = 0; Identification.ContainsKey(id); id++)
                {
                    objects.Add(new KeyValuePair<byte, string>(id, Identification[id]));
                }
            }

            var response = new List<byte> { 0x2B, 0x0E, code, 0x81, 0x00, 0x00, (byte)objects.Count };
            foreach (var item in objects)
            {
                byte[] value = Encoding.ASCII.GetBytes(item.Value);
                response.Add(item.Key);
                response.Add((byte)value.Length);
                response.AddRange(value);
            }
            return response.ToArray();
        }
    }
}
