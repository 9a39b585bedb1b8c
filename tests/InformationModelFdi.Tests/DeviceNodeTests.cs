/*
 * Exercises device nodes over the fixture's simulated device, each test building a fresh
 * DeviceNode from the reference that SystemReferenceProvider lists under the device name. Every
 * Begin/End pair is driven by End, which blocks on the completion callback for at most the
 * fixture's timeout before calling the End method. The tests cover the owner's lock and edit mode,
 * breaking the lock as another user, and publishing to one node's subscribers after another node's
 * subscriber leaves. They also cover Direct Access through IDeviceNode and the refusals given to
 * other users or outside normal mode.
 */
using System;
using System.Linq;
using System.Threading;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Implementation;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// The device set and a device's node (108's DeviceNode over AccessControlNode): the host's devices listed by
    /// SystemReferenceProvider, the device's lock and edit mode, and Direct Access as 051's activities drive it through
    /// IDeviceNode.
    /// </summary>
    public class DeviceNodeTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;

        public DeviceNodeTests(DeviceFixture device)
        {
            _device = device;
        }

        /// <summary>
        /// The same string serves as the user context and the user name, so two different strings
        /// act as two different users when lock ownership is checked.
        /// </summary>
        private static CallContext As(string user) => new CallContext(new UserContext(user), "en", 0, user);

        /// <summary>
        /// The completion callback only sets the event, and the result is read through end once the
        /// wait ends.
        /// </summary>
        private static T End<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var done = new ManualResetEventSlim();
            var pending = begin(_ => done.Set(), null);
            // A call that completed without the callback having fired in time still passes; only a
            // call that is still pending after the timeout fails the test.
            Assert.True(done.Wait(DeviceFixture.Timeout) || pending.IsCompleted, "the call did not complete");
            return end(pending);
        }

        /// <summary>The device node the device set's reference names, made from the reference's node data as the node factory makes it.</summary>
        private DeviceNode NewDevice()
        {
            // Asks for every reference with no filter, and Single fails the test unless exactly
            // one reference carries the device's browse name.
            var reference = new SystemReferenceProvider(new DeviceCollectionService(_device.Settings))
                .GetAllReferenceInfos(null, DeviceFixture.NewContext(), new NullFilter())
                .Single(r => r.NodeInfo.BrowseName == DeviceFixture.DeviceName);
            // Checks that the node the reference describes is a DeviceNode, so building one here
            // matches what the reference would produce.
            Assert.Equal(typeof(DeviceNode), reference.NodeInfo.NodeType);
            return new DeviceNode(DeviceFixture.Data(reference.NodeInfo.BrowseName, reference.NodeInfo.Data), null, new ReferenceProviderManager(), null, null,
                _device.Stack.Logger, _device.Stack.Notifications, null, new ActivityTrackerProvider(_device.Stack.Logger));
        }

        [Fact]
        public void LockAndEditMode_ForTheLockOwner()
        {
            var device = NewDevice();
            var owner = As("operator");

            // Edit mode is entered only after the same user holds the lock.
            Assert.True(End((cb, s) => device.BeginLock(owner, cb, s), device.EndLock).IsSuccessful);
            Assert.True(device.GetLockStatus().IsLocked);
            Assert.True(End((cb, s) => device.BeginEnterEditMode(owner, cb, s), device.EndEnterEditMode).IsSuccessful);
            Assert.Equal(EditModeState.Editing, device.GetEditMode());

            // The exit result is kept so its status text becomes the assertion message if exiting
            // fails.
            var exit = End((cb, s) => device.BeginExitEditMode("done", owner, cb, s), device.EndExitEditMode);

            Assert.True(exit.Status.IsSuccessful, exit.Status.ToString());
            Assert.Equal(EditModeState.None, device.GetEditMode());
            Assert.True(End((cb, s) => device.BeginUnlock(owner, cb, s), device.EndUnlock).IsSuccessful);
            Assert.False(device.GetLockStatus().IsLocked);
        }

        [Fact]
        public void BreakLock_ByAnotherUser_EndsTheOwnersEditModeAndReleasesTheLock()
        {
            var device = NewDevice();
            var owner = As("operator");
            End((cb, s) => device.BeginLock(owner, cb, s), device.EndLock);
            End((cb, s) => device.BeginEnterEditMode(owner, cb, s), device.EndEnterEditMode);

            // A second user breaks the owner's lock while the owner is still editing, and the node
            // is expected to leave edit mode and be unlocked.
            Assert.True(End((cb, s) => device.BeginBreakLock(As("maintenance"), cb, s), device.EndBreakLock).IsSuccessful);
            Assert.Equal(EditModeState.None, device.GetEditMode());
            Assert.False(device.GetLockStatus().IsLocked);
        }

        /// <summary>A client's publish callback: keeps the publish states it is sent.</summary>
        private sealed class Client : Velledex.CCS.Configuration.Interfaces.IConfigurationPublishing
        {
            /// <summary>
            /// Holds the PublishState of each result in the order the results arrive.
            /// </summary>
            public readonly System.Collections.Generic.List<object> Published = new System.Collections.Generic.List<object>();

            public void Publish(Velledex.CCS.Configuration.Interfaces.Results.PublishResult publishResult) => Published.Add(publishResult.PublishState);
        }

        [Fact]
        public void LockAndEditModeSubscribers_AreStillTold_AfterTheSubscriberOfAnotherNodeUnsubscribes()
        {
            var owner = As("operator");
            // Two separate nodes over the same device, so a subscription on one can be removed
            // while the other's stays.
            var (first, second) = (NewDevice(), NewDevice());
            var told = new System.Collections.Generic.List<Client>();
            // For each provider and attribute, both nodes are subscribed, then the first node's
            // subscription is removed, and only the second node's client is kept for checking.
            foreach (var (provider, attribute) in new (ISubscriptionProvider, string)[]
            {
                (new LockStatusAttributeProvider(new PublishHandlerFactory(_device.Stack.Logger)), "LockStatus"),
                (new AccessControlAttributeProvider(new PublishHandlerFactory(_device.Stack.Logger)), "EditModeState"),
            })
            {
                var (firstClient, secondClient) = (new Client(), new Client());
                // The state returned by subscribing is what identifies this subscription when it
                // is removed below.
                var firstSubscription = End((cb, s) => provider.BeginSubscribe(first, new NodeConfiguration(first.SystemId, attribute, 0, owner, firstClient, "first", _device.Stack.DeviceInformation), cb, s), provider.EndSubscribe);
                End((cb, s) => provider.BeginSubscribe(second, new NodeConfiguration(second.SystemId, attribute, 0, owner, secondClient, "second", _device.Stack.DeviceInformation), cb, s), provider.EndSubscribe);
                Assert.True(End((cb, s) => provider.BeginUnsubscribe(first, attribute, firstSubscription.GetState(), owner, cb, s), provider.EndUnsubscribe).GetStatus().IsSuccessful);
                told.Add(secondClient);
            }

            Assert.True(End((cb, s) => second.BeginLock(owner, cb, s), second.EndLock).IsSuccessful);
            Assert.True(End((cb, s) => second.BeginEnterEditMode(owner, cb, s), second.EndEnterEditMode).IsSuccessful);

            // The state tag given in the second node's NodeConfiguration comes back as the
            // PublishState, so each kept client must have been sent "second" at least once after
            // the lock and edit mode changes.
            Assert.All(told, client => Assert.Contains("second", client.Published));
        }

        [Fact]
        public void DirectAccess_IsEnteredAndLeftByTheLockOwner_AndHoldsTheLock()
        {
            var device = NewDevice();
            var owner = As("operator");
            // Direct Access is entered only through IDeviceNode.Lock, and only after the
            // asynchronous lock is already held.
            End((cb, s) => device.BeginLock(owner, cb, s), device.EndLock);

            ((IDeviceNode)device).Lock(owner.UserContext);

            Assert.Equal(DeviceNodeState.DirectAccess, ((IDeviceNode)device).NodeState());
            Assert.True(((IDeviceNode)device).GetStatus(owner.UserContext).IsSuccessful);
            // While Direct Access is active, the ordinary unlock is refused with
            // DeviceInDirectAccess and the lock stays held.
            var unlock = End((cb, s) => device.BeginUnlock(owner, cb, s), device.EndUnlock);
            Assert.Equal(StatusCodes.InformationModelStatus.DeviceInDirectAccess, unlock.StatusData);
            Assert.True(device.GetLockStatus().IsLocked);

            ((IDeviceNode)device).Unlock(owner.UserContext);

            Assert.Equal(DeviceNodeState.Normal, ((IDeviceNode)device).NodeState());
            // Once IDeviceNode.Unlock returns the node to Normal, the same ordinary unlock
            // succeeds.
            Assert.True(End((cb, s) => device.BeginUnlock(owner, cb, s), device.EndUnlock).IsSuccessful);
        }

        [Fact]
        public void OtherUsers_AreRefusedTheLockEditModeAndDirectAccess()
        {
            var device = NewDevice();
            var owner = As("operator");
            var other = As("maintenance");
            End((cb, s) => device.BeginLock(owner, cb, s), device.EndLock);

            // A lock held by the owner gives another user FdiLockAlreadyTaken, while the owner
            // locking a second time gets FdiLockAlreadyOwned.
            Assert.Equal(StatusCodes.InformationModelStatus.FdiLockAlreadyTaken, End((cb, s) => device.BeginLock(other, cb, s), device.EndLock).StatusData);
            Assert.Equal(StatusCodes.InformationModelStatus.FdiLockAlreadyOwned, End((cb, s) => device.BeginLock(owner, cb, s), device.EndLock).StatusData);
            Assert.Equal(StatusCodes.InformationModelStatus.FdiLockAlreadyTaken, End((cb, s) => device.BeginEnterEditMode(other, cb, s), device.EndEnterEditMode).StatusData);
            Assert.Equal(StatusCodes.InformationModelStatus.FdiLockAlreadyTaken, End((cb, s) => device.BeginUnlock(other, cb, s), device.EndUnlock).StatusData);

            // Unlike the asynchronous calls, IDeviceNode.Lock reports a refusal by throwing a
            // StatusException that carries NotLockOwner.
            var refused = Assert.Throws<StatusException>(() => ((IDeviceNode)device).Lock(other.UserContext));
            Assert.Equal(StatusCodes.InformationModelStatus.NotLockOwner, refused.Status.StatusData);
            Assert.Equal(StatusCodes.InformationModelStatus.NotLockOwner, ((IDeviceNode)device).GetStatus(other.UserContext).StatusData);
            Assert.Equal(DeviceNodeState.Normal, ((IDeviceNode)device).NodeState());
        }

        [Fact]
        public void DirectAccess_IsRefusedOutsideNormalMode()
        {
            var device = NewDevice();
            var owner = As("operator");
            End((cb, s) => device.BeginLock(owner, cb, s), device.EndLock);

            // The first Status() call succeeds and moves the node into DeletingDevice, and a
            // second call then answers AlreadyActive.
            Assert.True(((IDeviceNode)device).Status().IsSuccessful);
            Assert.Equal(DeviceNodeState.DeletingDevice, ((IDeviceNode)device).NodeState());
            Assert.Equal(StatusCodes.InformationModelStatus.AlreadyActive, ((IDeviceNode)device).Status().StatusData);

            // In DeletingDevice, Lock is refused with InvalidState and Unlock also throws, and
            // neither of them changes the node's state.
            var refused = Assert.Throws<StatusException>(() => ((IDeviceNode)device).Lock(owner.UserContext));
            Assert.Equal(StatusCodes.InformationModelStatus.InvalidState, refused.Status.StatusData);
            Assert.Throws<StatusException>(() => ((IDeviceNode)device).Unlock(owner.UserContext));
            Assert.Equal(DeviceNodeState.DeletingDevice, ((IDeviceNode)device).NodeState());
        }
    }
}
