/*
 * Builds the compare screen the way its host does and checks the view-model tree that comes out.
 * Bootstrap feeds a RendererBootstrapper's factories, made from fakes, into
 * CompareBootstrapper.Bootstrap. The device menu goes on the left and a mocked saved view with no
 * parameters on the right. InitializeAsync must run before ItemList is read. The tests cover which
 * menu entries get rows, how consecutive pages become tabs, how read-only is carried through, and
 * how rows with differing sides are tracked.
 */
using System.Linq;
using System.Threading.Tasks;
using Moq;
using UidRendererImplementations.Tests;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.Compare.Bootstrapping;
using Velledex.DeviceUI.Compare.Common.Behavior;
using Velledex.DeviceUI.Compare.Implementation.ViewModels;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace Compare.Tests
{
    /// <summary>
    /// The compare screen as its host (063's compare screen content, through the node model handler) builds it: the
    /// renderer's factories from 097's bootstrapper, then CompareBootstrapper.Bootstrap and InitializeAsync.
    /// </summary>
    public class CompareBootstrapperTests
    {
        /// <summary>
        /// The left side is the device content, online. The right side is the saved view, offline,
        /// and savedIsReadOnly is passed only to it. The first test shows that flag as the screen's
        /// IsReadOnly.
        /// </summary>
        private static ICompareUidRenderer Bootstrap(IUidContent device, bool savedIsReadOnly)
        {
            var logger = new ListLogger();
            var info = new FakeDeviceTypeInfo();
            var host = new FakeHostServices();
            var events = new TestEventAggregator();
            var renderer = new RendererBootstrapper(logger, info, info, info, events, Protocol.Hart, ViewDataSource.Online, false);

            var savedView = new Mock<IView>();
            // The saved view returns an empty parameter list, yet rows are still built from the
            // device menu.
            savedView.Setup(view => view.GetAllParameters()).Returns(new ResultList<IParameter>());

            var left = new UidCompareContentInfo(device, false, ViewDataSource.Online, new DefaultOnlineRendererBehavior());
            var right = new ViewCompareContentInfo("Saved PT-301", false, Protocol.Hart, savedView.Object, savedIsReadOnly, ViewDataSource.Offline, new DefaultOfflineRendererBehavior());
            var behavior = new CompareRendererBehavior(false, false, false, new DefaultOfflineRendererBehavior());

            return new CompareBootstrapper(logger).Bootstrap(left, right, host, renderer.GetMainItemViewModelFactory(host),
                renderer.GetParameterViewModelFactory((IHostServices)host), false, behavior, events);
        }

        /// <summary>
        /// Sets the Class attribute, which decides whether a parameter gets a row. Values can be
        /// combined as flags, as PV does.
        /// </summary>
        private static FakeParameterNode Parameter(string name, string label, VariableTypeEnum type, ClassEnum parameterClass)
        {
            var parameter = new FakeParameterNode(name, label, type);
            parameter.Attributes["Class"] = parameterClass;
            return parameter;
        }

        [Fact]
        public async Task Bootstrap_gives_the_compare_renderer_with_one_row_per_parameter_of_the_device_menu_but_none_for_dynamic_ones()
        {
            // PV's class includes Dynamic, so only TAG and UNITS get rows.
            var menu = new FakeMenu("Device setup",
                Parameter("PV", "Primary variable", VariableTypeEnum.Float, ClassEnum.Dynamic | ClassEnum.AnalogInput),
                Parameter("TAG", "Tag", VariableTypeEnum.Ascii, ClassEnum.Service),
                Parameter("UNITS", "Units", VariableTypeEnum.Enumerated, ClassEnum.Service));

            var compare = Assert.IsType<TopLevelMenuCompareViewModel>(Bootstrap(menu, true));
            var status = await compare.InitializeAsync();

            Assert.True(status.IsSuccessful);
            Assert.True(compare.IsReadOnly);
            Assert.Equal(2, compare.ItemList.Count);
            Assert.All(compare.ItemList, row => Assert.IsType<ParameterCompareViewModel>(row));
            // Indexes run from 0 over the rows kept, so the skipped PV takes no index.
            Assert.Equal(new uint[] { 0, 1 }, compare.ItemList.Select(row => row.Index).ToArray());
        }

        [Fact]
        public async Task A_parameter_whose_class_cannot_be_read_still_gets_its_row()
        {
            // This node has no Class attribute set, yet it still gets a row.
            var compare = (TopLevelMenuCompareViewModel)Bootstrap(new FakeMenu("Device setup", new FakeParameterNode("TAG", "Tag", VariableTypeEnum.Ascii)), false);

            Assert.True((await compare.InitializeAsync()).IsSuccessful);
            Assert.IsType<ParameterCompareViewModel>(Assert.Single(compare.ItemList));
        }

        [Fact]
        public async Task Pages_in_a_row_are_gathered_into_one_tab_control_and_a_parameter_after_them_ends_it()
        {
            // Two pages in a row, then a parameter. The pages become one TabControlViewModel, and
            // UNITS follows as a separate row.
            var menu = new FakeMenu("Device setup",
                new FakePage("Process", Parameter("URV", "Upper range value", VariableTypeEnum.Float, ClassEnum.Service)),
                new FakePage("Device", Parameter("TAG", "Tag", VariableTypeEnum.Ascii, ClassEnum.Service)),
                Parameter("UNITS", "Units", VariableTypeEnum.Enumerated, ClassEnum.Service));

            var compare = (TopLevelMenuCompareViewModel)Bootstrap(menu, false);
            await compare.InitializeAsync();

            Assert.Equal(2, compare.ItemList.Count);
            var tabs = Assert.IsType<TabControlViewModel>(compare.ItemList[0]);
            Assert.IsType<ParameterCompareViewModel>(compare.ItemList[1]);
            // Pages are indexed from 0 inside the tab control, and its ItemList holds the same
            // pages.
            Assert.Equal(new uint[] { 0, 1 }, tabs.Pages.Cast<ICompareViewModel>().Select(page => page.Index).ToArray());
            Assert.Equal(tabs.Pages.Cast<ICompareViewModel>(), tabs.ItemList);
            var page = Assert.IsType<PageContainerCompareViewModel>(tabs.Pages[0]);
            Assert.IsType<ParameterCompareViewModel>(Assert.Single(page.ItemList));
            Assert.False(compare.IsReadOnly);
        }

        [Fact]
        public async Task A_row_whose_sides_become_equal_leaves_the_differences_and_the_screen_is_equal_when_none_is_left()
        {
            // An empty menu gives no rows, so the CompareItems below are reported to the screen by
            // hand.
            var compare = (TopLevelMenuCompareViewModel)Bootstrap(new FakeMenu("Device setup"), false);
            var pv = new CompareItem("PV", 0, false, new ListLogger());
            var tag = new CompareItem("TAG", 1, false, new ListLogger());
            await pv.CompareValuesAsync();
            await tag.CompareValuesAsync();

            // Each row is reported while its Equal is false. The repeated pv report leaves the
            // list unchanged, so a row appears once, in order of first report.
            compare.OnNotifyItemEqualityChange(pv, true);
            compare.OnNotifyItemEqualityChange(tag, true);
            compare.OnNotifyItemEqualityChange(pv, true);
            Assert.Equal(new ICompareViewModel[] { pv, tag }, compare.ItemsWithDifferentValues.ToArray());
            Assert.False(compare.IsLeftEqualToRight);

            // Equal is set and the values compared again before the report, so the screen sees the
            // row's new state when removing it.
            pv.Equal = true;
            await pv.CompareValuesAsync();
            compare.OnNotifyItemEqualityChange(pv, false);
            Assert.Equal(new ICompareViewModel[] { tag }, compare.ItemsWithDifferentValues.ToArray());

            tag.Equal = true;
            await tag.CompareValuesAsync();
            compare.OnNotifyItemEqualityChange(tag, false);
            Assert.Empty(compare.ItemsWithDifferentValues);
            // IsLeftEqualToRight turns true only once no differing row is left.
            Assert.True(compare.IsLeftEqualToRight);
        }
    }
}
