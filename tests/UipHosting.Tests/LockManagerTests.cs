/*
 * Tests the lock manager against a mocked activity manager whose Begin calls hand back a bare
 * mocked IAsyncResult and whose End calls return canned lock or unlock results. The first test
 * counts End calls to show that three nested locks reach the device once, and that only the third
 * exit unlocks it. The second shows that a refused lock leaves the lock off. The third runs an
 * exit through DeviceAccessUip after a refused unlock and expects EndExitLock to throw.
 */
using System;
using Moq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.UIPHosting;
using Xunit;

namespace UipHosting.Tests
{
    /// <summary>
    /// 139's LockManager: a UIP and its child UIPs lock the device through one manager; nested locks are counted
    /// and the device is unlocked only when the last of them exits.
    /// </summary>
    public class LockManagerTests
    {
        private static readonly CallContext Operator = new CallContext(new InformationModelActivities.Tests.TestUser(), "en", 0, "operator");
        private static readonly SystemId Device = new SystemId("PT-301");
        private static readonly NodeId Root = new NodeId("Root");

        /// <summary>
        /// The End setups accept any IAsyncResult, so what this mock holds plays no part in the
        /// canned results.
        /// </summary>
        private static IAsyncResult Completed() => new Mock<IAsyncResult>().Object;

        [Fact]
        public void NestedLocks_AreCounted_AndTheDeviceIsUnlockedOnlyByTheLastExit()
        {
            // These are raised inside the End callbacks, so they count lock and unlock calls that
            // reach the mocked activity manager, not calls made on the manager.
            int locks = 0, unlocks = 0;
            var im = new Mock<IActivityManager>();
            // Passing the method group Completed gives each Begin call a fresh mock rather than
            // one shared object.
            im.Setup(m => m.BeginLock(It.IsAny<LockSpecifier>(), It.IsAny<AsyncCallback>(), It.IsAny<object>())).Returns(Completed);
            im.Setup(m => m.EndLock(It.IsAny<IAsyncResult>())).Returns(() => { locks++; return new LockResult(Device, new Status(null, StatusType.Success, true), null); });
            im.Setup(m => m.BeginUnlock(It.IsAny<UnlockSpecifier>(), It.IsAny<AsyncCallback>(), It.IsAny<object>())).Returns(Completed);
            im.Setup(m => m.EndUnlock(It.IsAny<IAsyncResult>())).Returns(() => { unlocks++; return new UnlockResult(Device, new Status(null, StatusType.Success, true), null); });
            var manager = new LockManagerFactory(im.Object, new InformationModelActivities.Tests.RecordingLogger()).Create();

            // Three locks on the same device stand for a UIP and two child UIPs. Only the first
            // should reach the activity manager, so locks ends at 1.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(manager.InitLock(new LockSpecifier(Root, "/Objects/DeviceSet/PT-301", Operator, Device)).Status.IsSuccessful);
            }
            Assert.True(manager.IsLockOn());

            // The first two exits only lower the count, from 3 to 2 and then to 1. No unlock is
            // sent, and the lock stays on.
            for (int i = 0; i < 2; i++)
            {
                Assert.True(manager.Exitlock(new UnlockSpecifier(Root, "/Objects/DeviceSet/PT-301", Operator, Device)).Status.IsSuccessful);
                Assert.Equal(0, unlocks);
                Assert.True(manager.IsLockOn());
            }

            // The third exit takes the count from 1 to 0, which sends exactly one unlock and turns
            // the lock off.
            Assert.True(manager.Exitlock(new UnlockSpecifier(Root, "/Objects/DeviceSet/PT-301", Operator, Device)).Status.IsSuccessful);
            Assert.Equal(1, unlocks);
            Assert.False(manager.IsLockOn());
            Assert.Equal(1, locks);
        }

        [Fact]
        public void ALockTheDeviceRefuses_LeavesTheLockOff()
        {
            var im = new Mock<IActivityManager>();
            im.Setup(m => m.BeginLock(It.IsAny<LockSpecifier>(), It.IsAny<AsyncCallback>(), It.IsAny<object>())).Returns(Completed);
            // A Bad status carrying the information model's LockAccessDenied code.
            im.Setup(m => m.EndLock(It.IsAny<IAsyncResult>())).Returns(new LockResult(Device, new Status(StatusCodes.InformationModelStatus.LockAccessDenied, StatusType.Bad, false), null));
            var manager = new LockManager(im.Object, new InformationModelActivities.Tests.RecordingLogger());

            Assert.False(manager.InitLock(new LockSpecifier(Root, "/Objects/DeviceSet/PT-301", Operator, Device)).Status.IsSuccessful);
            Assert.False(manager.IsLockOn());
        }

        [Fact]
        public void AnUnlockRefusedWithoutAnInformationModelCode_StillEndsTheUipsExitLock()
        {
            var im = new Mock<IActivityManager>();
            im.Setup(m => m.BeginLock(It.IsAny<LockSpecifier>(), It.IsAny<AsyncCallback>(), It.IsAny<object>())).Returns(Completed);
            im.Setup(m => m.EndLock(It.IsAny<IAsyncResult>())).Returns(new LockResult(Device, new Status(null, StatusType.Success, true), null));
            im.Setup(m => m.BeginUnlock(It.IsAny<UnlockSpecifier>(), It.IsAny<AsyncCallback>(), It.IsAny<object>())).Returns(Completed);
            // A Bad status with a null code: the refusal without an information model code that
            // this test is named for.
            im.Setup(m => m.EndUnlock(It.IsAny<IAsyncResult>())).Returns(new UnlockResult(Device, new Status(null, StatusType.Bad, false), null));
            var manager = new LockManager(im.Object, new InformationModelActivities.Tests.RecordingLogger());
            var access = new DeviceAccessUip(Device, Fdi.Dtm.Ui.Context.Online, new ListTrace(), im.Object, null, Operator, new InformationModelActivities.Tests.RecordingLogger(), manager, Velledex.CCS.UipHosting.Interfaces.LaunchSource.External);
            // The lock is taken first so the UIP's exit has a lock to end.
            Assert.True(manager.InitLock(new LockSpecifier(Root, "/Objects/DeviceSet/PT-301", Operator, Device)).Status.IsSuccessful);

            var result = access.BeginExitLock(new Fdi.DeviceAccess.NodeSpecifier("/", true), null, null);

            // The wait is bounded at 30 seconds so a hung exit fails the test instead of blocking
            // it.
            Assert.True(result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)), "the exit lock never ended");
            // The refused unlock reaches the caller at EndExitLock as an
            // FdiUnexpectedErrorException.
            Assert.Throws<Fdi.FdiUnexpectedErrorException>(() => access.EndExitLock(result));
        }
    }
}
