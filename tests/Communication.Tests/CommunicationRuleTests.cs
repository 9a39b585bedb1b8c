/*
 * Pins down the rules the jobs depend on. The first test checks how RequestValidator, through
 * LockStatusChecker, turns a lock manager's answer into a pass or a refusal. The next checks how
 * the lock table treats owner and foreign contexts. The last two check how sends fail when an
 * HSI's provider is missing or its configuration has been removed. The validator theory feeds
 * canned answers through AnsweringLockManager. The other tests use the lock manager, resolver and
 * configuration store of a bootstrapped TestStack.
 */
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Communication.Validator.Implementation;
using Velledex.CCS.Communication.Validator.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the validator's answers to the lock manager, the lock table, and the HSI
    /// factory's paths when a provider or a configuration is missing.
    /// </summary>
    public class CommunicationRuleTests
    {
        /// <summary>
        /// Answers every query with the one status given at construction. Only QueryLockStatus is
        /// reached by the validator, so the mutating calls throw NotSupportedException if anything
        /// calls them.
        /// </summary>
        private sealed class AnsweringLockManager : ICommunicationLockingManager
        {
            private readonly Status _status;

            public AnsweringLockManager(Status status)
            {
                _status = status;
            }

            /// <summary>
            /// Echoes the queried device back with the fixed status and null for the second
            /// argument.
            /// </summary>
            public LockingManagerResult QueryLockStatus(LockingManagerSpecifier spec) => new LockingManagerResult(spec.Device, null, _status);
            public LockingManagerResult Lock(LockingManagerSpecifier spec) => throw new System.NotSupportedException();
            public LockingManagerResult UnLock(LockingManagerSpecifier spec) => throw new System.NotSupportedException();
            public LockingManagerResult BreakLock(BreakingLockSpecifier spec) => throw new System.NotSupportedException();
        }

        // What the lock manager answers -> what the validator lets through (null) or the status it refuses with.
        [Theory]
        [InlineData(LockingManagerStatus.Unlocked, true, null)]
        [InlineData(LockingManagerStatus.LockedSameContext, true, null)]
        [InlineData(LockingManagerStatus.LockedAccessDenied, true, StatusCodes.CommunicationManagerStatus.CommunicationDeviceLocked)]
        [InlineData(LockingManagerStatus.Locked, true, StatusCodes.CommunicationManagerStatus.QueryingManagerError)]
        [InlineData(LockingManagerStatus.Unlocked, false, StatusCodes.CommunicationManagerStatus.QueryingManagerError)]
        [InlineData("not a lock status", true, StatusCodes.CommunicationManagerStatus.QueryingManagerError)]
        public void Validator_LetsThroughOnlyFreeOrOwnDevices(object answer, bool querySucceeded, StatusCodes.CommunicationManagerStatus? refusal)
        {
            // The Status carries the answer as StatusData and the query's success flag. Only
            // Unlocked or LockedSameContext from a successful query pass. An answer that is no
            // LockingManagerStatus, as in the string row, is refused with QueryingManagerError. So
            // is a successful-looking answer from a failed query.
            var validator = new RequestValidator(new LockStatusChecker(new AnsweringLockManager(new Status(answer, StatusType.Communication, querySucceeded))));
            var spec = new SendRequestSpecifier(new SystemId("DEV-A"), CommunicationJobTests.Request(1), TestStack.Context("operator"));

            // Record.Exception returns the refusal as an exception, or null when ValidateRequest
            // lets the request through.
            var refused = Record.Exception(() => validator.ValidateRequest(spec));

            // A refusal must be a StatusException carrying a CommunicationManagerStatus. Any other
            // exception maps to null here, which can only pass when no refusal is expected, and
            // then the next assert fails it.
            Assert.Equal(refusal, (refused as StatusException)?.Status.StatusData as StatusCodes.CommunicationManagerStatus?);
            // Ties the two together: an exception is thrown exactly when a refusal is expected.
            Assert.Equal(refusal == null, refused == null);
        }

        [Fact]
        public void LockTable_OneUserADeviceAndBreakWithoutLockNotifiesNothing()
        {
            using (var stack = new TestStack(TestStack.EmptySettings()))
            {
                var locks = stack.Stack.CommunicationBootstrapper.CommunicationLockManager;
                var device = new SystemId("DEV-A");
                var owner = new LockingManagerSpecifier(device, TestStack.Context("owner"));
                var other = new LockingManagerSpecifier(device, TestStack.Context("other"));

                // The steps run in order, and each relies on the lock state left by the previous
                // one.
                Assert.Equal(LockingManagerStatus.Locked, locks.Lock(owner).Status.StatusData);
                // The same user locking an equal but separately constructed SystemId gets
                // LockedbyConcurrentProcesses rather than Locked.
                Assert.Equal(LockingManagerStatus.LockedbyConcurrentProcesses, locks.Lock(new LockingManagerSpecifier(new SystemId("DEV-A"), TestStack.Context("owner"))).Status.StatusData);
                var refused = locks.Lock(other);
                Assert.Equal(LockingManagerStatus.UnavailablebyAnotherUser, refused.Status.StatusData);
                Assert.False(refused.Status.IsSuccessful);
                // A non-owner's UnLock is refused with the same status and leaves the lock in
                // place, so the owner's UnLock on the next line still finds it.
                Assert.Equal(LockingManagerStatus.UnavailablebyAnotherUser, locks.UnLock(other).Status.StatusData);
                Assert.Equal(LockingManagerStatus.Unlocked, locks.UnLock(owner).Status.StatusData);
                // Once the owner has unlocked, another context sees the device as Unlocked.
                Assert.Equal(LockingManagerStatus.Unlocked, locks.QueryLockStatus(other).Status.StatusData);

                // Breaking a lock on an unlocked device reports LockNotFound and raises no
                // BreakLockEvent. In FfJobTests, breaking a held lock does raise one.
                var broken = locks.BreakLock(new BreakingLockSpecifier(device, TestStack.Context("other")));
                Assert.Equal(LockingManagerStatus.LockNotFound, broken.Status.StatusData);
                Assert.Empty(stack.Stack.Notifications.GetReported().OfType<BreakLockEvent>());
            }
        }

        [Fact]
        public void HsiWhoseProviderIsNotRegistered_SendEndsWithProviderNotFound()
        {
            var settings = TestStack.EmptySettings();
            // The HSI names TaskBasedTestHsiProvider, but the stack is built without a provider
            // list. The send then ends with PROVIDER_NOT_FOUND.
            settings.Hsis.Add(TestStack.Hsi("TB-1", typeof(TaskBasedTestHsiProvider), "DEV-A"));
            using (var stack = new TestStack(settings))
            {
                var result = stack.Send(new SendRequestSpecifier(new SystemId("DEV-A"), CommunicationJobTests.Request(1), TestStack.Context("operator")));

                Assert.Equal(StatusCodes.CommunicationManagerStatus.PROVIDER_NOT_FOUND, result.Status.StatusData);
            }
        }

        [Fact]
        public void RemovedHsiConfiguration_ShutsItsChannelDownAndLaterSendsFindNoConfiguration()
        {
            TaskBasedTestHsiProvider provider = null;
            var settings = TestStack.EmptySettings();
            settings.Hsis.Add(TestStack.Hsi("TB-1", typeof(TaskBasedTestHsiProvider), "DEV-A"));
            // The provider factory keeps the provider the stack creates, so the test can reach the
            // channel it builds.
            using (var stack = new TestStack(settings, s => new IHsiProvider[] { provider = new TaskBasedTestHsiProvider(s) }))
            {
                var context = TestStack.Context("operator");
                // provider.Comm is read only after this send succeeds, once Create has built the
                // channel.
                Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok,
                    stack.Send(new SendRequestSpecifier(new SystemId("DEV-A"), CommunicationJobTests.Request(1), context)).Status.StatusData);
                var channel = provider.Comm;

                // The configuration is removed through the HSI the resolver returns for TB-1. This
                // shuts the channel down. The later send fails with HSI_CONFIGURATION_NOT_FOUND
                // rather than HsiNotFound.
                stack.Stack.CommunicationBootstrapper.HsiConfigurations.RemoveConfig(stack.Stack.Resolver.FindHsi(new HsiSid("TB-1")));

                // The channel was captured before removal, and TestHsiComm.Shutdown leaves
                // WasShutDown true.
                Assert.True(channel.WasShutDown);
                Assert.Equal(StatusCodes.CommunicationManagerStatus.HSI_CONFIGURATION_NOT_FOUND,
                    stack.Send(new SendRequestSpecifier(new SystemId("DEV-A"), CommunicationJobTests.Request(2), context)).Status.StatusData);
            }
        }
    }
}
