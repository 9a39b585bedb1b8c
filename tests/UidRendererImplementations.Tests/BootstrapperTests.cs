/*
 * Tests bootstrap a renderer from fake menus and views, initialize it, and check the view-model
 * tree it yields. RendererBootstrapper receives one FakeDeviceTypeInfo for each of its three
 * provider arguments and returns the top-level menu view model. Children below the top level can
 * arrive after InitializeAsync returns, so the tests poll with Renderer.EventuallyAsync. The
 * method-button tests watch FakeHostServices and the aggregator's SubscribeEvent, and the last
 * test runs the critical-parameters bootstrapper over a FakeView.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace UidRendererImplementations.Tests
{
    /// <summary>
    /// 097's RendererBootstrapper: the top-level renderer it builds for a device menu, with every
    /// item factory registered.
    /// </summary>
    public class BootstrapperTests
    {
        [Fact]
        public async Task BootstrapOfAMenuGivesItsGroupAndParameters()
        {
            var logger = new ListLogger();
            var events = new TestEventAggregator();
            var device = new FakeDeviceTypeInfo();
            var pv = new FakeParameterNode("PV", "Primary variable", VariableTypeEnum.Float);
            var tag = new FakeParameterNode("TAG", "Tag", VariableTypeEnum.Ascii);
            var menu = new FakeMenu("Device setup", new FakeGroup("Process", pv, tag));

            // The single fake implements all three provider interfaces, so it serves every
            // provider argument.
            var bootstrapper = new RendererBootstrapper(logger, device, device, device, events, Protocol.Hart, ViewDataSource.Online, false);
            var renderer = bootstrapper.Bootstrap((IUidBase)menu, LayoutFormat.Cyvovan, logger, new FakeHostServices(), new DefaultOnlineRendererBehavior());
            var top = Assert.IsType<TopLevelMenuViewModel>(renderer);
            // Label and ItemList are read only after InitializeAsync.
            await top.InitializeAsync();

            Assert.Equal("Device setup", top.Label);
            Assert.Equal(LayoutFormat.Cyvovan, top.LayoutRule.LayoutFormatRule);
            // The menu's only item, the group, becomes a group container with the group's label.
            var group = Assert.IsType<GroupContainerViewModel>(Assert.Single(top.ItemList));
            Assert.Equal("Process", group.Label);
            // The group's items fill in later; the ?. also covers the time before ItemList is set.
            Assert.True(await Renderer.EventuallyAsync(() => group.ItemList?.Count == 2));
            // The view-model type follows each node's variable type, and the items keep their
            // order: Float first, then Ascii.
            Assert.IsType<FloatArithmeticParameterViewModel>(group.ItemList.First());
            Assert.IsType<AsciiStringParameterViewModel>(group.ItemList.Last());
        }

        [Fact]
        public async Task AMethodButtonOfTheMenuRunsTheMethodThroughTheHost()
        {
            var logger = new ListLogger();
            var device = new FakeDeviceTypeInfo();
            var host = new FakeHostServices();
            var method = new FakeMethod("Loop test");
            var menu = new FakeMenu("Diagnostics", method);

            var bootstrapper = new RendererBootstrapper(logger, device, device, device, new TestEventAggregator(), Protocol.Hart, ViewDataSource.Online, false);
            var top = (TopLevelMenuViewModel)bootstrapper.Bootstrap((IUidBase)menu, LayoutFormat.Cyvovan, logger, host, new DefaultOnlineRendererBehavior());
            await top.InitializeAsync();
            // The method item becomes an ActionViewModel.
            var button = Assert.IsType<ActionViewModel>(Assert.Single(top.ItemList));
            button.Launch();

            // The host completes the run on a thread-pool task, so the test polls for the recorded
            // request.
            Assert.True(await Renderer.EventuallyAsync(() => host.InvokedSoFar().Length == 1));
            var invoked = host.InvokedSoFar()[0];
            Assert.Equal("Loop test", invoked.Label);
            // The request carries the method's label and the method node itself as its only
            // action.
            Assert.Same(method, Assert.Single(invoked.Actions));
        }

        [Fact]
        public async Task AMethodButtonsSubscriptionsAreTrackedUnderItsLabel()
        {
            var logger = new ListLogger();
            var events = new TestEventAggregator();
            var tracked = new List<TrackedSubscriptionItem>();
            // The list is locked because subscriptions can be published from threads other than
            // the test's.
            events.GetEvent<SubscribeEvent>().Subscribe(item => { lock (tracked) tracked.Add(item); });
            var device = new FakeDeviceTypeInfo();
            // FakeMethod gives its node Help and Visibility attributes; these are the two
            // subscriptions counted.
            var menu = new FakeMenu("Diagnostics", new FakeMethod("Loop test"));

            var bootstrapper = new RendererBootstrapper(logger, device, device, device, events, Protocol.Hart, ViewDataSource.Online, false);
            var top = (TopLevelMenuViewModel)bootstrapper.Bootstrap((IUidBase)menu, LayoutFormat.Cyvovan, logger, new FakeHostServices(), new DefaultOnlineRendererBehavior());
            await top.InitializeAsync();

            // the button's Help and Visibility subscriptions are tracked with the button's label, not its attribute's type name
            Assert.True(await Renderer.EventuallyAsync(() => { lock (tracked) return tracked.Count(t => t.SubscriptionDetails.Contains("ActionLabel:Loop test")) == 2; }));
        }

        [Fact]
        public async Task CriticalParametersBootstrapGivesAnEditableViewModelPerCriticalParameter()
        {
            var logger = new ListLogger();
            var pv = new FakeParameterNode("PV_UPPER", "Upper range value", VariableTypeEnum.Float);
            var unit = new FakeParameterNode("PV_UNIT", "PV unit", VariableTypeEnum.Enumerated);
            var view = new FakeView("Online", pv, unit);

            // The critical-parameters bootstrapper takes a view and builds one item for each
            // critical parameter, in view order.
            var bootstrapper = new CriticalParametersRendererBootstrapper(logger, new FakeDeviceTypeInfo(), new TestEventAggregator());
            var renderer = bootstrapper.Bootstrap(view, LayoutFormat.CriticalParameters, logger, new FakeHostServices(), new DefaultOnlineRendererBehavior());
            var top = Assert.IsType<CriticalParametersContainerViewModel>(renderer);
            await top.InitializeAsync();

            Assert.Equal(LayoutFormat.CriticalParameters, top.LayoutRule.LayoutFormatRule);
            // A Float node gives a FloatArithmeticParameterViewModel and an Enumerated node an
            // EnumeratedParameterViewModel, and none of them is read-only.
            Assert.Collection(top.ItemList,
                item => Assert.IsType<FloatArithmeticParameterViewModel>(item),
                item => Assert.IsType<EnumeratedParameterViewModel>(item));
            Assert.All(top.ItemList, item => Assert.False(item.IsReadOnly));
        }
    }
}
