using System;
using System.Linq;
using DeviceHost;
using HostRigs;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Xunit;

namespace ClientModel.Tests
{
    /// <summary>
    /// The tests that start DeviceHost's stack: one at a time, since the simulated FF segment and HART device are one per
    /// process.
    /// </summary>
    [CollectionDefinition("Device stack", DisableParallelization = true)]
    public class DeviceStackCollection
    {
    }

    /// <summary>
    /// DeviceHost's stack as it ships (DeviceHost.settings.xml) up to the client: the HART device PT-301 on the handheld's
    /// simulated HART master, the configuration engine, the information model and the client (DeviceClient).
    /// </summary>
    public sealed class DeviceStackFixture : StartedDeviceStack
    {
        public DeviceStackFixture()
            : base("ClientModel.Tests")
        {
        }

        public IModelFactory Models => Stack.Client.ModelFactory;

        public static DeviceSpecifier Hart => new DeviceSpecifier(new SystemId("PT-301"));
    }

    internal static class StatusText
    {
        /// <summary>A status with its inner statuses, for assertion messages.</summary>
        public static string Describe(this Velledex.CCS.Common.Status.Status status) =>
            status == null ? "(none)" : status.StatusData + "/" + status.StatusType +
                (status.InnerStatuses == null ? "" : " [" + string.Join(", ", status.InnerStatuses.Select(Describe)) + "]");
    }

    /// <summary>The client's jobs on the HART device PT-301, through the model factory DeviceHost's client start builds.</summary>
    [Collection("Device stack")]
    public class DeviceStackClientTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;

        public DeviceStackClientTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        private IOnlineDeviceView OnlineView() => _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new ModelContext());

        [Fact]
        public void ModelFactory_OnlineViewOfTheHartDevice_BrowsesItsTopLevelMenus()
        {
            var view = OnlineView();

            Assert.Equal(new SystemId("PT-301"), view.Id);
            var menus = view.GetTopLevelFunctionalGroups();
            Assert.True(menus.Status.IsSuccessful, menus.Status.Describe());
            var names = menus.ItemsList.Select(m => m.Data.BrowseName).ToList();
            Assert.Contains("device_root_menu", names);
            Assert.Contains("process_variables_root_menu", names);
            Assert.Contains("diagnostic_root_menu", names);
        }

        [Fact]
        public void ModelFactory_ForADeviceTheHostDoesNotHave_RefusesTheModel()
        {
            // the view's node is not found, so its initialization fails, the provider completes with no model and the factory refuses it
            Assert.Throws<ModelCreationException>(() =>
                _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("NO-SUCH-DEVICE")), new ModelContext()));
        }

        [Fact]
        public void Parameter_GetValue_ReadsTheDevice()
        {
            var parameter = OnlineView().GetParameter("pressure");
            Assert.True(parameter.Status.IsSuccessful, parameter.Status.Describe());

            var value = parameter.Data.GetValue(0);

            Assert.True(value.Status.IsSuccessful, value.Status.Describe());
            Assert.IsType<double>(Assert.IsType<Value>(value.Data).Data);
        }

        [Fact]
        public void EditView_SetValueAndExitEditMode_CommitsToTheDevice()
        {
            var context = new ModelContext();
            var access = _stack.Models.Create<IAccessControl, DeviceSpecifier>(DeviceStackFixture.Hart, context);
            var locked = access.InitLock();
            Assert.True(locked.Status.IsSuccessful, locked.Status.Describe());
            try
            {
                var enter = access.EnterEditMode();
                Assert.True(enter.Status.IsSuccessful, enter.Status.Describe());
                var state = access.GetAttribute("EditModeState");
                Assert.True(state.Status.IsSuccessful, state.Status.Describe());
                Assert.Equal(EditModeState.Editing, state.Data.Value);
                var edit = _stack.Models.Create<IOnlineDeviceEditView, DeviceSpecifier>(DeviceStackFixture.Hart, context);
                var message = edit.GetParameter("message");
                Assert.True(message.Status.IsSuccessful, message.Status.Describe());
                var set = message.Data.SetValue("WRITTEN BY THE CLIENT");
                Assert.True(set.Status.IsSuccessful, set.Status.Describe());

                var exit = access.ExitEditMode("commit");

                Assert.True(exit.Status.IsSuccessful, exit.Status.Describe());
            }
            finally
            {
                access.ExitLock();
            }
            var read = OnlineView().GetParameter("message").Data.GetValue(0);
            Assert.True(read.Status.IsSuccessful, read.Status.Describe());
            Assert.Equal("WRITTEN BY THE CLIENT", ((string)Assert.IsType<Value>(read.Data).Data).TrimEnd());
        }

        [Fact]
        public void TopLevelMenuUid_ThroughTheClientsConverter_BecomesLayoutObjects()
        {
            var menus = OnlineView().GetTopLevelFunctionalGroups();
            var configure = menus.ItemsList.Select(m => m.Data).Single(m => m.BrowseName == "device_root_menu");

            var uid = configure.GetUid();

            Assert.True(uid.Status.IsSuccessful, uid.Status.Describe());
            var items = uid.Data.GetItems();
            Assert.True(items.Status.IsSuccessful, items.Status.Describe());
            // the menu's UID XML holds the window, converted into its layout object with its label and its items
            var window = Assert.IsAssignableFrom<IUidWindow>(Assert.Single(items.ItemsList).Data);
            Assert.Equal("Configure", window.GetLabel().Data);
            var content = window.GetContent();
            Assert.True(content.Status.IsSuccessful, content.Status.Describe());
            Assert.NotEmpty(content.Data.GetItems().ItemsList);
        }
    }
}
