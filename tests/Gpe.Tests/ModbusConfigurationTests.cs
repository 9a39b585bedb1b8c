using MideTix.Tests;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common;
using Xunit;

namespace Gpe.Tests
{
    /// <summary>The comm server client's Modbus settings, read from the service's ParameterSet.</summary>
    [Collection("GPE service")]
    public class ModbusConfigurationTests : IClassFixture<GpeStack>
    {
        private readonly GpeStack _gpe;

        public ModbusConfigurationTests(GpeStack gpe)
        {
            _gpe = gpe;
        }

        /// <summary>
        /// The client takes the settings only from a ParameterSet of exactly its 19 parameters (ModbusConfiguration:
        /// 10 RTU, 9 TCP with ModbusAddress). The service serves 20 (the TCP scan range, no ModbusAddress), so the
        /// client connects but has no Modbus configuration.
        /// </summary>
        [Fact]
        public void GetModbusConfiguration_ParameterSetOfAnotherCount_GivesNone()
        {
            var server = new GenericFdiCommServer(_gpe.Stack.Logger, _gpe.CertificateDir);
            Assert.True(server.ConnectOpcuaServer());
            try
            {
                Assert.Equal(2, server.GetServerCommunicationDevices().Count);
                Assert.Null(server.GetModbusConfiguration());
            }
            finally
            {
                server.Shutdown();
            }
        }
    }
}
