/*
 * Runs ModbusSerialChannelMaster against one simulated RTU slave at address 7. Requests come from
 * ModbusFrame.GetRequest. Transfer returns an AsyncOperation that completes later, and the tests
 * wait on its handle before reading Result. Replies carry the full RTU frame with its CRC, which
 * AssertCrc checks. Further tests cover exception replies, retries after silence or a bad CRC,
 * cancelling a queued request and closing with requests still pending.
 */
using System;
using System.IO.Ports;
using ModbusDevice;
using Velledex.ModbusRTU.Driver;
using Velledex.ModbusRTU.Driver.Core;
using Xunit;

namespace ModbusDrivers.Tests
{
    /// <summary>
    /// ModbusSerialChannelMaster against a simulated RTU slave on a pty pair ("Com&lt;n&gt;" in the
    /// working folder), with requests built by the RTU ModbusFrame as the comm manager builds them.
    /// </summary>
    public class RtuMasterTests : IDisposable
    {
        private readonly ModbusSerialChannelMaster _master = new ModbusSerialChannelMaster();
        private readonly RtuDevice _line = new RtuDevice();
        private readonly ModbusSlave _slave;

        public RtuMasterTests()
        {
            _slave = _line.Add(7);
        }

        public void Dispose()
        {
            _master.Dispose();
            _line.Dispose();
        }

        private void Open(int responseTimeout = 2000, int retryCount = 2)
        {
            // The defaults give a 2000 ms reply timeout and a retry count of 2; the failure tests
            // set a shorter timeout and their own count.
            Assert.True(_master.Open(_line.ComPort, 19200, Parity.None, StopBits.One, responseTimeout, retryCount));
        }

        private ModbusResponse Transfer(ModbusFrame frame)
        {
            // Each request gets a fresh Guid, the id CancelTransfer takes. The cast exposes
            // Result, and the 10 s wait fails a hung transfer instead of blocking the test.
            var operation = (AsyncOperation<ModbusResponse>)_master.Transfer(Guid.NewGuid(), frame.GetRequest());
            Assert.True(operation.AsyncWaitHandle.WaitOne(10000));
            return operation.Result;
        }

        private static void AssertCrc(byte[] frame)
        {
            // Modbus RTU appends the CRC-16 of all preceding bytes, low byte first, so the last
            // two bytes must equal the computed value split that way.
            ushort crc = ModbusCrc.Compute(frame, 0, frame.Length - 2);
            Assert.Equal((byte)crc, frame[frame.Length - 2]);
            Assert.Equal((byte)(crc >> 8), frame[frame.Length - 1]);
        }

        [Fact]
        public void OpenTransfersReadAndWrite()
        {
            _slave.HoldingRegisters[10] = 0x1234;
            _slave.HoldingRegisters[11] = 0xABCD;
            Open();

            var read = Transfer(new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x03, ReadAddress = 10, ReadCount = 2 });
            Assert.Equal(0, read.StatusCode);
            // The reply holds slave 7, function 3, byte count 4 for two registers, then 12 34 AB
            // CD; the two CRC bytes make the frame 9 bytes long.
            Assert.Equal(new byte[] { 7, 0x03, 4, 0x12, 0x34, 0xAB, 0xCD }, read.Data.Prefix(7));
            Assert.Equal(9, read.Data.Length);
            AssertCrc(read.Data);

