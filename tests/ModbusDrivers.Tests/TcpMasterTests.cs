/*
 * Runs ModbusTcpChannelMaster end to end against an in-process simulated server. Each test builds
 * a TcpDevice with one slave and connects the master to the device's loopback port. It then sends
 * request frames through Transfer and checks the raw reply bytes, the status codes and the slave's
 * registers. Every transfer names the connection id that Connect returned, except the test that
 * sends on an id with no connection. xUnit creates a new instance per test, so each test gets its
 * own server and master, which Dispose tears down.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ModbusDevice;
using uModbus.TCPDriver;
using uModbus.TCPDriver.Core;
using Xunit;

namespace ModbusDrivers.Tests
{
    /// <summary>
    /// ModbusTcpChannelMaster against a simulated Modbus TCP server on 127.0.0.1.
    /// </summary>
    public class TcpMasterTests : IDisposable
    {
        /// <summary>
        /// Simulated server; its Port is the one the master connects to.
        /// </summary>
        private readonly TcpDevice _device = new TcpDevice();
        private readonly ModbusSlave _slave;
        private readonly ModbusTcpChannelMaster _master = new ModbusTcpChannelMaster();

        public TcpMasterTests()
        {
            // Slave at unit address 1, the address every frame below uses; the tests read its
            // registers, identification and request count back.
            _slave = _device.Add(1);
        }

        public void Dispose()
        {
            // The master is closed before the server it talks to, so its connections end before
            // the listening side goes away.
            _master.Dispose();
            _device.Dispose();
        }

        private Guid Connect(int requestTimeout = 2000, int retries = 2)
        {
            // Only the request timeout and the retry count vary between tests; the other arguments
            // are passed as they stand. The out id must be named by every later Transfer and
            // Disconnect.
            Assert.True(_master.Connect("127.0.0.1", _device.Port, true, 2000, requestTimeout, retries, 0, out Guid commId));
            return commId;
        }

        private ModbusResponse Transfer(Guid commId, ModbusFrame frame)
        {
            // Transfer returns at once with an operation. Each call gets a new Guid of its own,
            // while commId picks the connection, and GetRequest turns the frame into request
            // bytes.
            var operation = (AsyncOperation<ModbusResponse>)_master.Transfer(Guid.NewGuid(), commId, frame.GetRequest());
            // Waits at most 10 s, so a hung transfer fails the test instead of blocking it; Result
            // is read only after the handle is set.
            Assert.True(operation.AsyncWaitHandle.WaitOne(10000));
            return operation.Result;
        }

        [Fact]
        public void ConnectTransfersReadAndWrite()
        {
            // Register 5 is seeded before connecting, so the expected reply is known.
            _slave.HoldingRegisters[5] = 0x0102;
            Guid commId = Connect();

            var read = Transfer(commId, new ModbusFrame { SlaveAddress = 1, FunctionCode = ModbusFunctionCodes.READ_HOLDING_REGISTERS, ReadAddress = 5, ReadCount = 1 });
            Assert.Equal(0, read.StatusCode);
            // The reply is unit id, function 3, byte count 2, then the register high byte first:
            // 0x0102 comes back as 0x01, 0x02.
            Assert.Equal(new byte[] { 1, 0x03, 2, 0x01, 0x02 }, read.Data);

            var write = Transfer(commId, new ModbusFrame { SlaveAddress = 1, FunctionCode = ModbusFunctionCodes.WRITE_MULTIPLE_REGISTERS, WriteAddress = 30, WriteCount = 2, RequestData = new byte[] { 0, 7, 0x10, 0x20 } });
            Assert.Equal(0, write.StatusCode);
            // A write-multiple reply echoes unit, function 0x10, start address 30 and count 2,
            // each as two bytes, high byte first.
            Assert.Equal(new byte[] { 1, 0x10, 0, 30, 0, 2 }, write.Data);
            // The four request bytes land as two big-endian registers: 0x00,0x07 gives 7 and
            // 0x10,0x20 gives 0x1020.
            Assert.Equal(new ushort[] { 7, 0x1020 }, new[] { _slave.HoldingRegisters[30], _slave.HoldingRegisters[31] });

            Assert.True(_master.Disconnect(commId));
        }

        [Fact]
        public void ReadDeviceIdentificationReturnsObjects()
        {
            Guid commId = Connect();

            var response = Transfer(commId, new ModbusFrame { SlaveAddress = 1, FunctionCode = ModbusFunctionCodes.READ_IDENTIFICATION_DATA, SubFunction = 0x0E, ReadAddress = 0x0100 });

            Assert.Equal(0, response.StatusCode);
            // The reply echoes unit, function 0x2B, MEI type 0x0E and read code 1.
            Assert.Equal(new byte[] { 1, 0x2B, 0x0E, 0x01 }, response.Data.Prefix(4));
            // The object text is looked for anywhere in the reply, so the check does not depend on
            // the order or length bytes of the objects.
            Assert.Contains(_slave.Identification[1], System.Text.Encoding.ASCII.GetString(response.Data));

            // Individual access: the reply's object list starts at the id asked for.
            var single = Transfer(commId, new ModbusFrame { SlaveAddress = 1, FunctionCode = ModbusFunctionCodes.READ_IDENTIFICATION_DATA, SubFunction = 0x0E, ReadAddress = 0x0401 });
            // The individual request must still return object 1's text.
            Assert.Equal(0, single.StatusCode);
            Assert.Contains(_slave.Identification[1], System.Text.Encoding.ASCII.GetString(single.Data));
        }

        [Fact]
        public void ExceptionReplyGivesItsCode()
        {
            Guid commId = Connect();

            // Coil 5000 lies outside the slave's coils, so it answers with an exception and does
            // not write.
            var response = Transfer(commId, new ModbusFrame { SlaveAddress = 1, FunctionCode = ModbusFunctionCodes.WRITE_SINGLE_COIL, WriteAddress = 5000, RequestData = new byte[] { 0xFF } });

            Assert.Equal(ModbusSlave.IllegalDataAddress, response.StatusCode);
            // The exception reply sets the top bit of the function code (0x05 becomes 0x85) and
            // carries code 0x02, which the driver passes out as StatusCode.
            Assert.Equal(new byte[] { 1, 0x85, 0x02 }, response.Data);
        }

        [Fact]
        public void SilentDeviceTimesOutAfterRetries()
        {
            // The silent slave counts requests but never answers.
            _slave.Silent = true;
            // A short 150 ms request timeout keeps the test quick.
            Guid commId = Connect(requestTimeout: 150, retries: 3);

            var response = Transfer(commId, new ModbusFrame { SlaveAddress = 1, FunctionCode = ModbusFunctionCodes.READ_COILS, ReadAddress = 0, ReadCount = 8 });

            Assert.Equal(13, response.StatusCode); // BadTimeout
            Assert.Null(response.Data);
            // The slave may record the last request after the master has given up, so the count is
            // polled for up to 5 s. Exactly 3 shows that retries counts every send, not extra
            // sends after the first.
            System.Threading.SpinWait.SpinUntil(() => _slave.RequestCount >= 3, 5000);
            Assert.Equal(3, _slave.RequestCount);
        }

        [Fact]
        public void TransferOnUnknownConnectionFails()
        {
            // No connection was opened with this id.
            var operation = (AsyncOperation<ModbusResponse>)_master.Transfer(Guid.NewGuid(), Guid.NewGuid(), new ModbusFrame { SlaveAddress = 1, FunctionCode = 3, ReadCount = 1 }.GetRequest());

            Assert.True(operation.AsyncWaitHandle.WaitOne(5000));
            // The failure comes back through the operation, not as an exception.
            Assert.Equal(12, operation.Result.StatusCode); // BadCommunicationError
            Assert.Null(operation.Result.Data);
        }

        [Fact]
        public void ConnectToClosedPortFails()
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Once the port is read and the listener stopped, nothing listens there.
            listener.Stop();

            // Connect throws here and does not return false; any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => _master.Connect("127.0.0.1", port, true, 2000, 500, 1, 0, out _));
        }
    }
}
