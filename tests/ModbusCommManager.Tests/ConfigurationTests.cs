/*
 * Checks the service's encrypted configuration file. A ModbusConfiguration with one channel of
 * each kind is written by EncryptDecryptXML and read back field for field, and a file serialized
 * as plain XML must make DecryptData throw. Each test instance works in its own temporary folder,
 * which Dispose removes with its contents.
 */
using System;
using System.IO;
using System.IO.Ports;
using Velledex.Modbus.Configuration;
using Xunit;

namespace ModbusCommManager.Tests
{
    /// <summary>
    /// The channel configuration file as 082 and 144 keep it: ModbusConfiguration, AES-encrypted by
    /// EncryptDecryptXML with the embedded Key.txt.
    /// </summary>
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, and each gets a new Guid here, so no two tests
        /// share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "modbusconfig-" + Guid.NewGuid().ToString("N"));

        public ConfigurationTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void EncryptThenDecryptGivesSameConfiguration()
        {
            var configuration = new ModbusConfiguration();
            configuration.ModbusRTUChannel.Add(new ModbusRTUChannel
            {
                RtuChannelId = Guid.NewGuid(), RtuChannelName = "Line A", RtuComPort = 3, RtuBaudRate = 19200,
                RtuParityBit = Parity.Even, RtuStopBit = StopBits.Two, RtuRetry = 1, RtuScanRangeStart = 2, RtuScanRangeEnd = 9, RtuActivateChannel = true
            });
            configuration.ModbusTCPChannel.Add(new ModbusTCPChannel
            {
                TcpChannelId = Guid.NewGuid(), TcpChannelName = "Plant", TcpIPAddress = "127.0.0.1", TcpServerPort = 1502,
                TcpRequestTimeout = 250, TcpRtuConverter = true, ModbusAddress = 4, TcpScanRangeEnd = 20, TcpActivateChannel = true
            });
            string path = Path.Combine(_folder, "Configuration.xml");

            Assert.True(EncryptDecryptXML.EncryptData(path, configuration));
            // The root element name must not appear in the file text, which shows the content is
            // not stored as plain XML.
            Assert.DoesNotContain("ModbusConfiguration", File.ReadAllText(path));
            var read = (ModbusConfiguration)EncryptDecryptXML.DecryptData(path, typeof(ModbusConfiguration));

            // Assert.Single also fails if decryption produced extra or missing channels.
            var rtu = Assert.Single(read.ModbusRTUChannel);
            var tcp = Assert.Single(read.ModbusTCPChannel);
            Assert.Equal(configuration.ModbusRTUChannel[0].RtuChannelId, rtu.RtuChannelId);
            // The byte casts match the fields' byte types, so the expected and actual tuples have
            // the same element types and compare value by value.
            Assert.Equal(("Line A", (byte)3, 19200, Parity.Even, StopBits.Two, 1, (byte)2, (byte)9, true),
                (rtu.RtuChannelName, rtu.RtuComPort, rtu.RtuBaudRate, rtu.RtuParityBit, rtu.RtuStopBit, rtu.RtuRetry, rtu.RtuScanRangeStart, rtu.RtuScanRangeEnd, rtu.RtuActivateChannel));
            Assert.Equal(configuration.ModbusTCPChannel[0].TcpChannelId, tcp.TcpChannelId);
            Assert.Equal(("Plant", "127.0.0.1", 1502, 250, true, (byte)4, (byte)20, true),
                (tcp.TcpChannelName, tcp.TcpIPAddress, tcp.TcpServerPort, tcp.TcpRequestTimeout, tcp.TcpRtuConverter, tcp.ModbusAddress, tcp.TcpScanRangeEnd, tcp.TcpActivateChannel));
        }

        /// <summary>
        /// A configuration saved as plain XML (not encrypted) can't be read: DecryptData throws, and
        /// its callers (082, 144) delete the file.
        /// </summary>
        [Fact]
        public void PlainXmlFileIsRefused()
        {
            string path = Path.Combine(_folder, "Configuration.xml");
            // The shared Serializer writes the configuration unencrypted, which is the form
            // DecryptData must refuse.
            Velledex.Modbus.Common.Utils.Serializer<ModbusConfiguration>.Serialize(new ModbusConfiguration(), path);

            // Assert.Throws demands exactly System.Exception, not a subtype, and the message must
            // begin with the given prefix.
            var error = Assert.Throws<Exception>(() => EncryptDecryptXML.DecryptData(path, typeof(ModbusConfiguration)));
            Assert.StartsWith("Decryption failed: ", error.Message);
        }
    }
}
