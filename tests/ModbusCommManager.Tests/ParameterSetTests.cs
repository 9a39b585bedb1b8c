/*
 * Checks ParameterSet value validation on ParemeterSetConfigurations without a running server:
 * timeout arrays, COM port numbers and parity codes.
 */
using System.IO.Ports;
using Velledex.Modbus.CommManager;
using Xunit;

namespace ModbusCommManager.Tests
{
    /// <summary>
    /// The ParameterSet checks 082 runs before it takes written values into the configuration.
    /// </summary>
    public class ParameterSetTests
    {
        /// <summary>
        /// 0 and 30000 pass while -1 and 30001 fail, so each entry must lie in 0 to 30000
        /// inclusive, and one bad entry refuses the whole array.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0, 100, 30000, 5, 5 }, true)]
        [InlineData(new[] { 100, -1, 100, 100, 100 }, false)]
        [InlineData(new[] { 100, 100, 100, 100, 30001 }, false)]
        public void TimeoutMustLieWithin30Seconds(int[] timeouts, bool valid)
        {
            Assert.Equal(valid, new ParemeterSetConfigurations().CheckTimeout(timeouts));
        }

        [Fact]
        public void ComPortThatDoesNotExistIsRefused()
        {
            // SetCOMPort returns false for a port number with no port on this machine.
            Assert.False(new ParemeterSetConfigurations().RtuParameterSet.SetCOMPort(250));
        }

        [Fact]
        public void ParityZeroSetsNoParity()
        {
            var rtu = new ParemeterSetConfigurations().RtuParameterSet;
            // Codes map entry by entry: 0 to None, 1 to Odd, 2 to Even.
            Assert.True(rtu.SetParity(new byte[] { 2, 0, 1, 0, 0 }));
            Assert.Equal(new[] { Parity.Even, Parity.None, Parity.Odd, Parity.None, Parity.None }, rtu.RtuParityBit);
        }
    }
}
