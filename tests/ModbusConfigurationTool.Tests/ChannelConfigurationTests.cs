/*
 * Tests the configuration tool's side of the encrypted file. The tool's and the service's
 * EncryptDecryptXML must read each other's files, and a file that is not encrypted must fail to
 * decrypt. The TCPChannel and RTUChannel models must ignore out-of-range edits and flag an
 * inverted scan range through their State properties. Each test instance gets its own temporary
 * file, which Dispose deletes.
 */
using System;
using System.IO;
using System.IO.Ports;
using ModbusConfigurationTool.Model;
using Velledex.Modbus.Configuration;
using Xunit;
using ToolCrypto = ModbusConfigurationTool.EncryptDecryptXML;
using ServiceCrypto = Velledex.Modbus.Configuration.EncryptDecryptXML;

namespace ModbusConfigurationTool.Tests
{
    /// <summary>
    /// The tool's channel editing below its view model: the view model itself holds WPF windows as fields and
    /// can't be loaded under Mono, so these tests drive the models it edits and the encrypted file it saves.
    /// </summary>
    public class ChannelConfigurationTests : IDisposable
    {
        /// <summary>
        /// A Guid per instance keeps tests from sharing a file. File.Delete in Dispose does not
        /// throw if a test never wrote it.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "Configuration-" + Guid.NewGuid().ToString("N") + ".xml");

        private static ModbusConfiguration TwoChannels()
        {
            var configuration = new ModbusConfiguration();
            configuration.ModbusRTUChannel.Add(new ModbusRTUChannel { RtuChannelId = Guid.NewGuid(), RtuChannelName = "Line A", RtuComPort = 3, RtuBaudRate = 19200, RtuParityBit = Parity.Even, RtuScanRangeStart = 1, RtuScanRangeEnd = 10, RtuActivateChannel = true });
            configuration.ModbusTCPChannel.Add(new ModbusTCPChannel { TcpChannelId = Guid.NewGuid(), TcpChannelName = "Plant", TcpIPAddress = "127.0.0.1", TcpServerPort = 1502, TcpRetry = 2 });
            return configuration;
        }

        [Fact]
        public void ToolAndServiceReadEachOthersEncryptedConfiguration()
        {
            ModbusConfiguration saved = TwoChannels();

            Assert.True(ToolCrypto.EncryptData(_file, saved));
            // The channel name must not appear in the file text, which shows the tool stored it
            // encrypted.
            Assert.DoesNotContain("Line A", File.ReadAllText(_file));
            var readByService = (ModbusConfiguration)ServiceCrypto.DecryptData(_file, typeof(ModbusConfiguration));
            Assert.Equal(saved.ModbusRTUChannel[0].RtuChannelId, readByService.ModbusRTUChannel[0].RtuChannelId);
            Assert.Equal(Parity.Even, readByService.ModbusRTUChannel[0].RtuParityBit);
            Assert.Equal("127.0.0.1", readByService.ModbusTCPChannel[0].TcpIPAddress);

            // The service changes the port and writes the file back, so the second half checks the
            // opposite direction with a value the tool never wrote.
            readByService.ModbusTCPChannel[0].TcpServerPort = 2502;
            Assert.True(ServiceCrypto.EncryptData(_file, readByService));
            var readByTool = (ModbusConfiguration)ToolCrypto.DecryptData(_file, typeof(ModbusConfiguration));
            Assert.Equal(2502, readByTool.ModbusTCPChannel[0].TcpServerPort);
            Assert.Equal("Line A", readByTool.ModbusRTUChannel[0].RtuChannelName);
        }

        [Fact]
        public void AFileThatIsNotAnEncryptedConfigurationFailsToDecrypt()
        {
            // The file holds only a plain root element with no ciphertext, so the tool's
            // DecryptData must throw.
            File.WriteAllText(_file, "<ModbusConfiguration />");

            Exception error = Assert.Throws<Exception>(() => ToolCrypto.DecryptData(_file, typeof(ModbusConfiguration)));
            // The tool's message is checked only up to "Decryption failed", without the colon the
            // service test expects.
            Assert.StartsWith("Decryption failed", error.Message);
        }

        [Fact]
        public void TcpChannelKeepsItsLastValidValues()
        {
            var channel = new TCPChannel { TcpConnectTimeout = 2000, TcpRetry = 4, TcpUnitId = "17" };

            // Each setter ignores its out-of-range value, so the properties below still hold the
            // initializer values, and TcpUnitIdState reads false after "300" is refused.
            channel.TcpConnectTimeout = 30001;
            channel.TcpRetry = 6;
            channel.TcpUnitId = "300";

            Assert.Equal(2000, channel.TcpConnectTimeout);
            Assert.Equal(4, channel.TcpRetry);
            Assert.Equal("17", channel.TcpUnitId);
            Assert.False(channel.TcpUnitIdState);
        }

        [Fact]
        public void ScanRangesRefuseValuesOutOfBoundsAndMarkAStartAboveTheEnd()
        {
            var tcp = new TCPChannel { TcpScanRangeEnd = 20 };
            // 248 is refused, and the start keeps its default of 0.
            tcp.TcpScanRangeStart = 248;
            Assert.Equal(0, tcp.TcpScanRangeStart);
            // 30 is accepted even though it exceeds the end of 20; the model marks the start
            // instead of refusing it, and raising the end to 40 clears both marks.
            tcp.TcpScanRangeStart = 30;
            Assert.False(tcp.TcpScanStartRangeState);
            tcp.TcpScanRangeEnd = 40;
            Assert.True(tcp.TcpScanStartRangeState && tcp.TcpScanEndRangeState);

            var rtu = new RTUChannel { RtuScanRangeStart = 50 };
            // After 248 is assigned, the end reads 247.
            rtu.RtuScanRangeEnd = 248;
            Assert.Equal(247, rtu.RtuScanRangeEnd);
            // An end of 10, below the start of 50, is flagged through RtuScanEndRangeState.
            rtu.RtuScanRangeEnd = 10;
            Assert.False(rtu.RtuScanEndRangeState);
            // A negative request timeout leaves the value at 100.
            rtu.RtuRequestTimeout = -1;
            Assert.Equal(100, rtu.RtuRequestTimeout);
        }

        public void Dispose()
        {
            File.Delete(_file);
        }
    }
}
