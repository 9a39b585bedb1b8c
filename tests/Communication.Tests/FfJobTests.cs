/*
 * Runs FF jobs through one TestStack, built with default settings and against a simulated segment
 * holding PT-101 and TT-201. FfStackFixture shares that stack across every test in the class. The
 * tests cover identification, a block parameter write with read-back and a refused write, and lock
 * refusal and breaking. State left by one test, such as the written tag description, stays visible
 * to the others. xUnit does not fix their order, so each test must not depend on it.
 */
using System;
using System.Linq;
using System.Text;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace Communication.Tests
{
    /// <summary>DeviceHost's stack as it ships (DeviceHost.settings.xml) on the simulated FF segment.</summary>
    public sealed class FfStackFixture : IDisposable
    {
        /// <summary>
        /// Created once for the class through IClassFixture and disposed after its last test.
        /// </summary>
        internal TestStack Stack { get; } = new TestStack();

        public void Dispose() => Stack.Dispose();
    }

    /// <summary>
    /// FF jobs through CommunicationManagerBootstrapper as DeviceHost creates it: the handheld's FF channel (101) on
    /// 098 and the libFfLib stand-in, whose segment holds PT-101 and TT-201.
    /// </summary>
    public class FfJobTests : IClassFixture<FfStackFixture>
    {
        /// <summary>
        /// Base index of the AI block. Parameters are addressed as this base plus an offset, for
        /// example +8 for OUT below.
        /// </summary>
        private const uint AiBlock = 1200;
        private readonly TestStack _stack;

        public FfJobTests(FfStackFixture fixture)
        {
            _stack = fixture.Stack;
        }

        private SendRequestResult Send(string device, RequestBase request, string user = "operator") =>
            _stack.Send(new SendRequestSpecifier(new SystemId(device), request, TestStack.Context(user)));

        [Fact]
        public void IdentifyDevice_GivesManufacturerTypeAndRevisionOfTheSegment()
        {
            // HSI and host path come from the device's own settings entry, so identification
            // addresses PT-101 the way configuration does.
            var settings = _stack.Settings.Devices.Single(d => d.Id == "PT-101");
            var spec = new IdentifyDeviceSpecifier(new HsiSid(settings.HsiSid), settings.Settings.Get<string>("HostPath"), TestStack.Context("operator"));

            var pending = _stack.Manager.BeginIdentifyDevice(spec, _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(TestStack.Timeout));
            var result = _stack.Manager.EndIdentifyDevice(pending);

            Assert.True(result.Status.IsSuccessful);
            var info = Assert.IsType<FfDeviceInformation>(result.DeviceInformation);
            // Compared as one tuple, so a mismatch reports all three values at once.
            Assert.Equal((0x001151u, 0x0007u, (byte)3), (info.ManufacturerCode, info.DeviceTypeCode, info.DeviceRevision));
        }

        [Fact]
        public void BlockParameter_WrittenValueReadsBackAndRefusedWriteGivesTheFmsError()
        {
            // Padded with spaces to 32 bytes, and the read below must return exactly these bytes.
            var tagDesc = Encoding.ASCII.GetBytes("FLOW LOOP 7".PadRight(32));

            var written = Send("PT-101", new FfWriteParamRequest(AiBlock + 2, 0, tagDesc, 3));
            // ResponseReceived means the FMS exchange completed. Whether the write itself
            // succeeded is carried in ErrorClass, which is 0 here.
            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, written.Status.StatusData);
            Assert.Equal(0, ((FfResponseData)written.Response).ErrorClass);

            var read = Send("PT-101", new FfReadParamRequest(AiBlock + 2, 0, 4));
            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, read.Status.StatusData);
            Assert.Equal(tagDesc, read.Response.ResponseData);

            // OUT of the AI block is read-only: access class 6, object access denied 3
            var refused = Send("PT-101", new FfWriteParamRequest(AiBlock + 8, 0, new byte[5], 3));
            // A refused write still ends with ResponseReceived. The refusal shows only in the FMS
            // error class and code.
            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, refused.Status.StatusData);
            var fms = (FfResponseData)refused.Response;
            Assert.Equal((6, 3), (fms.ErrorClass, fms.ErrorCode));
        }

        [Fact]
        public void LockedDevice_RefusesOtherContextsUntilTheLockIsBroken()
        {
            var locks = _stack.Stack.CommunicationBootstrapper.CommunicationLockManager;
            var device = new SystemId("TT-201");
            var read = new FfReadParamRequest(1000 + 10, 0, 4); // MANUFAC_ID of the resource block
            // The owner context holds the lock, and its own sends still pass the validator.
            Assert.Equal(LockingManagerStatus.Locked, locks.Lock(new LockingManagerSpecifier(device, TestStack.Context("owner"))).Status.StatusData);

            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, Send("TT-201", read, "owner").Status.StatusData);
            var refused = Send("TT-201", read, "other");
            // The other context is refused before reaching the device, so no response is attached.
            Assert.Equal(StatusCodes.CommunicationManagerStatus.CommunicationDeviceLocked, refused.Status.StatusData);
            Assert.Null(refused.Response);

            // A different context may break the lock. This reports Unlocked and raises a
            // BreakLockEvent for the device.
            var broken = locks.BreakLock(new BreakingLockSpecifier(device, TestStack.Context("other")));
            Assert.Equal(LockingManagerStatus.Unlocked, broken.Status.StatusData);
            Assert.Contains(_stack.Stack.Notifications.GetReported(), e => e is BreakLockEvent b && b.SystemId == device);

            var freed = Send("TT-201", read, "other");
            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, freed.Status.StatusData);
            // After the break the same read from "other" reaches the device and returns the
            // parameter's four bytes.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x03, 0x02 }, freed.Response.ResponseData);
        }
    }
}
