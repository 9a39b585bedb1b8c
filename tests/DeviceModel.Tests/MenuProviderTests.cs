/*
 * Exercises DeviceModelProvider and the menu builders it hands out, using Moq mocks for the screen
 * information and for the host's device-type information. Screen() sets the screen type, protocol
 * and latency flags from which the provider picks its rule. GetMenuProvider then gives a builder
 * whose BuildMenu is called once per menu of that rule. The items are cast to their device or
 * block interfaces, and their names, labels, root groups, layouts, sources and renderer behavior
 * are checked. The only state shared inside a test is the ListLogger, which the provider and its
 * builders write to. One test reads it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceModel.Core;
using Velledex.DeviceModel.Core.Factories;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.MenuBuilders;
using Velledex.DeviceModel.Core.Models;
using Velledex.DeviceModel.Core.ProtocolRules;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace DeviceModel.Tests
{
    /// <summary>
    /// The screen rules and the top-level menus of a device screen, as the screen's navigation
    /// builder asks for them: DeviceModelProvider from the screen information, then one BuildMenu
    /// per menu of the screen type's rule.
    /// </summary>
    public class MenuProviderTests
    {
        /// <summary>
        /// xUnit makes a new instance of this class for each test, so each test's entries start
        /// empty.
        /// </summary>
        private readonly ListLogger logger = new ListLogger();

        /// <summary>
        /// Only these five getters are set up, and SelectedPage is always ProcessVariables. Under
        /// Moq's default loose behavior, any other member of the screen information returns its
        /// type's default.
        /// </summary>
        private static IDeviceScreenInformation Screen(DeviceScreenType type, Protocol protocol, bool highLatency = false, bool warn = false)
        {
            var info = new Mock<IDeviceScreenInformation>();
            info.SetupGet(i => i.DeviceScreenType).Returns(type);
            info.SetupGet(i => i.DeviceProtocol).Returns(protocol);
            info.SetupGet(i => i.IsHighLatencyDevice).Returns(highLatency);
            info.SetupGet(i => i.ShouldShowHighLatencyWarning).Returns(warn);
            info.SetupGet(i => i.SelectedPage).Returns(Page.ProcessVariables);
            return info.Object;
        }

        /// <summary>The host's device-type information: no overrides, row breaks after images on.</summary>
        private static Mock<IDeviceTypeInfoProvider> NoOverrides()
        {
            var info = new Mock<IDeviceTypeInfoProvider>();
            // Empty strings and NotDefined leave the rules' own choices in place: with these
            // answers, the online HART test gets the description's labels and EDDL sources.
            info.Setup(i => i.GetLabelOverride(It.IsAny<DeviceMenu>())).Returns(string.Empty);
            info.Setup(i => i.GetLayoutSourceOverride(It.IsAny<DeviceMenu>())).Returns(MenuSourceType.NotDefined);
            info.Setup(i => i.GetLayoutMenuSourceOverride(It.IsAny<DeviceMenu>())).Returns(string.Empty);
            info.Setup(i => i.RowbreakAfterNonInlineImage()).Returns(true);
            // This returns the mock rather than its Object, so a test can add setups before use.
            // In Moq, a later setup matching the same call wins over these.
            return info;
        }

        /// <summary>
        /// Builds the menus as the screen's navigation builder would. There is one BuildMenu per
        /// menu of the rule, in the rule's order, and each call's items are flattened into one
        /// list. A menu the description lacks adds no item.
        /// </summary>
        private List<ITopLevelMenuItem> BuildScreenMenus(DeviceModelProvider provider, IView view, IDeviceTypeInfoProvider typeInfo)
        {
            var menuProvider = provider.GetMenuProvider(logger);
            var items = new List<ITopLevelMenuItem>();
            foreach (var menu in provider.GetMenus())
            {
                items.AddRange(menuProvider.BuildMenu(view, menu, typeInfo));
            }

            return items;
        }

        [Fact]
        public void OnlineHartScreen_ShowsTheDeviceRootMenus()
        {
            var provider = new DeviceModelProvider(Screen(DeviceScreenType.Online, Protocol.Hart), logger);

            Assert.Equal(DeviceScreenType.Online, provider.GetDeviceScreenType());
            Assert.Equal(Protocol.Hart, provider.GetProtocol());
            // The online rule shows the action button and allows an electronic signature. The
            // warning stays off because Screen() defaults to a device that is not high latency.
            Assert.True(provider.ShouldShowActionButton());
            Assert.True(provider.CanDisplayESignature());
            Assert.False(provider.ShouldShowHighLatencyWarning());

            // The cast throws if any builder returned an item that is not an
            // IDeviceTopLevelMenuItem.
            var items = BuildScreenMenus(provider, HartDevice.OnlineView().Object, NoOverrides().Object)
                .Cast<IDeviceTopLevelMenuItem>().ToList();

            // The online rule asks for five menus; the HART description has no "details" root menu.
            Assert.Equal(
                new List<DeviceMenu> { DeviceMenu.ProcessVariables, DeviceMenu.DeviceDiagnostics, DeviceMenu.Maintenance, DeviceMenu.Configure },
                items.Select(i => i.Name).ToList());
            // Labels come from the description's root groups, not from the enum names: Maintenance
            // shows as "Service Tools" and DeviceDiagnostics as "Diagnostics".
            Assert.Equal(new[] { "Process Variables", "Diagnostics", "Service Tools", "Configure" }, items.Select(i => i.Label));
            Assert.Equal(
                new[] { "process_variables_root_menu", "diagnostic_root_menu", "maintenance_root_menu", "device_root_menu" },
                items.Select(i => i.TopLevelFunctionalGroup.BrowseName));
            Assert.All(items, i =>
            {
                Assert.Equal(MenuSourceType.Eddl, i.MenuSourceType);
                Assert.Equal(LayoutStyle.Cyvovan, i.Layout);
                // Each item's browse path is the device's path, a slash, then its root group's
                // browse name, e.g. HartDevice.Path + "/diagnostic_root_menu".
                Assert.Equal(HartDevice.Path + "/" + i.TopLevelFunctionalGroup.BrowseName, i.BrowsePath);
                // An online screen built from EDDL lets user methods and UIPs run, but refuses
                // values outside their range.
                Assert.False(i.RendererBehavior.ShouldAllowValueOutOfRangeInputs);
                Assert.True(i.RendererBehavior.ShouldAllowUserMethodsToRun);
                Assert.True(i.RendererBehavior.ShouldAllowUipsToRun);
            });
        }

        /// <summary>
        /// Each row gives a screen type, the menus GetMenus must return in that order, then the
        /// action-button flag and the electronic-signature flag, matching
        /// EachScreenTypeHasItsRule's parameters. The Online row lists Details, which the online
        /// HART test shows is then dropped by the builder.
        /// </summary>
        public static IEnumerable<object[]> ScreenRules => new[]
        {
            new object[] { DeviceScreenType.Online, new[] { DeviceMenu.ProcessVariables, DeviceMenu.Details, DeviceMenu.DeviceDiagnostics, DeviceMenu.Maintenance, DeviceMenu.Configure }, true, true },
            new object[] { DeviceScreenType.Historic, new[] { DeviceMenu.Details, DeviceMenu.Configure }, true, false },
            new object[] { DeviceScreenType.Template, new[] { DeviceMenu.Details, DeviceMenu.Configure }, true, false },
            new object[] { DeviceScreenType.Offline, new[] { DeviceMenu.Monitoring }, true, true },
            new object[] { DeviceScreenType.Diagnostics, new[] { DeviceMenu.DeviceDiagnostics }, true, true },
            new object[] { DeviceScreenType.BulkEdit, new[] { DeviceMenu.CCSDeviceConfiguration, DeviceMenu.BulkEdit, DeviceMenu.ConfigureForBulkTransfer }, true, false },
            // A screen type without a rule of its own gets the default rule, without action button.
            new object[] { DeviceScreenType.DeltaV, new[] { DeviceMenu.Calibration, DeviceMenu.DeviceConfig }, false, false },
        };

        [Theory]
        [MemberData(nameof(ScreenRules))]
        public void EachScreenTypeHasItsRule(DeviceScreenType type, DeviceMenu[] menus, bool actionButton, bool eSignature)
        {
            var provider = new DeviceModelProvider(Screen(type, Protocol.Hart), logger);

            // The lists are compared element by element, so the order of the rule's menus matters
            // as much as their set.
            Assert.Equal(menus.ToList(), provider.GetMenus());
            Assert.Equal(actionButton, provider.ShouldShowActionButton());
            Assert.Equal(eSignature, provider.CanDisplayESignature());
        }

        [Fact]
        public void HighLatencyHart_ReportsTheWarningFlagOfTheScreen()
        {
            // Traced: high latency with the screen's warn flag on gives true, and with it off
            // gives false.
            Assert.True(new DeviceModelProvider(Screen(DeviceScreenType.Online, Protocol.Hart, highLatency: true, warn: true), logger).ShouldShowHighLatencyWarning());
            Assert.False(new DeviceModelProvider(Screen(DeviceScreenType.Online, Protocol.Hart, highLatency: true, warn: false), logger).ShouldShowHighLatencyWarning());
            // The flag counts only for a high-latency device.
            Assert.False(new DeviceModelProvider(Screen(DeviceScreenType.Online, Protocol.Hart, highLatency: false, warn: true), logger).ShouldShowHighLatencyWarning());
        }

        [Fact]
        public void HighLatencyHart_PrefersTheWirelessRootMenus()
        {
            // The view holds both the wired and the wireless configure root groups, so the result
            // shows which one the high-latency rule picks.
            var view = HartDevice.View(
                HartDevice.Group("device_root_menu", "Configure"),
                HartDevice.Group("device_root_wha_menu", "Wireless Configure"));
            var provider = new DeviceModelProvider(Screen(DeviceScreenType.Online, Protocol.Hart, highLatency: true), logger);

            var configure = provider.GetMenuProvider(logger).BuildMenu(view.Object, DeviceMenu.Configure, NoOverrides().Object)
                .Cast<IDeviceTopLevelMenuItem>().Single();

            Assert.Equal("device_root_wha_menu", configure.TopLevelFunctionalGroup.BrowseName);
            // The root group picked for the high-latency device is reported with source Device,
            // where the plain online screen's items report Eddl.
            Assert.Equal(MenuSourceType.Device, configure.MenuSourceType);
        }

        [Fact]
        public void UnsupportedProtocol_IsLoggedAndRefused()
        {
            // The constructor logs before it throws, so the entry checked next is there even
            // though no provider was made.
            Assert.Throws<InvalidOperationException>(() => new DeviceModelProvider(Screen(DeviceScreenType.Online, (Protocol)0), logger));
            Assert.Contains(logger.Entries, e => e.Message.ToString().Contains("is not supported"));
        }

        [Fact]
        public void TableUid_GivesTheTableLayout_AndRowBreakSettingGivesTheNoRowBreakLayout()
        {
            var view = HartDevice.View(
                HartDevice.Group("device_root_menu", "Configure", table: true),
                HartDevice.Group("process_variables_root_menu", "Process Variables"));
            // One menu provider serves both builds below. The row-break setting is read from the
            // type information passed to each BuildMenu call, not fixed when the provider is made.
            var menuProvider = new DeviceModelProvider(Screen(DeviceScreenType.Online, Protocol.Hart), logger).GetMenuProvider(logger);

            var configure = (IDeviceTopLevelMenuItem)menuProvider.BuildMenu(view.Object, DeviceMenu.Configure, NoOverrides().Object).Single();
            // The table flag on the configure group gives Table in place of the usual Cyvovan
            // layout.
            Assert.Equal(LayoutStyle.Table, configure.Layout);

            var noRowBreaks = NoOverrides();
            noRowBreaks.Setup(i => i.RowbreakAfterNonInlineImage()).Returns(false);
            var pv = (IDeviceTopLevelMenuItem)menuProvider.BuildMenu(view.Object, DeviceMenu.ProcessVariables, noRowBreaks.Object).Single();
            // Same provider and view, but with RowbreakAfterNonInlineImage false the default
            // Cyvovan layout becomes its no-row-break form.
            Assert.Equal(LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage, pv.Layout);
        }

        [Fact]
        public void HostOverrides_LabelAndMenuSource()
        {
            var view = HartDevice.View(
                HartDevice.Group("device_root_menu", "Configure"),
                HartDevice.Group("custom_setup_menu", "Setup"));
            var overrides = NoOverrides();
            // Only ProcessVariables is overridden; every other menu still gets the empty answers
            // from NoOverrides.
            overrides.Setup(i => i.GetLabelOverride(DeviceMenu.ProcessVariables)).Returns("Overview");
            overrides.Setup(i => i.GetLayoutMenuSourceOverride(DeviceMenu.ProcessVariables)).Returns("custom_setup_menu");
            var menuProvider = new DeviceModelProvider(Screen(DeviceScreenType.Online, Protocol.Hart), logger).GetMenuProvider(logger);

            var pv = (IDeviceTopLevelMenuItem)menuProvider.BuildMenu(view.Object, DeviceMenu.ProcessVariables, overrides.Object).Single();

            // The override names the root menu by browse name, whatever the rules would pick.
            Assert.Equal("custom_setup_menu", pv.TopLevelFunctionalGroup.BrowseName);
            Assert.Equal("Overview", pv.Label);
            // A root menu named by the host's override is reported with source Device rather than
            // Eddl.
            Assert.Equal(MenuSourceType.Device, pv.MenuSourceType);
        }

        [Fact]
        public void MenuMissingFromTheDescription_IsLeftOut()
        {
            var view = HartDevice.View(HartDevice.Group("device_root_menu", "Configure"));
            var menuProvider = new DeviceModelProvider(Screen(DeviceScreenType.Online, Protocol.Hart), logger).GetMenuProvider(logger);

            // The one-group view has no root group for Maintenance or Details, so each call gives
            // an empty sequence instead of throwing.
            Assert.Empty(menuProvider.BuildMenu(view.Object, DeviceMenu.Maintenance, NoOverrides().Object));
            Assert.Empty(menuProvider.BuildMenu(view.Object, DeviceMenu.Details, NoOverrides().Object));
        }

        [Fact]
        public void CompareMenus_NeedTwoViews()
        {
            var menuProvider = new DeviceModelProvider(Screen(DeviceScreenType.Compare, Protocol.Hart), logger).GetMenuProvider(logger);

            // The list overload takes the views and the menus together. A compare screen needs two
            // views, and a single view gives InvalidDataException.
            Assert.Throws<InvalidDataException>(() => menuProvider.BuildMenu(
                new List<IView> { HartDevice.OnlineView().Object }, new List<DeviceMenu> { DeviceMenu.Configure }, NoOverrides().Object));
        }

        [Fact]
        public void OfflineBlockCompareMenus_EachMenuGetsTheBlocks()
        {
            var rule = new Mock<IMenuRule>();
            // The rule finds a root group for any menu, so neither requested menu is left out for
            // lack of one.
            rule.Setup(r => r.TryGetMenu(It.IsAny<List<ITopLevelFunctionalGroup>>(), It.IsAny<DeviceMenu>())).Returns(new Mock<ITopLevelFunctionalGroup>().Object);
            var data = new Mock<IDeviceDataSource>();
            data.Setup(d => d.GetBlocksInfo(It.IsAny<IView>())).Returns(new List<IBlockItem> { new Mock<IBlockItem>().Object });
            var view = new Mock<IView>().Object;
            var menus = new List<DeviceMenu> { DeviceMenu.ConfigureOffline, DeviceMenu.Maintenance };

            // The same view is passed as both sides of the compare specifier, and the block data
            // comes from the data mock.
            var built = new OfflineBlockMenuBuilder(logger).Build(new CompareMenuBuilderSpecifier(view, view, menus, new List<IMenuRule> { rule.Object }), NoOverrides().Object, data.Object);

            // One built item per requested menu, named after it and in the order of the menus
            // list.
            Assert.Equal(menus, built.Select(m => m.Name));
        }

        [Fact]
        public void OfflineFieldbusHandheldBlock_RendersOffline()
        {
            // The offline Fieldbus rule's block builder, as the offline template screen builds it.
            var process = new OfflineDeviceProtocolRuleFactory(Protocol.FoundationFieldbus, false, false, Page.ProcessVariables, logger)
                .GetRule().GetMenuBuilderProcess();
            // The process maps each menu builder to its rules. Exactly one key is the offline
            // block builder, and its value is the rule list passed in the specifier below.
            var blockBuilder = process.Keys.OfType<OfflineBlockMenuBuilder>().Single();
            var block = new Mock<IBlockItem>();
            block.SetupGet(b => b.BlockLabel).Returns("Level");
            block.SetupGet(b => b.BlockType).Returns(Velledex.CCS.Common.Data.BlockInfoManager.BlockTypeEnum.Transducer);
            // The block's only root group is a default block menu, the case the handheld block
            // rule is described as handling.
            block.SetupGet(b => b.TopLevelFunctionalGroups).Returns(new List<ITopLevelFunctionalGroup> { HartDevice.Group("DefaultBlockMenu", "Block").Object });
            var data = new Mock<IDeviceDataSource>();
            data.Setup(d => d.GetBlocksInfo(It.IsAny<IView>())).Returns(new List<IBlockItem> { block.Object });

            var configure = (IBlockTopLevelMenuItem)blockBuilder.Build(
                new MenuBuilderSpecifier(new Mock<IView>().Object, new List<DeviceMenu> { DeviceMenu.ConfigureOffline }, process[blockBuilder]),
                NoOverrides().Object, data.Object).Single();

            // Only the handheld block rule knows the block's menu; offline, no method or UIP may run.
            Assert.Equal(MenuSourceType.Self, configure.Items.Single().MenuSourceType);
            Assert.False(configure.RendererBehavior.ShouldAllowUserMethodsToRun);
            Assert.False(configure.RendererBehavior.ShouldAllowUipsToRun);
        }

        [Fact]
        public void TemplateFieldbusRule_ReportsFieldbus()
        {
            // The cast throws unless the template factory gives the Fieldbus-specific template
            // rule for this protocol.
            var rule = (TemplateFFDeviceProtocolRule)new TemplateDeviceProtocolRuleFactory(Protocol.FoundationFieldbus, false, false, Page.ProcessVariables, logger).GetRule();

            Assert.Equal(Protocol.FoundationFieldbus, rule.GetProtocol());
        }
    }
}
