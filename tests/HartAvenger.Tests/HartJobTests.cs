/*
 * Runs HART jobs end to end through the shared stack fixture against the simulated device. Send
 * checks a command's completion status and the reply's data bytes. Poll checks each polling kind's
 * completion event and the devices reported through NewDeviceFound. Other tests cover starting the
 * same polling twice at once, an empty address, and a command the device does not implement. All
 * tests share one fixture instance, so each test leaves the polling service idle.
 */
using System;
using System.Linq;
using System.Threading;
using Velledex.CCS.Communication.Interfaces;
using Velledex.Communication.HartInterfaces.AvengerXP;
using Xunit;

namespace HartAvenger.Tests
{
    /// <summary>
    /// The handheld's HART jobs (060) through DeviceHost's stack: a request through AvengerHartHsiProvider's channel and
    /// AvengerHartPollingService's polling kinds, on the simulated HART field device (unique id 1A 5E 12 34 56, tag
    /// PT-301, long tag "Simulated pressure PT-301", polling address 0).
    /// </summary>
    public class HartJobTests : IClassFixture<HartStackFixture>
    {
        private readonly HartStackFixture _stack;

        public HartJobTests(HartStackFixture fixture)
        {
            _stack = fixture;
        }

        /// <summary>
        /// HART floats are big-endian. The four bytes are reversed on little-endian hosts before
        /// BitConverter reads them.
        /// </summary>
        private static float Float(byte[] data, int index) =>
            BitConverter.ToSingle(BitConverter.IsLittleEndian ? data.Skip(index).Take(4).Reverse().ToArray() : data.Skip(index).Take(4).ToArray(), 0);

        [Fact]
        public void Command3_CompletesWithTheDevicesPrimaryVariable()
        {
            var result = _stack.Send(3, new byte[0]);

            Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok, result.Status.StatusData);
            var reply = Assert.IsType<HartResponseData>(result.Response);
            Assert.Equal((3, 0), (reply.HartCommand, reply.HartResponseCode));
            // The command 3 reply data here is 9 bytes: loop current float at 0, unit byte at 4,
            // primary variable float at 5.
            Assert.Equal(9, reply.ResponseData.Length);
            Assert.Equal(12, reply.ResponseData[4]); // kPa
            var pv = Float(reply.ResponseData, 5);
            Assert.InRange(pv, 0f, 100f);
            // The loop current is expected on a 4 to 20 span over the PV's 0 to 100 range, to 3
            // decimal places. For example, a PV of 50 gives 4 + 16 × 50 / 100 = 12.
            Assert.Equal(4f + 16f * pv / 100f, Float(reply.ResponseData, 0), 3); // loop current follows the PV
        }

        [Fact]
        public void PollingByAddress_RaisesNewDeviceFoundWithTheDevicesIdentity()
        {
            var (completed, found, _) = _stack.Poll(HartPollingType.ByPollingAddress, "0");

            Assert.True(completed.Status.IsSuccessful);
            var device = Assert.Single(found);
            Assert.Equal(0u, device.PollingAddress);
            var info = Assert.IsType<HartDeviceInformationV7>(device.DeviceInformation);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, info.DeviceId);
            // The manufacturer code and manufacturer identification code are both 0x1A, and the
            // universal command revision is 7.
            Assert.Equal((0x1Au, (ushort)0x1A, (byte)7), (info.ManufacturerCode, info.ManufacturerIdentificationCode, info.UniversalCommandRevision));
        }

        [Theory]
        [InlineData(HartPollingType.ByTag, "PT-301")]
        [InlineData(HartPollingType.ByLongTag, "Simulated pressure PT-301")]
        [InlineData(HartPollingType.ByUniqueId, "1A5E123456")]
        public void PollingByTagLongTagOrUniqueId_FindsTheDevice(HartPollingType type, string value)
        {
            var (completed, found, _) = _stack.Poll(type, value);

            Assert.True(completed.Status.IsSuccessful);
            // The completion's device list must hold exactly one entry, carrying the same device
            // id as the address poll.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, Assert.IsAssignableFrom<HartDeviceInformationV5>(Assert.Single(completed.Devices).DeviceInformation).DeviceId);
            Assert.Single(found);
        }

        [Fact]
        public void PollingRequestedTwiceAtOnce_StartsOneJobOnly()
        {
            var spec = new HartPollingSpecifier(HartPollingType.ByPollingAddress, "0");
            // Repeating five times gives the race between the second call and the first job's
            // start more chances to show.
            for (int i = 0; i < 5; i++) // the second request races the first job's start
            {
                Assert.True(_stack.Polling.InitiatePolling(spec));
                bool second = _stack.Polling.InitiatePolling(spec);
                // Waits for the job to finish before asserting, so the next iteration, and the
                // next test, start with no polling in progress.
                Assert.True(SpinWait.SpinUntil(() => !_stack.Polling.IsPollingInProgress(), HartStackFixture.Timeout));
                Assert.False(second);
            }
        }

        [Fact]
        public void PollingAnEmptyAddress_EndsAfterTheResponseTimeoutWithNoDevice()
        {
            // The no-retry kind at address 5, where the simulated device does not answer, so the
            // job ends only when the response timeout runs out.
            var (completed, found, elapsed) = _stack.Poll(HartPollingType.ByPollingAddressNoRetry, "5");

            Assert.False(completed.Status.IsSuccessful);
            Assert.Empty(completed.Devices);
            Assert.Empty(found);
            // The elapsed time is measured from InitiatePolling, so it must cover at least one
            // full response timeout taken from the settings.
            Assert.True(elapsed >= TimeSpan.FromMilliseconds(_stack.ResponseTimeoutMs), $"ended after {elapsed}");
        }

        [Fact]
        public void CommandTheDeviceDoesNotImplement_CompletesWithACommunicationError()
        {
            // Command 99 is one the simulated device does not implement. The stack gives this as a
            // failed status, not as a reply.
            var result = _stack.Send(99, new byte[0]);

            Assert.False(result.Status.IsSuccessful);
            Assert.Equal(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, result.Status.StatusData);
        }
    }
}
