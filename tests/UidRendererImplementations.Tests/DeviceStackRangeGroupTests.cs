using System.Linq;
using System.Threading.Tasks;
using DeviceHost;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace UidRendererImplementations.Tests
{
    /// <summary>PT-301's range group (a menu of style group) rendered from the client's UID of its root menu.</summary>
    [Collection("Device stack")]
    public class DeviceStackRangeGroupTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;

        public DeviceStackRangeGroupTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        [Fact]
        public async Task RangeGroup_HoldsAParameterViewModelPerItemOfTheMenu()
        {
            var view = _stack.Stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("PT-301")), new ModelContext());
            var uid = view.GetTopLevelFunctionalGroups().ItemsList.Select(m => m.Data).Single(m => m.BrowseName == "device_root_menu").GetUid();
            Assert.True(uid.Status.IsSuccessful);
            var logger = new ListLogger();
            var device = new FakeDeviceTypeInfo();
            var bootstrapper = new RendererBootstrapper(logger, device, device, device, new TestEventAggregator(), Protocol.Hart, ViewDataSource.Online, false);
            var top = Assert.IsType<TopLevelMenuViewModel>(bootstrapper.Bootstrap(uid.Data, LayoutFormat.Cyvovan, logger, new FakeHostServices(), new DefaultOnlineRendererBehavior()));
            await top.InitializeAsync();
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
    }
}
