/*
 * Runs the whole lock, edit, write and commit cycle on PT-301 against the device stack shared by
 * the class fixture, then reads the tag back through a fresh online view. The node model factory
 * gets online creators for access control and views, and the administrator works on the
 * access-control model the factory returns. The order of calls matters: lock, enter edit mode,
 * subscribe to the modified-variable list, write the tag, ask for pre-commit actions, then exit
 * edit mode with "commit". The lock is released in the finally block, so a failed assertion inside
 * the edit still reaches ExitLock before the test ends.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceHost;
using HostRigs;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.DeviceModel.Core.DeviceModelServices;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace DeviceModel.Tests
{
    /// <summary>DeviceHost's stack as it ships (DeviceHost.settings.xml) up to the client, with the HART device PT-301.</summary>
    public sealed class DeviceStackFixture : StartedDeviceStack
    {
        public DeviceStackFixture()
            : base("DeviceModel.Tests")
        {
        }
    }

    /// <summary>
    /// The screens' node model factory and device administrator on the client model of PT-301, with the factory's
    /// online creators registered as the device screens' bootstrapper registers them.
    /// </summary>
    public class DeviceStackAdministrationTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;
        private readonly ListLogger _logger = new ListLogger();

        public DeviceStackAdministrationTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        /// <summary>
        /// Turns the administrator's edit-in-progress callback into a task the test can await. Only
        /// a true notification completes it, and TrySetResult keeps a repeated notification from
        /// throwing. RunContinuationsAsynchronously keeps the awaiting test from resuming on the
        /// notifying thread inside Notify.
        /// </summary>
        private sealed class EditNotification : IEditInProgressNotificationCallback
        {
            public readonly TaskCompletionSource<bool> InProgress = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            public void Notify(bool isEditInProgress)
            {
                if (isEditInProgress)
                {
                    InProgress.TrySetResult(true);
                }
            }
        }

        /// <summary>
        /// Flattens a status and its inner statuses, recursively, into "data/type [inner, ...]" for
        /// assertion messages. A null status reads "(none)" and a null inner list adds nothing, so
        /// a failure message never throws while it is being built.
        /// </summary>
        private static string Describe(Velledex.CCS.Common.Status.Status status) =>
            status == null ? "(none)" : status.StatusData + "/" + status.StatusType +
                (status.InnerStatuses == null ? "" : " [" + string.Join(", ", status.InnerStatuses.Select(Describe)) + "]");

        [Fact]
        public async Task LockEditSetAndCommit_WritesTheTagToTheDevice()
        {
            var models = _stack.Stack.Client.ModelFactory;
            var factory = new NodeModelFactory(_logger);
            factory.RegisterAccessControl(ViewDataSource.Online, (id, context) => models.Create<IAccessControl, DeviceSpecifier>(new DeviceSpecifier(id), context));
            // The Editing state yields the editable online view and every other state the
            // read-only one; the cast to IView gives both branches of the conditional one type.
            factory.RegisterView(ViewDataSource.Online, (editState, id, context) => editState == EditModeState.Editing
                ? models.Create<IOnlineDeviceEditView, DeviceSpecifier>(new DeviceSpecifier(id), context)
                : (IView)models.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(id), context));
            // Mocked so the test can later verify which variable names the administrator passes to
            // the pre-commit actions.
            var commitActions = new Mock<IPrePostCommitActionService>();
            var administrator = new DeviceModelAdministrator(_logger, commitActions.Object, new HostEventAggregator());
            var pt301 = new SystemId("PT-301");
            var modelContext = new ModelContext();

            var access = factory.CreateDeviceAccessControlModel(ViewDataSource.Online, pt301, modelContext);
            Assert.NotNull(access);
            var locked = await administrator.InitLockAsync(access);
            Assert.True(locked.IsSuccessful, Describe(locked));
            try
            {
                var entered = await administrator.EnterEditMode(access);
                Assert.True(entered.IsSuccessful, Describe(entered));
                var edit = factory.CreateDeviceViewModel(EditModeState.Editing, ViewDataSource.Online, pt301, modelContext);
                Assert.IsAssignableFrom<IOnlineDeviceEditView>(edit);
                // The modified-variable list is published after the write: the notice says an edit is in progress and the
                // list the administrator hands to the pre-commit actions names the tag.
                var notice = new EditNotification();
                var subscribed = await administrator.SubscribeToModifiedVariableListAsync(edit, notice);
                Assert.True(subscribed.IsSuccessful, Describe(subscribed));

                var tag = edit.GetParameter("tag");
                Assert.True(tag.Status.IsSuccessful, Describe(tag.Status));
                var set = tag.Data.SetValue("PT-302");
                Assert.True(set.Status.IsSuccessful, Describe(set.Status));
                // Waits up to 60 seconds for the in-progress notice. WhenAny returns the notice's
                // task only if it finished first; otherwise it returns the delay task and the
                // assertion fails.
                Assert.Same(notice.InProgress.Task, await Task.WhenAny(notice.InProgress.Task, Task.Delay(TimeSpan.FromSeconds(60))));
                // Must follow the notice, because the list handed to the pre-commit actions is the
                // one published after the write.
                await administrator.GetPreCommitActions(edit, pt301);
                commitActions.Verify(c => c.GetPreCommitActions(It.Is<System.Collections.Generic.List<string>>(n => n.Contains("tag")), pt301));

                // Exiting edit mode with "commit" is the step that writes the edited tag to the
                // device.
                var committed = await administrator.ExitEditMode(access, "commit");

                Assert.True(committed.Status.IsSuccessful, Describe(committed.Status));
                await administrator.UnsubscribeFromModifiedVariableListAsync(edit);
            }
            finally
            {
                await administrator.ExitLock(access);
            }

            // A new view in EditModeState.None, requested after the lock is released, reads the
            // committed value. TrimEnd lets trailing blanks in the returned string pass the
            // comparison with "PT-302".
            var online = factory.CreateDeviceViewModel(EditModeState.None, ViewDataSource.Online, pt301, modelContext);
            var read = online.GetParameter("tag").Data.GetValue(0);
            Assert.True(read.Status.IsSuccessful, Describe(read.Status));
            Assert.Equal("PT-302", ((string)Assert.IsType<Value>(read.Data).Data).TrimEnd());
        }
    }
}
