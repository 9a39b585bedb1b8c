using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceHost;
using HostRigs;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace UidRendererImplementations.Tests
{
    /// <summary>The tests that start DeviceHost's stack: one at a time, since its simulated devices are one per process.</summary>
    [CollectionDefinition("Device stack", DisableParallelization = true)]
    public class DeviceStackCollection
    {
    }

    /// <summary>DeviceHost's stack as it ships (DeviceHost.settings.xml) up to the client, with the HART device PT-301.</summary>
    public sealed class DeviceStackFixture : StartedDeviceStack
    {
        public DeviceStackFixture()
            : base("UidRendererImplementations.Tests")
        {
        }
    }

    /// <summary>097's renderer on a menu UID the client gives for the simulated HART device PT-301.</summary>
    [Collection("Device stack")]
    public class DeviceStackRendererTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;

        public DeviceStackRendererTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        [Fact]
        public async Task BootstrapOfTheHartDevicesRootMenuFromTheClient_BuildsItsWindowPageGroupAndParameters()
        {
            var top = await BootstrapRootMenuAsync();

            // the menu's window is the top level; its content is the menu's page, group, parameters and method, in order
            Assert.Equal("Configure", top.Label);
            Assert.Collection(top.ItemList,
                item => Assert.Equal("Device information", Assert.IsType<PageContainerViewModel>(item).Label),
                item => Assert.Equal("Range", Assert.IsType<GroupContainerViewModel>(item).Label),
                item => Assert.Equal("Tag", Assert.IsType<PackedAsciiStringParameterViewModel>(item).Label),
                item => Assert.Equal("Descriptor", Assert.IsType<PackedAsciiStringParameterViewModel>(item).Label),
                item => Assert.Equal("Message", Assert.IsType<PackedAsciiStringParameterViewModel>(item).Label),
                item => Assert.Equal("Date", Assert.IsType<DateParameterViewModel>(item).Label),
                item => Assert.IsType<ActionViewModel>(item));
        }

        [Fact]
        public async Task RootMenusParameters_ShowTheDevicesValueOnceTheRendererSubscribes()
        {
            var top = await BootstrapRootMenuAsync();
            var tag = (PackedAsciiStringParameterViewModel)top.ItemList.Single(item => (item as PackedAsciiStringParameterViewModel)?.Label == "Tag");

            // the device's tag, read from the device, reaches the view model by its subscription, which starts only
            // after its Class attribute (a ClassEnum) is resolved
            var read = _stack.Stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("PT-301")), new ModelContext()).GetParameter("tag").Data.GetValue(0);
            Assert.True(read.Status.IsSuccessful);
            Assert.True(await Renderer.EventuallyAsync(() => tag.Value.Data != null), "the tag parameter got no value");
            Assert.Equal("PT-301", ((string)tag.Value.Data).TrimEnd());

            // the page's content is fixed in the UID: its content subscription is no error of the page
            Assert.Equal(ErrorState.NoError, top.ItemList.OfType<PageContainerViewModel>().Single().ErrorState);
        }

        [Fact]
        public async Task RangeGroup_HoldsAParameterViewModelPerItemOfTheMenu()
        {
            var top = await BootstrapRootMenuAsync();
            var range = top.ItemList.OfType<GroupContainerViewModel>().Single(g => g.Label == "Range");

            // the group's UID content carries the menu's items (asked under the menu's ITEMS keyword), one view model each
            Assert.True(await Renderer.EventuallyAsync(() => range.ItemList?.Count == 6), "the range group got no items");
            Assert.Collection(range.ItemList,
                item => Assert.Equal("PV unit", Assert.IsType<EnumeratedParameterViewModel>(item).Label),
                item => Assert.Equal("Upper range value", Assert.IsType<FloatArithmeticParameterViewModel>(item).Label),
                item => Assert.Equal("Lower range value", Assert.IsType<FloatArithmeticParameterViewModel>(item).Label),
                item => Assert.Equal("Damping", Assert.IsType<FloatArithmeticParameterViewModel>(item).Label),
                item => Assert.Equal("Transfer function", Assert.IsType<EnumeratedParameterViewModel>(item).Label),
                item => Assert.Equal("Alarm selection", Assert.IsType<EnumeratedParameterViewModel>(item).Label));
        }

        /// <summary>097's renderer bootstrapped on PT-301's root menu from the client, initialized.</summary>
        private async Task<TopLevelMenuViewModel> BootstrapRootMenuAsync()
        {
            var view = _stack.Stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("PT-301")), new ModelContext());
            var uid = view.GetTopLevelFunctionalGroups().ItemsList.Select(m => m.Data).Single(m => m.BrowseName == "device_root_menu").GetUid();
            Assert.True(uid.Status.IsSuccessful);
            var logger = new ListLogger();
            var device = new FakeDeviceTypeInfo();
            var bootstrapper = new RendererBootstrapper(logger, device, device, device, new TestEventAggregator(), Protocol.Hart, ViewDataSource.Online, false);
            var top = Assert.IsType<TopLevelMenuViewModel>(bootstrapper.Bootstrap(uid.Data, LayoutFormat.Cyvovan, logger, new FakeHostServices(), new DefaultOnlineRendererBehavior()));
            await top.InitializeAsync();
            return top;
        }
    }
}
