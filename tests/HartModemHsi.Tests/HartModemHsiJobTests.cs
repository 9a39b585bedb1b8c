using System;
using System.Linq;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace HartModemHsi.Tests
{
    /// <summary>
    /// The HART modem HSI jobs (028, 029) through DeviceHost's stack: each provider's channel, a request to the simulated
    /// HART field device PT-301 (polling address 0, unique id 1A 5E 12 34 56, PV in kPa) and a polling address with no
    /// device.
    /// </summary>
    [Collection("HartModem")]
    public class HartModemHsiJobTests : IClassFixture<HartModemStackFixture>
    {
        /// <summary>HartModemHsiProvider's channel, on 124's AmsHartModemController.</summary>
        public const string Controller = "HART-MODEM";

        /// <summary>HartModemDriverHsiProvider's channel, on 030's HartCommunicator.</summary>
        public const string Driver = "HART-MODEM-DRIVER";

        /// <summary>HartModemNativeHsiProvider's channel, on 031's HartModemSession.</summary>
        public const string Native = "HART-MODEM-NATIVE";

        private readonly HartModemStackFixture _stack;

        public HartModemHsiJobTests(HartModemStackFixture fixture)
        {
            _stack = fixture;
        }

        private static float Float(byte[] data, int index) =>
            BitConverter.ToSingle(BitConverter.IsLittleEndian ? data.Skip(index).Take(4).Reverse().ToArray() : data.Skip(index).Take(4).ToArray(), 0);

        [Theory]
        [InlineData(Controller)]
        [InlineData(Driver)]
        [InlineData(Native)]
        public void TheProvidersCreate_GivesAnInitializedHartChannel(string hsiSid)
        {
            var comm = _stack.Stack.CommunicationBootstrapper.HsiInstanceFactory.CreateHsiComm(new IdentifyDeviceSpecifier(new HsiSid(hsiSid), "0", HartModemStackFixture.Context));

            Assert.True(Assert.IsType<HartHsiComm>(comm).Initialized);
        }

        [Theory]
        [InlineData(Controller)]
        [InlineData(Driver)]
        [InlineData(Native)]
        public void Command3_CompletesWithTheDevicesPrimaryVariable(string hsiSid)
        {
            var result = _stack.Send(_stack.DeviceOf(hsiSid), 3, new byte[0]);

            Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok, result.Status.StatusData);
            var reply = Assert.IsType<HartResponseData>(result.Response);
            Assert.Equal((3, 0), (reply.HartCommand, reply.HartResponseCode));
            Assert.Equal(12, reply.ResponseData[4]); // kPa
            var pv = Float(reply.ResponseData, 5);
            Assert.InRange(pv, 0f, 100f);
            Assert.Equal(4f + 16f * pv / 100f, Float(reply.ResponseData, 0), 3); // loop current follows the PV
        }

        [Theory]
        [InlineData(Controller)]
        [InlineData(Driver)]
        [InlineData(Native)]
        public void IdentifyAtPollingAddress0_GivesTheDevicesIdentity(string hsiSid)
        {
            var result = _stack.Identify(hsiSid, "0");

            Assert.True(result.Status.IsSuccessful);
            var info = Assert.IsAssignableFrom<HartDeviceInformationV5>(result.DeviceInformation);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, info.DeviceId);
            Assert.Equal(0x1Au, info.ManufacturerCode);
        }

        /// <summary>
        /// On a channel of its own: 124 and 031 keep waiting for an unanswered frame's reply (the channel ends the request
        /// after its Timeout), so later requests on the channel would wait behind it; 030's modem library gives up after
        /// its retries.
        /// </summary>
        [Theory]
        [InlineData(Controller)]
        [InlineData(Driver)]
        [InlineData(Native)]
        public void IdentifyAtAnAddressWithoutDevice_EndsUnanswered(string hsiSid)
        {
            var result = _stack.Identify(hsiSid + HartModemStackFixture.Spare, "5");

            Assert.False(result.Status.IsSuccessful);
            Assert.Null(result.DeviceInformation);
        }
    }
}
