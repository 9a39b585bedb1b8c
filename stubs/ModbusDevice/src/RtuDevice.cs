// Stand-in for Modbus RTU field devices on one serial line: reads the requests the master sends,
// checks their CRC, lets the addressed ModbusSlave compute the answer and sends it back with CRC.
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading;

namespace ModbusDevice
{
    /// <summary>
    /// Simulated RTU slaves on a serial line. new RtuDevice() makes its own pty pair and links
    /// "Com&lt;ComPort&gt;" in the working folder for the master. Frames with a bad CRC and frames
    /// for addresses not added are ignored, as on a real bus; address 0 (broadcast) is carried out by all without answer.
    /// A test creates the device before opening "Com&lt;n&gt;" (see PtyPair.MapSetSignal). Test
    /// projects that load the RTU driver need xunit's shadowCopy off (xunit.runner.json), so Mono
    /// finds libkernel32.so beside the driver.
    /// </summary>
    public sealed class RtuDevice : IDisposable
    {
        private readonly PtyPair _pty;
        private readonly SerialPort _port;
        private readonly Thread _thread;
        private volatile bool _running = true;
        private readonly byte[] _buffer = new byte[512];
        private int _count;

        /// <param name="comPort">n of "Com&lt;n&gt;"; 0 picks a free number</param>
        public RtuDevice(byte comPort = 0)
        {
            _pty = new PtyPair(comPort);
            _port = new SerialPort(_pty.DevicePath);
            try
            {
                _port.Open();
            }
            catch
            {
                _pty.Dispose();
                throw;
            }
            _thread = new Thread(Run) { IsBackground = true, Name = "RtuDevice " + _port.PortName };
            _thread.Start();
        }

        /// <summary>n of the "Com&lt;n&gt;" link the master opens.</summary>
        public byte ComPort => _pty.ComPort;

        /// <summary>Slaves on this line by address.</summary>
        public ConcurrentDictionary<byte, ModbusSlave> Slaves { get; } = new ConcurrentDictionary<byte, ModbusSlave>();

        /// <summary>When set, answers go out with a wrong CRC (a disturbed line).</summary>
        public bool CorruptCrc { get; set; }

        public ModbusSlave Add(byte address, ModbusSlave slave = null)
        {
            slave = slave ?? new ModbusSlave();
            Slaves[address] = slave;
            return slave;
        }

        private void Run()
        {
            DateTime lastByte = DateTime.UtcNow;
            while (_running)
            {
                try
                {
                    int available = _port.BytesToRead;
                    if (available > 0)
                    {
                        if (_count + available > _buffer.Length)
                        {
                            _count = 0;
                        }
                        _count += _port.Read(_buffer, _count, Math.Min(available, _buffer.Length - _count));
                        lastByte = DateTime.UtcNow;
                        while (TryTakeFrame())
                        {
                        }
                    }
                    else
                    {
                        // An incomplete frame followed by silence is dropped (RTU frames end
                        // with a gap on the line).
                        if (_count > 0 && (DateTime.UtcNow - lastByte).TotalMilliseconds > 100)
                        {
                            _count = 0;
                        }
                        Thread.Sleep(2);
                    }
                }
                catch (Exception) when (!_running)
                {
                    break;
                }
                catch (TimeoutException)
                {
                }
            }
        }

        /// <summary>
        /// Length of the request frame in the buffer (address, PDU, CRC), from its function code;
        /// 0 while more bytes are needed to know.
        /// </summary>
        private int RequestLength()
        {
            if (_count < 2)
            {
                return 0;
            }
            switch (_buffer[1])
            {
                case 0x01: case 0x02: case 0x03: case 0x04: case 0x05: case 0x06:
                    return 8;
                case 0x0F: case 0x10:
                    return _count < 7 ? 0 : 9 + _buffer[6];
                case 0x2B:
                    return 7;
                default:
                    // Unknown function: the whole burst is taken as one frame.
                    return _count;
            }
        }

        private bool TryTakeFrame()
        {
            int length = RequestLength();
            if (length == 0 || _count < length)
            {
                return false;
            }

            byte[] frame = new byte[length];
            Array.Copy(_buffer, frame, length);
            Array.Copy(_buffer, length, _buffer, 0, _count - length);
            _count -= length;

            ushort crc = ModbusCrc.Compute(frame, 0, length - 2);
            if (length < 4 || frame[length - 2] != (byte)crc || frame[length - 1] != (byte)(crc >> 8))
            {
                // Bad CRC: ignored, and whatever followed it in the buffer too.
                _count = 0;
                return false;
            }

            byte address = frame[0];
            byte[] pdu = new byte[length - 3];
            Array.Copy(frame, 1, pdu, 0, pdu.Length);
            if (address == 0)
            {
                foreach (var slave in Slaves.Values)
                {
                    slave.Process(pdu);
                }
                return true;
            }
            if (!Slaves.TryGetValue(address, out var addressed))
            {
                return true;
            }

            byte[] answer = addressed.Process(pdu);
            if (answer != null)
            {
                byte[] response = new byte[answer.Length + 3];
                response[0] = address;
                Array.Copy(answer, 0, response, 1, answer.Length);
                ushort answerCrc = ModbusCrc.Compute(response, 0, answer.Length + 1);
                if (CorruptCrc)
                {
                    answerCrc ^= 0xFFFF;
                }
                response[answer.Length + 1] = (byte)answerCrc;
                response[answer.Length + 2] = (byte)(answerCrc >> 8);
                _port.Write(response, 0, response.Length);
            }
            return true;
        }

        public void Dispose()
        {
            _running = false;
            _thread.Join(2000);
            try
            {
                _port.Close();
            }
            catch (Exception)
            {
            }
            _pty.Dispose();
        }
    }
}
