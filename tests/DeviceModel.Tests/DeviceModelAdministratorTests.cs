/*
 * Drives DeviceModelAdministrator against mocked access control and online views. The tests show
 * when a lock, edit mode or modified-variable subscription goes to the device and when it reuses
 * or refuses. Within one administrator, a second lock or edit mode on the same device reuses the
 * first. A failed lock stays until an unlock succeeds, and aborting or committing outside edit
 * mode never reaches the device. Modified-variable subscriptions are counted per view: only the
 * first subscribe and the last unsubscribe reach the view. Published lists count as edits only
 * when they contain something other than item directories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceModel.Core.DeviceModelServices;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Xunit;

namespace DeviceModel.Tests
{
    /// <summary>
    /// Lock, edit mode, modified-variable list and commit of a device, through the administrator
    /// the screens share, against the client's access control and view.
    /// </summary>
    public class DeviceModelAdministratorTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        /// <summary>
        /// One logger per test instance, since xUnit creates a new instance of the class for each
        /// test.
        /// </summary>
        private readonly ListLogger logger = new ListLogger();

        private static SingleResult<string> Done() => new SingleResult<string>("done");

        /// <summary>
        /// A failed status with a result value attached, so the administrator has to go by the
        /// status, not by the presence of a value.
        /// </summary>
        private static SingleResult<string> Failed() => new SingleResult<string>(new Status(null, StatusType.Failure, false), "refused");

        /// <summary>
        /// Each call gets its own mock, but all report the same BrowsePath by default; that shared
        /// path is what lets the first test's second mock be treated as the already locked device.
        /// </summary>
        private static Mock<IAccessControl> AccessControl(string path = HartDevice.Path)
        {
            var accessControl = new Mock<IAccessControl>();
            accessControl.SetupGet(a => a.BrowsePath).Returns(path);
            accessControl.Setup(a => a.InitLock()).Returns(Done());
            accessControl.Setup(a => a.ExitLock()).Returns(Done());
            accessControl.Setup(a => a.EnterEditMode()).Returns(Done());
            accessControl.Setup(a => a.AbortEditMode()).Returns(Done());
            accessControl.Setup(a => a.ExitEditMode(It.IsAny<string>()))
                .Returns(new ExitEditModeResult(new Status(null, StatusType.Success, true), new List<ViewErrorDetail>()));
            return accessControl;
        }

        /// <summary>
        /// Only the Name and Class attributes are set up; any other attribute returns the mock's
        /// default.
        /// </summary>
        private static IParameter Parameter(string name, ulong parameterClass)
        {
            var parameter = new Mock<IParameter>();
            parameter.Setup(p => p.GetAttribute("Name")).Returns(new SingleResult<AttributeValue>(new AttributeValue("Name", name)));
            parameter.Setup(p => p.GetAttribute("Class")).Returns(new SingleResult<AttributeValue>(new AttributeValue("Class", parameterClass)));
            return parameter.Object;
        }

        private sealed class EditNotification : IEditInProgressNotificationCallback
        {
            public readonly BlockingQueue Calls = new BlockingQueue();

            /// <summary>
            /// Each notification is queued, so the tests see every edit-in-progress change in
            /// order.
            /// </summary>
            public void Notify(bool isEditInProgress) => Calls.Add(isEditInProgress);
        }

        internal sealed class BlockingQueue
        {
            private readonly System.Collections.Concurrent.BlockingCollection<bool> items = new System.Collections.Concurrent.BlockingCollection<bool>();

            public void Add(bool item) => items.Add(item);

            public bool Take()
            {
                // Blocks up to 30 seconds; notifications can arrive on another thread after
                // Publish returns.
                Assert.True(items.TryTake(out bool item, Wait), "no notification arrived");
                return item;
            }
        }

        [Fact]
        public async Task LockEditAndCommit_GoThroughTheAccessControlOnce()
        {
            var commitActions = new Mock<IPrePostCommitActionService>();
            commitActions.Setup(c => c.GetPreCommitActions(It.IsAny<List<string>>(), It.IsAny<SystemId>()))
                .Returns<List<string>, SystemId>((names, id) => Task.FromResult(names.Select(n => "pre:" + n).ToList()));
            var administrator = new DeviceModelAdministrator(logger, commitActions.Object, new HostEventAggregator());
            var accessControl = AccessControl();

            // Two screens on one device: the second lock and edit mode reuse the first.
            Assert.True((await administrator.InitLockAsync(accessControl.Object)).IsSuccessful);
            // The second lock uses a separate mock with the same path and succeeds; InitLock is
            // then verified once on the first mock.
            Assert.True((await administrator.InitLockAsync(AccessControl().Object)).IsSuccessful);
            Assert.True((await administrator.EnterEditMode(accessControl.Object)).IsSuccessful);
            Assert.True((await administrator.EnterEditMode(accessControl.Object)).IsSuccessful);
            accessControl.Verify(a => a.InitLock(), Times.Once);
            accessControl.Verify(a => a.EnterEditMode(), Times.Once);

            // The modified-variable list of the view: edits in progress once the device publishes them.
            IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult> publisher = null;
            var view = HartDevice.OnlineView();
            // The callback keeps the publisher the administrator subscribes with, so the test can
            // publish modified lists through it later.
            view.Setup(v => v.SubscribeToModifiedVariableList(It.IsAny<IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult>>(), null))
                .Callback<IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult>, object>((p, s) => publisher = p)
                .Returns(new SingleResult<SubscriptionId>(new SubscriptionId(new SystemId("PT-301"))));
            var notification = new EditNotification();
            Assert.True((await administrator.SubscribeToModifiedVariableListAsync(view.Object, notification)).IsSuccessful);

            var modified = new ResultList<IParameter>();
            modified.AddSingleResult(new SingleResult<IParameter>(Parameter("UPPER_RANGE_VALUE", (ulong)ClassEnum.Device)));
            // A plain device-class parameter counts as an edit, so the notification reports true.
            publisher.Publish(new PublishModifiedVariableListResult { ParameterResultList = modified, Timestamp = DateTime.UtcNow });
            Assert.True(notification.Calls.Take());

            // The names come from the last published list: UPPER_RANGE_VALUE becomes
            // "pre:UPPER_RANGE_VALUE".
            Assert.Equal(new[] { "pre:UPPER_RANGE_VALUE" }, await administrator.GetPreCommitActions(view.Object, new SystemId("PT-301")));

            // Commit: the edits are written through the access control with the service reason.
            var committed = await administrator.ExitEditMode(accessControl.Object, "calibration");
            Assert.True(committed.Status.IsSuccessful);
            // The reason is passed to the access control unchanged.
            accessControl.Verify(a => a.ExitEditMode("calibration"), Times.Once);

            // Out of edit mode, a second commit reaches nothing.
            Assert.False((await administrator.ExitEditMode(accessControl.Object, "again")).Status.IsSuccessful);
            // The count is still one, so the second commit was refused without calling the access
            // control.
            accessControl.Verify(a => a.ExitEditMode(It.IsAny<string>()), Times.Once);

            Assert.True((await administrator.ExitLock(accessControl.Object)).IsSuccessful);
            Assert.True((await administrator.InitLockAsync(accessControl.Object)).IsSuccessful);
            // The unlock cleared the lock, so the next lock goes to the device again, making two
            // calls in all.
            accessControl.Verify(a => a.InitLock(), Times.Exactly(2));
        }

        [Fact]
        public async Task FailedLockIsKeptUntilAnUnlockSucceeds()
        {
            var administrator = new DeviceModelAdministrator(logger);
            var accessControl = AccessControl();
            accessControl.Setup(a => a.InitLock()).Returns(Failed());

            // A failed lock is remembered.
            Assert.False((await administrator.InitLockAsync(accessControl.Object)).IsSuccessful);
            accessControl.Setup(a => a.InitLock()).Returns(Done());
            // Even though the device would now accept, the administrator still refuses the lock.
            Assert.False((await administrator.InitLockAsync(accessControl.Object)).IsSuccessful);

            accessControl.Setup(a => a.ExitLock()).Returns(Failed());
            Assert.False((await administrator.ExitLock(accessControl.Object)).IsSuccessful);
            // A refused unlock keeps the failed state, so locking still fails.
            Assert.False((await administrator.InitLockAsync(accessControl.Object)).IsSuccessful);

            accessControl.Setup(a => a.ExitLock()).Returns(Done());
            Assert.True((await administrator.ExitLock(accessControl.Object)).IsSuccessful);
            // Only a successful unlock clears the failure, after which the lock succeeds.
            Assert.True((await administrator.InitLockAsync(accessControl.Object)).IsSuccessful);
        }

        [Fact]
        public async Task AbortEditMode_RevertsOnlyADeviceInEditMode()
        {
            var administrator = new DeviceModelAdministrator(logger);
            var accessControl = AccessControl();

            // Not in edit mode: reported as done, the device is not asked.
            Assert.True((await administrator.AbortEditMode(accessControl.Object)).IsSuccessful);
            // No edit mode was entered, so the abort is answered as done without calling the
            // device.
            accessControl.Verify(a => a.AbortEditMode(), Times.Never);

            await administrator.EnterEditMode(accessControl.Object);
            accessControl.Setup(a => a.AbortEditMode()).Returns(Failed());
            // The device refuses the abort, and the failure is reported.
            Assert.False((await administrator.AbortEditMode(accessControl.Object)).IsSuccessful);

            // A refused abort leaves the device in edit mode: the next abort goes to the device again.
            accessControl.Setup(a => a.AbortEditMode()).Returns(Done());
            Assert.True((await administrator.AbortEditMode(accessControl.Object)).IsSuccessful);
            // Two calls in all: the refused abort left the device in edit mode, so the second
            // abort went to the device too.
            accessControl.Verify(a => a.AbortEditMode(), Times.Exactly(2));

            // Aborted: edit mode can be entered anew.
            await administrator.EnterEditMode(accessControl.Object);
            // Two calls to EnterEditMode show the successful abort left edit mode, so the device
            // is asked again.
            accessControl.Verify(a => a.EnterEditMode(), Times.Exactly(2));
        }

        [Fact]
        public async Task ModifiedVariableList_IsSharedPerView_AndItemDirectoriesAreNoEdits()
        {
            var administrator = new DeviceModelAdministrator(logger, Mock.Of<IPrePostCommitActionService>(), new HostEventAggregator());
            IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult> publisher = null;
            var unsubscribed = new ManualResetEventSlim();
            var view = HartDevice.OnlineView();
            view.Setup(v => v.SubscribeToModifiedVariableList(It.IsAny<IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult>>(), null))
                .Callback<IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult>, object>((p, s) => publisher = p)
                .Returns(new SingleResult<SubscriptionId>(new SubscriptionId(new SystemId("PT-301"))));
            view.Setup(v => v.Unsubscribe(It.IsAny<SubscriptionId>())).Callback(() => unsubscribed.Set()).Returns(Done());
            var notification = new EditNotification();

            await administrator.SubscribeToModifiedVariableListAsync(view.Object, notification);
            // A second screen subscribes to the same view with its own notification.
            await administrator.SubscribeToModifiedVariableListAsync(view.Object, new EditNotification());
            // Only one subscription reaches the view; the second screen shares it.
            view.Verify(v => v.SubscribeToModifiedVariableList(It.IsAny<IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult>>(), null), Times.Once);

            // Only an item directory in the list: nothing is being edited.
            var directoryOnly = new ResultList<IParameter>();
            // The parameter's class combines ItemDirectory with Device; the ItemDirectory bit
            // alone is enough for it not to count as an edit.
            directoryOnly.AddSingleResult(new SingleResult<IParameter>(Parameter("DIRECTORY", (ulong)(ClassEnum.ItemDirectory | ClassEnum.Device))));
            publisher.Publish(new PublishModifiedVariableListResult { ParameterResultList = directoryOnly, Timestamp = DateTime.UtcNow });
            // The first subscriber's notification reports false, meaning nothing is being edited.
            Assert.False(notification.Calls.Take());

            // The second screen's unsubscribe keeps the device subscription; the last one ends it.
            await administrator.UnsubscribeFromModifiedVariableListAsync(view.Object);
            // Waiting 200 ms without a signal shows the first unsubscribe did not reach the view.
            Assert.False(unsubscribed.Wait(TimeSpan.FromMilliseconds(200)));
            await administrator.UnsubscribeFromModifiedVariableListAsync(view.Object);
            // The second unsubscribe releases the last holder, and the view's Unsubscribe is
            // called.
            Assert.True(unsubscribed.Wait(Wait));
        }
    }
}
