/*
 * Sends HART command 1 with an empty request body through the client's online view of the
 * fixture's HART device, built by the shared stack's model factory, and checks the reply's
 * command, response code and five-byte body.
 */
using System;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Communication.Interfaces;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>A raw HART request sent through the client's online view of PT-301 in DeviceHost's stack.</summary>
    [Collection("Device stack")]
    public class DeviceStackRawRequestTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;

        public DeviceStackRawRequestTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        [Fact]
        public void OnlineView_SendRawRequestOfHartCommand1_ReturnsTheDevicesReply()
        {
            var view = _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new DeviceModelContext());

            var answer = view.SendRawRequest(new HartRequestData(1, new byte[0], 4));

            Assert.True(answer.Status.IsSuccessful, answer.Status.Describe());
            var reply = Assert.IsType<HartResponseData>(answer.Data);
            Assert.Equal((1, 0), (reply.HartCommand, reply.HartResponseCode));
            // command 1: the PV's unit code (kPa) and the PV as a big-endian float
            Assert.Equal(5, reply.ResponseData.Length);
            Assert.Equal(12, reply.ResponseData[0]);
            // The float arrives big-endian, so its four bytes are reversed for BitConverter on a
            // little-endian machine; for example, 42 48 00 00 reads as 50.0.
            var pv = BitConverter.ToSingle(reply.ResponseData.Skip(1).Take(4).Reverse().ToArray(), 0);
            Assert.InRange(pv, 45f, 55f);
        }
    }
}
