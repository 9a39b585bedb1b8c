/*
 * Tests the Modbus communication server handler directly, without OPC UA, against simulated
 * devices: an RTU line with slaves 1 and 3 and a TCP server with unit 2 on loopback. xUnit builds
 * a new instance for each test, so the constructor sets up fresh devices and a configuration with
 * one channel of each kind, both scanning addresses 1 to 3. Tests call Initialize, poll Scan until
 * it finishes, then Connect a relation id to a found address, Transfer through it and Disconnect
 * or Reset. Dispose closes the handler if one was created, then the devices.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using ModbusDevice;
using Velledex.Modbus.CommManager;
using Velledex.Modbus.Configuration;
using Xunit;

namespace ModbusCommManager.Tests
{
    /// <summary>
    /// ModbusCommunicationServerHandler as 082 creates it, over one RTU channel (simulated slaves 1
    /// and 3 on a pty pair linked as "Com&lt;n&gt;") and one TCP channel (simulated server on
    /// 127.0.0.1 with unit 2).
    /// </summary>
    public class CommServerTests : IDisposable
    {
        /// <summary>
        /// Function 3 reads two holding registers starting at address 10.
        /// </summary>
        private const string ReadHeader = "FUNCTION=\"3\" READ_ADDRESS=\"10\" READ_COUNT=\"2\"";
        /// <summary>
        /// Type lists for Transfer: none, one or two unsigned two-byte entries, so each entry
        /// matches one register.
        /// </summary>
        private static readonly EddDataTypeInfo[] NoTypes = new EddDataTypeInfo[0];
        private static readonly EddDataTypeInfo[] OneWord = { new EddDataTypeInfo { EddDataType = EddVariableType.EDD_VT_UNSIGNED, Size = 2 } };
        private static readonly EddDataTypeInfo[] TwoWords = { OneWord[0], OneWord[0] };

        private readonly RtuDevice _line = new RtuDevice();
        private readonly TcpDevice _server = new TcpDevice();
        private readonly ModbusSlave _rtuSlave;
        private readonly ModbusSlave _tcpSlave;
        /// <summary>
        /// Fresh channel ids per test; the handler addresses its channels by these.
        /// </summary>
        private readonly Guid _rtuId = Guid.NewGuid();
        private readonly Guid _tcpId = Guid.NewGuid();
        private readonly ModbusConfiguration _configuration = new ModbusConfiguration();
        private ModbusCommunicationServerHandler _handler;

        public CommServerTests()
        {
            _line.Add(1);
            // Slave 1 only needs to exist on the line; registers are set on slave 3.
            _rtuSlave = _line.Add(3);
            _tcpSlave = _server.Add(2);
            // RTU channel on the pty line's port name, one retry, scanning addresses 1 to 3.
            _configuration.ModbusRTUChannel.Add(new ModbusRTUChannel
            {
                RtuChannelId = _rtuId, RtuChannelName = "rtu", RtuComPort = _line.ComPort, RtuConnectTimeout = 1000, RtuRetry = 1,
                RtuScanRangeStart = 1, RtuScanRangeEnd = 3, RtuActivateChannel = true
            });
            _configuration.ModbusTCPChannel.Add(TcpChannel(_server.Port));
        }

        /// <summary>
        /// Builds the TCP channel for a given port, so one test can swap in a port with nothing
        /// listening.
        /// </summary>
        private ModbusTCPChannel TcpChannel(int port)
        {
            return new ModbusTCPChannel
            {
                TcpChannelId = _tcpId, TcpChannelName = "tcp", TcpIPAddress = IPAddress.Loopback.ToString(), TcpServerPort = port,
                TcpConnectTimeout = 2000, TcpRequestTimeout = 1000, TcpRetry = 1, TcpInterRequestDelay = 0,
                TcpScanRangeStart = 1, TcpScanRangeEnd = 3, TcpActivateChannel = true
            };
        }

        public void Dispose()
        {
            _handler?.Dispose();
            _line.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// Tests that change _configuration do so before this call; a non-zero service code from
        /// Initialize fails the test.
        /// </summary>
        private void Initialize()
        {
            _handler = new ModbusCommunicationServerHandler(_configuration);
            Assert.Equal(0, _handler.Initialize().ServiceErrorCode);
        }

        /// <summary>
        /// Calls Scan until the background scan has finished (Scan stops answering ScanAgain).
        /// </summary>
        private FdiStatusCode ScanUntilDone(Guid channel, out XmlElement network)
        {
            // Polls every 50 ms and fails the test after 20 seconds; the code and network returned
            // are those of the first call that didn't answer ScanAgain.
            var watch = Stopwatch.StartNew();
            FdiStatusCode code;
            while ((code = _handler.Scan(channel, out network)).ServiceErrorCode == (int)ScanServiceErrorCode.ScanAgain)
            {
                Assert.True(watch.ElapsedMilliseconds < 20000, "scan did not finish");
                Thread.Sleep(50);
            }
            return code;
        }

        /// <summary>
        /// Collects the Address attribute of each ConnectionPoint child, in document order.
        /// </summary>
        private static string[] Addresses(XmlElement network)
        {
            return network.SelectNodes("ConnectionPoint/@Address").Cast<XmlNode>().Select(a => a.Value).ToArray();
        }

        private int Transfer(Guid channel, byte[] relation, string header, byte[] data, EddDataTypeInfo[] requestTypes, EddDataTypeInfo[] responseTypes,
            out byte[] responseData, out byte[] responseCodes)
        {
            // Only the service error code is returned; response data and codes come back through
            // the out parameters.
            return _handler.Transfer(channel, relation, header, data, requestTypes, responseTypes, out responseData, out responseCodes).ServiceErrorCode;
        }

        [Fact]
        public void ServesScanConnectTransferDisconnectAndReset()
        {
            _rtuSlave.HoldingRegisters[10] = 0x1234;
            _rtuSlave.HoldingRegisters[11] = 0xABCD;
            Initialize();

            // The RTU scan finds slaves 1 and 3 and reads each one's identification, checked here
            // for slave 3.
            Assert.Equal(0, ScanUntilDone(_rtuId, out XmlElement rtuNetwork).ServiceErrorCode);
            Assert.Equal("Network", rtuNetwork.Name);
            Assert.Equal(new[] { "1", "3" }, Addresses(rtuNetwork));
            var identification = (XmlElement)rtuNetwork.SelectSingleNode("ConnectionPoint[@Address='3']/Identification");
            Assert.Equal(("Velledex Sim", "SIM-MB", "2"),
                (identification.GetAttribute("Manufacturer"), identification.GetAttribute("DeviceModel"), identification.GetAttribute("DeviceRevision")));
            Assert.Equal(0, ScanUntilDone(_tcpId, out XmlElement tcpNetwork).ServiceErrorCode);
            Assert.Equal(new[] { "2" }, Addresses(tcpNetwork));

            // Each channel gets its own relation id, bound to one found address.
            byte[] rtuRelation = { 0x10, 0x01 }, tcpRelation = { 0x20, 0x02 };
            Assert.Equal(0, _handler.Connect(_rtuId, rtuRelation, Encoding.ASCII.GetBytes("3")).ServiceErrorCode);
            Assert.Equal(0, _handler.Connect(_tcpId, tcpRelation, Encoding.ASCII.GetBytes("2")).ServiceErrorCode);

            // Slave 3 returns registers 10 and 11 as 12 34 AB CD; the single response code 0 means
            // no device exception.
            Assert.Equal(0, Transfer(_rtuId, rtuRelation, ReadHeader, null, NoTypes, TwoWords, out byte[] read, out byte[] readCodes));
            Assert.Equal(new byte[] { 0x12, 0x34, 0xAB, 0xCD }, read);
            Assert.Equal(new byte[] { 0 }, readCodes);
            // Function 6 writes 0x0BB8 = 3000 to register 20 of unit 2; the response echoes the
            // two written bytes.
            Assert.Equal(0, Transfer(_tcpId, tcpRelation, "FUNCTION=\"6\" WRITE_ADDRESS=\"20\"", new byte[] { 0x0B, 0xB8 }, OneWord, OneWord, out byte[] written, out _));
            Assert.Equal(new byte[] { 0x0B, 0xB8 }, written);
            Assert.Equal((ushort)3000, _tcpSlave.HoldingRegisters[20]);

            Assert.Equal(0, _handler.Disconnect(_rtuId, rtuRelation).ServiceErrorCode);
            // After Disconnect the channel no longer knows the relation id, so a Transfer on it
            // fails with InvalidCommRelId.
            Assert.Equal((int)TransferServiceErrorCode.InvalidCommRelId, Transfer(_rtuId, rtuRelation, ReadHeader, null, NoTypes, TwoWords, out _, out _));

            // ResetScan forgets the finished scan; the next Scan starts a new pass.
            Assert.Equal(0, _handler.ResetScan(_tcpId).ServiceErrorCode);
            Assert.Equal((int)ScanServiceErrorCode.ScanAgain, _handler.Scan(_tcpId, out _).ServiceErrorCode);
            Assert.Equal(0, ScanUntilDone(_tcpId, out tcpNetwork).ServiceErrorCode);
            Assert.Equal(new[] { "2" }, Addresses(tcpNetwork));

            // Reset undoes Initialize, so channel calls answer NotInitialized again.
            Assert.Equal(0, _handler.Reset().ServiceErrorCode);
            Assert.Equal((int)ScanServiceErrorCode.NotInitialized, _handler.Scan(_rtuId, out _).ServiceErrorCode);
        }

        [Fact]
        public void RtuChannelInitializedAgainListsEachDeviceOnce()
        {
            // Works on the RTU channel handler alone, initializing and scanning it twice in a row.
            using (var channel = new ModbusRTUCommunicationChannelHandler(_configuration.ModbusRTUChannel[0], _rtuId))
            {
                XmlElement network = null;
                for (int pass = 0; pass < 2; pass++)
                {
                    channel.Initialize();
                    var watch = Stopwatch.StartNew();
                    while (channel.Scan(out network).ServiceErrorCode == (int)ScanServiceErrorCode.ScanAgain)
                    {
                        Assert.True(watch.ElapsedMilliseconds < 20000, "scan did not finish");
                        Thread.Sleep(50);
                    }
                }

                // The second pass must still report 1 and 3 once each, not the first pass's
                // devices added to the second's.
                Assert.Equal(new[] { "1", "3" }, Addresses(network));
            }
        }

        [Fact]
        public void ChannelCallsNeedInitialize()
        {
            // The handler is created but not initialized; each channel call answers with its own
            // code for that state.
            _handler = new ModbusCommunicationServerHandler(_configuration);
            byte[] relation = { 1 };

            Assert.Equal((int)ScanServiceErrorCode.NotInitialized, _handler.Scan(_rtuId, out _).ServiceErrorCode);
            Assert.Equal((int)ResetScanServiceErrorCode.NotInitialized, _handler.ResetScan(_tcpId).ServiceErrorCode);
            Assert.Equal((int)ConnectServiceErrorCode.FailedCancelled, _handler.Connect(_rtuId, relation, Encoding.ASCII.GetBytes("1")).ServiceErrorCode);
            Assert.Equal((int)DisconnectServiceErrorCode.NoExistingComm, _handler.Disconnect(_tcpId, relation).ServiceErrorCode);
            Assert.Equal((int)TransferServiceErrorCode.NoExistingComRelation, Transfer(_rtuId, relation, ReadHeader, null, NoTypes, TwoWords, out byte[] data, out _));
            // Transfer leaves the response data null when it fails this way.
            Assert.Null(data);
        }

        /// <summary>
        /// "x" is no number and 0 is refused the same way; 4 parses but no slave answers there.
        /// </summary>
        [Theory]
        [InlineData("x", ConnectServiceErrorCode.FailedInvalidAddress)]
        [InlineData("0", ConnectServiceErrorCode.FailedInvalidAddress)]
        [InlineData("4", ConnectServiceErrorCode.FailedDeviceNotFound)]
        public void ConnectRefusesAddressWithoutDevice(string address, ConnectServiceErrorCode expected)
        {
            Initialize();
            ScanUntilDone(_rtuId, out _);

            Assert.Equal((int)expected, _handler.Connect(_rtuId, new byte[] { 1 }, Encoding.ASCII.GetBytes(address)).ServiceErrorCode);
        }

        [Fact]
        public void RelationStaysOnItsFirstAddress()
        {
            Initialize();
            ScanUntilDone(_rtuId, out _);
            byte[] relation = { 7 };

            // Connecting the same relation to the same address twice succeeds; moving it to slave
            // 1, which the scan also found, is refused.
            Assert.Equal(0, _handler.Connect(_rtuId, relation, Encoding.ASCII.GetBytes("3")).ServiceErrorCode);
            Assert.Equal(0, _handler.Connect(_rtuId, relation, Encoding.ASCII.GetBytes("3")).ServiceErrorCode);
            Assert.Equal((int)ConnectServiceErrorCode.FailedInvalidDeviceIdentification,
                _handler.Connect(_rtuId, relation, Encoding.ASCII.GetBytes("1")).ServiceErrorCode);
        }

        /// <summary>
        /// A device exception comes back in RESPONSE_CODE with a good service status; request data
        /// that does not fit its EDD types never reaches the device.
        /// </summary>
        [Fact]
        public void TcpTransferReportsDeviceExceptionAndRefusesMisfitData()
        {
            Initialize();
            ScanUntilDone(_tcpId, out _);
            byte[] relation = { 2 };
            Assert.Equal(0, _handler.Connect(_tcpId, relation, Encoding.ASCII.GetBytes("2")).ServiceErrorCode);

            // The slave answers register 5000 with an exception, yet Transfer returns 0 with null
            // data and the exception code as the only response code.
            Assert.Equal(0, Transfer(_tcpId, relation, "FUNCTION=\"3\" READ_ADDRESS=\"5000\" READ_COUNT=\"2\"", null, NoTypes, TwoWords, out byte[] data, out byte[] codes));
            Assert.Null(data);
            Assert.Equal(new byte[] { (byte)ModbusResponseCodes.IllegalDataAddress }, codes);

            // RequestCount is sampled so the next step can prove no request reached the slave.
            int requests = _tcpSlave.RequestCount;
            // One data byte doesn't fill the two-byte type, so Transfer refuses the request before
            // sending.
            Assert.Equal((int)TransferServiceErrorCode.InvalidSendDataContent,
                Transfer(_tcpId, relation, "FUNCTION=\"6\" WRITE_ADDRESS=\"20\"", new byte[] { 0x0B }, OneWord, OneWord, out _, out _));
            Assert.Equal(requests, _tcpSlave.RequestCount);
        }

        [Fact]
        public void TcpScanWithoutServerIsNotConnected()
        {
            // Port 0 lets the system pick a free port; stopping the listener leaves nothing
            // listening there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The channel is replaced before Initialize so the handler is built with the closed
            // port.
            _configuration.ModbusTCPChannel[0] = TcpChannel(closedPort);
            Initialize();

            // The scan ends with NotConnectedToNetwork rather than an empty network.
            Assert.Equal((int)ScanServiceErrorCode.NotConnectedToNetwork, ScanUntilDone(_tcpId, out _).ServiceErrorCode);
        }
    }
}
