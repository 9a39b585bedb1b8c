/*
 * Builds an ActionHandler with a real CallContextManager and ConfigActivityManager and stubs for
 * the rest, then starts a method action on a device workspace and keeps its running id. It then
 * cancels an action id the handler never issued. That cancel must throw, and the running action
 * must stay registered: the activity manager still refuses an Upload check-in, and cancelling the
 * real id still succeeds.
 */
using System;
using DeviceHost;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.ActionHandler;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace ConfigurationManager.Tests
{
    /// <summary>
    /// 137's ActionHandler with 137's CallContextManager and ConfigActivityManager behind a director
    /// double; the description service, the scheduler and the UI callback are doubles.
    /// </summary>
    public class ActionHandlerTests
    {
        private static readonly Status Good = new Status(null, StatusType.Success, true);

        [Fact]
        public void Cancelling_an_unknown_action_leaves_the_running_user_action_counted_and_cancellable()
        {
            var logger = new RecordingLogger();
            var callContexts = new CallContextManager(logger);
            var activities = new ConfigActivityManager();
            // The director stub dispatches on member name. The get_ConfigActivityManager getter
            // returns the real activity manager, and any member ending in "Communication" returns
            // the success status. AddWorkspaces returns a Method workspace handle with id 9, and
            // every other call returns null.
            var director = Stub.Of<IWorkspaceDirector>(c =>
                c.MethodName == "get_ConfigActivityManager" ? activities
                : c.MethodName.EndsWith("Communication") ? Good
                : c.MethodName == "AddWorkspaces" ? (object)new WorkspaceHandle(9, WorkspaceId.Method) : null);
            var handler = new ActionHandler(Stub.Of<ICircularDependencyChecker>(c => null), Stub.Of<IEddService>(c => null), new DeviceOnlineView(new SystemId("hart-1")),
                director, Stub.Of<IDynamicVariableScheduler>(c => null), null, null, callContexts, Stub.Of<IReferenceBuilderLocator>(c => null), logger,
                null, null, null, Stub.Of<IActionModifier>(c => null), null);
            // Set after construction and before BeginInvokeAction; every workspace the factory
            // makes is a commit workspace stub that answers null to each call.
            handler.SetWorkspaceFactory(Stub.Of<IWorkspaceFactory>(c => Stub.Of<ICommitWorkspace>(w => null)));
            var context = new DefaultCallContext(new UserContext("operator"), "test");
            var method = new IdedNonValueItemReferenceIdentifier(0x4100, ItemTypeEnum.Method);
            var started = handler.BeginInvokeAction(new InvokeActionSpecifier(method, null, Stub.Of<IActionConfigureCallback>(c => null), null, context),
                new WorkspaceHandle(1, WorkspaceId.Device), new CallHandleContext(0, context), ar => { }, null);
            // The id from EndInvokeAction is the only one the handler knows; it is used again at
            // the end.
            var running = handler.EndInvokeAction(started).RunningActionId;

            Assert.Throws<StatusException>(() => handler.CancelAction(new CancelActionSpecifier(new ActionId("unknown"), context), new CallHandleContext(0, context)));

            // The Upload check-in is refused because the running user action still holds its
            // activity, so the failed cancel must not have released it.
            Assert.False(activities.CheckInActivity(ConfigActivity.Upload).IsSuccessful);
            // The rejected cancel left the real action registered, so cancelling it by its own id
            // still succeeds.
            Assert.True(handler.CancelAction(new CancelActionSpecifier(running, context), new CallHandleContext(0, context)).Status.IsSuccessful);
        }
    }
}