            // The reply echoes slave 7, function 6, register 0x0014 and the value 0x0BB8, and the
            // slave then holds 3000.
            var write = Transfer(new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x06, WriteAddress = 20, RequestData = new byte[] { 0x0B, 0xB8 } });
            Assert.Equal(0, write.StatusCode);
            Assert.Equal(new byte[] { 7, 0x06, 0, 20, 0x0B, 0xB8 }, write.Data.Prefix(6));
            Assert.Equal((ushort)3000, _slave.HoldingRegisters[20]);
        }

        [Fact]
        public void ReadDeviceIdentificationReturnsObjects()
        {
            Open();

            // Function 0x2B with MEI type 0x0E reads device identification. The reply's fourth
            // byte, 0x01, matches the high byte of ReadAddress 0x0100.
            var response = Transfer(new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x2B, SubFunction = 0x0E, ReadAddress = 0x0100 });

            Assert.Equal(0, response.StatusCode);
            Assert.Equal(new byte[] { 7, 0x2B, 0x0E, 0x01 }, response.Data.Prefix(4));
            string text = System.Text.Encoding.ASCII.GetString(response.Data);
            Assert.Contains(_slave.Identification[0], text);
            Assert.Contains(_slave.Identification[2], text);

            // Individual access: the reply's object list starts at the id asked for.
            var single = Transfer(new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x2B, SubFunction = 0x0E, ReadAddress = 0x0401 });
            Assert.Equal(0, single.StatusCode);
            Assert.Contains(_slave.Identification[1], System.Text.Encoding.ASCII.GetString(single.Data));
        }

        [Fact]
        public void ExceptionReplyGivesItsCode()
        {
            Open();

            // Register 999 onward is outside the simulator, so it answers with function 0x83,
            // which is 0x03 with the exception bit set, and exception code 2. The master returns
            // that code as StatusCode together with the raw frame.
            var response = Transfer(new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x03, ReadAddress = 999, ReadCount = 5 });

            Assert.Equal(ModbusSlave.IllegalDataAddress, response.StatusCode);
            Assert.Equal(new byte[] { 7, 0x83, 0x02 }, response.Data.Prefix(3));
            AssertCrc(response.Data);
        }

        [Theory]
        [InlineData(false)] // no answer: the timer expires
        [InlineData(true)]  // answer with a wrong CRC: the frame is refused
        public void NoValidAnswerIsRetriedThenFails(bool corruptCrc)
        {
            if (corruptCrc)
            {
                _line.CorruptCrc = true;
            }
            else
            {
                _slave.Silent = true;
            }
            Open(responseTimeout: 150, retryCount: 3);

            var response = Transfer(new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x03, ReadAddress = 0, ReadCount = 1 });

            // After the last try the master reports -1 with no data.
            Assert.Equal(-1, response.StatusCode);
            Assert.Null(response.Data);
            // A request starts with retry count 1, so retryCount 3 sends it three times (the last
            // one may reach the device thread just after the master gave up).
            System.Threading.SpinWait.SpinUntil(() => _slave.RequestCount >= 3, 5000);
            Assert.Equal(3, _slave.RequestCount);
        }

        [Fact]
        public void CancelTransferCompletesQueuedRequest()
        {
            _slave.Silent = true;
            Open(responseTimeout: 3000, retryCount: 1);
            // The first request goes to a silent slave with a 3000 ms timeout, so it holds the
            // line. The 200 ms sleep lets it go out before the second is queued behind it.
            var first = _master.Transfer(Guid.NewGuid(), new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x03, ReadCount = 1 }.GetRequest());
            System.Threading.Thread.Sleep(200);
            Guid queuedId = Guid.NewGuid();
            var queued = (AsyncOperation<ModbusResponse>)_master.Transfer(queuedId, new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x03, ReadCount = 1 }.GetRequest());

            // Cancelling the queued request completes it at once with null Data, while the first
            // still waits for its timeout.
            _master.CancelTransfer(queuedId);

            Assert.True(queued.AsyncWaitHandle.WaitOne(500));
            Assert.Null(queued.Result.Data);
            Assert.False(first.IsCompleted);
            // The cancelled request is never sent.
            Assert.True(first.AsyncWaitHandle.WaitOne(5000));
            // The extra 500 ms gives a late send time to reach the slave, so a count of 1 shows
            // that only the first request went out.
            System.Threading.Thread.Sleep(500);
            Assert.Equal(1, _slave.RequestCount);
        }

        [Fact]
        public void CloseCompletesEveryQueuedRequest()
        {
            _slave.Silent = true;
            Open(responseTimeout: 3000, retryCount: 1);
            var requests = new IAsyncResult[3];
            for (int i = 0; i < requests.Length; i++)
            {
                requests[i] = _master.Transfer(Guid.NewGuid(), new ModbusFrame { SlaveAddress = 7, FunctionCode = 0x03, ReadCount = 1 }.GetRequest());
            }
            System.Threading.Thread.Sleep(200);

            // Close returns true and completes every pending request within 500 ms, well before
            // the 3000 ms reply timeout.
            Assert.True(_master.Close());

            Assert.All(requests, request => Assert.True(request.AsyncWaitHandle.WaitOne(500)));
        }

        [Fact]
        public void OpenFailsForMissingPort()
        {
            // No pty link exists for port 99, so Open returns false instead of throwing.
            Assert.False(_master.Open(99, 9600, Parity.None, StopBits.One));
        }
    }

    internal static class ByteArrayExtensions
    {
        /// <summary>
        /// Checks the length before copying, so a null or short reply fails as an assertion instead
        /// of an exception from Array.Copy.
        /// </summary>
        public static byte[] Prefix(this byte[] data, int count)
        {
            Assert.NotNull(data);
            Assert.True(data.Length >= count);
            var prefix = new byte[count];
            Array.Copy(data, prefix, count);
            return prefix;
        }
    }
}
