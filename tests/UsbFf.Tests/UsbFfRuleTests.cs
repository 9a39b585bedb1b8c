using FfServer770;
using Velledex.CCS.Communication.Interfaces;
using Xunit;

namespace UsbFf.Tests
{
    /// <summary>
    /// Rules the USB FF channel's jobs rest on: the sub-index and the FMS error text of the device.
    /// </summary>
    public class UsbFfRuleTests : IClassFixture<UsbFfStackFixture>
    {
        private const uint ModeBlk = 1100 + 5; // MODE_BLK of the transducer block: target, actual, permitted, normal
        private readonly UsbFfStack _stack;

        public UsbFfRuleTests(UsbFfStackFixture fixture)
        {
            _stack = fixture.Stack;
        }

        [Fact]
        public void ElementWrite_ReachesTheElementAndARefusedValueGivesClassCodeAndAdditionalCode()
        {
            var target = _stack.Send("FT-302", new FfWriteParamRequest(ModeBlk, 1, new byte[] { 0x80 }, 3)); // out of service
            Assert.Equal(0, ((FfResponseData)target.Response).ErrorClass);
            Assert.Equal(new byte[] { 0x80, 0x80, 0x88, 0x08 }, _stack.Send("FT-302", new FfReadParamRequest(ModeBlk, 0, 4)).Response.ResponseData);
            Assert.Equal(new byte[] { 0x88 }, _stack.Send("FT-302", new FfReadParamRequest(ModeBlk, 3, 4)).Response.ResponseData);

            // manual is not among the transducer block's permitted modes: "Class 8 SubClass 0 Code 2" (exceeds limits)
            var refused = _stack.Send("FT-302", new FfWriteParamRequest(ModeBlk, 1, new byte[] { 0x10 }, 3));
            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, refused.Status.StatusData);
            var fms = (FfResponseData)refused.Response;
            Assert.Equal((8, 0, 2), (fms.ErrorClass, fms.ErrorCode, fms.AddCode));
        }

    }

    /// <summary>
    /// Rules with a local FF server of their own: the live list feeding the channel's devices, and a server that is not
    /// there or goes away. (One server a process: no other test's stack may be running.)
    /// </summary>
    public class UsbFfServerRuleTests
    {
        [Fact]
        public void DevicesJoiningAndLeavingTheLiveListAfterStart_AreServedAndNoLonger()
        {
            using (var server = new SimServer())
            using (var stack = new UsbFfStack())
            {
                Assert.True(stack.Identify(SimServer.Lt301).Status.IsSuccessful); // the channel runs
                var joined = new SimulatedDevice(0x18, "PT-304", 0x001151, 0x0007, 3, 3004);
                server.Server.Attach(joined);
                Assert.True(SimServer.Eventually(() => stack.Identify(joined.DeviceId).Status.IsSuccessful), "the joined device was not served");
                Assert.Equal(0x0007u, stack.Identify(joined.DeviceId).DeviceInformation.DeviceTypeCode);

                server.Server.Detach(SimServer.Lt301);
                Assert.True(SimServer.Eventually(() => Equals(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_NoHost, stack.Identify(SimServer.Lt301).Status.StatusData)),
                    "the device that left was still served");
            }
        }

        [Fact]
        public void WithoutServer_NoChannelUntilItRuns_AndAServerThatWentAwayIsNoDeviceError()
        {
            using (var server = new SimServer(start: false))
            using (var stack = new UsbFfStack())
            {
                var refused = stack.Identify(SimServer.Lt301);
                Assert.Equal(ServiceStatus.Unknown, refused.Status.StatusData);

                server.Start();
                Assert.True(stack.Identify(SimServer.Lt301).Status.IsSuccessful);

                server.Server.Stop();
                var read = stack.Send("LT-301", new FfReadParamRequest(1000 + 10, 0, 4));
                Assert.Equal(ServiceStatus.Stopping, read.Status.StatusData);
                Assert.Null(read.Response);
            }
        }
    }
}
