using System;
using System.Threading;
using System.Threading.Tasks;
using DeviceHost;
using HostRigs;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.DeviceModelServices;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.NodeInformation;
using Velledex.DeviceScreens.ViewModel.NodeModelHandler;
using Velledex.DeviceScreens.ViewModel.UtilityViewModel;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    /// <summary>
    /// A device screen's cancel on PT-301 of DeviceHost's stack (DeviceHost.settings.xml): the screen's save/cancel
    /// services, the device node's handler, the node model factory with the online creators the bootstrapper registers and
    /// the device model administrator.
    /// </summary>
    public sealed class DeviceStackSaveCancelTests : StartedDeviceStack
    {
        public DeviceStackSaveCancelTests()
            : base("DeviceScreensViewModel.Tests")
        {
        }

        private string ReadTag(IView view)
        {
            var read = view.GetParameter("tag").Data.GetValue(0);
            Assert.True(read.Status.IsSuccessful);
            return ((string)Assert.IsType<Value>(read.Data).Data).TrimEnd();
        }

        [Fact]
        public async Task Cancel_RevertsTheEditedTag_AndEndsTheEdit()
        {
            var models = Stack.Client.ModelFactory;
            var logger = Mock.Of<ILogger>();
            var factory = new NodeModelFactory(logger);
            factory.RegisterAccessControl(ViewDataSource.Online, (id, context) => models.Create<IAccessControl, DeviceSpecifier>(new DeviceSpecifier(id), context));
            factory.RegisterView(ViewDataSource.Online, (editState, id, context) => editState == EditModeState.Editing
                ? models.Create<IOnlineDeviceEditView, DeviceSpecifier>(new DeviceSpecifier(id), context)
                : (IView)models.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(id), context));
            var events = new EventAggregator();
            var administrator = new DeviceModelAdministrator(logger, Mock.Of<IPrePostCommitActionService>(), events);
            var permission = Mock.Of<IDevicePermissionResult>(p => p.Permission == DevicePermission.HasPermission);
            var access = Mock.Of<IDeviceScreenAccessServices>(a => a.CanWriteOnDevice(It.IsAny<SystemId>(), It.IsAny<ViewDataSource>()) == permission);
            var node = new NodeDetails { NodeSystemId = new SystemId("PT-301"), NodeViewDataSource = ViewDataSource.Online, DeviceProtocol = Protocol.Hart, DeviceTag = "PT-301" };
            var errorHandler = Mock.Of<IDeviceScreenErrorHandler>();
            var handler = new DeviceNodeModelHandler(node, factory, new ModelContext(), logger, errorHandler, access, Mock.Of<IContainerDefaultLabelProvider>(),
                Mock.Of<IDeviceTypeInfoProvider>(), administrator, Mock.Of<IDeviceConnectionStatusServiceAdministrator>(), events);
            var screen = new Mock<ISaveCancelCallback>();
            // No electronic signature service: its contract names a WPF Window, which Mono cannot load; only a save asks it.
            var services = new SaveCancelServices(logger, errorHandler, new DeviceMessenger(), screen.Object, null, null);
            Assert.True((await handler.InitializeDataAsync()).IsSuccessful);
            try
            {
                string before = ReadTag(handler.DeviceView);
                Assert.True((await handler.EnterEditModeAsync()).IsSuccessful);
                Assert.True(handler.DeviceView.GetParameter("tag").Data.SetValue("PT-399").Status.IsSuccessful);
                Assert.Equal("PT-399", ReadTag(handler.DeviceView));
                // A screen cancels an edit it has been told of: the modified-variable list's publication comes asynchronously.
                Assert.True(SpinWait.SpinUntil(() => handler.EditInProgress, TimeSpan.FromSeconds(60)));

                Assert.True((await services.HandleServiceOperation(new CancelChangesData(handler))).IsSuccessful);

                Assert.False(handler.IsInEditState());
                Assert.False(services.IsEditInProgress);
                screen.Verify(s => s.UpdateSaveAndCancelButton(false));
                Assert.Equal(before, ReadTag(handler.DeviceView));
                // The edit is dropped, not only hidden from the read view: a new edit starts from the device's value.
                Assert.True((await handler.EnterEditModeAsync()).IsSuccessful);
                Assert.Equal(before, ReadTag(handler.DeviceView));
            }
            finally
            {
                await handler.CancelChangesAsync();
                await handler.ExitLockAsync();
            }
        }
    }
}
