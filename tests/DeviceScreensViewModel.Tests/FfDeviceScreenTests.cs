using System;
using System.Linq;
using System.Threading.Tasks;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DisplayArea;
using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.Utilities.Common;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    /// <summary>The online screen of PT-101, DeviceHost's FF device on the simulated segment of stubs/native/FfLib.</summary>
    public sealed class OpenedFfDeviceScreen : OpenedDeviceScreen
    {
        public OpenedFfDeviceScreen()
            : base(DeviceScreenType.Online, "PT-101", Protocol.FoundationFieldbus)
        {
        }
    }

    public class FfDeviceScreenTests : IClassFixture<OpenedFfDeviceScreen>
    {
        private readonly OpenedFfDeviceScreen _screen;

        public FfDeviceScreenTests(OpenedFfDeviceScreen screen)
        {
            _screen = screen;
        }

        [Fact]
        public async Task TheConfigureMenu_ListsTheDevicesBlocks_AndABlocksMenuShowsItsParametersWithTheDevicesValues()
        {
            // a block item per block of the device, each holding the block's default menu
            var configure = _screen.Screen.NavigationControlViewModel.RootMenus[DeviceMenu.Configure];
            Assert.Collection(configure.Children, b => Assert.EndsWith("(RESOURCE1000)", b.Label), b => Assert.EndsWith("(FUNCTION1200)", b.Label));
            var menu = (NavigationItemViewModel)configure.Children.First().Children.Single();
            Assert.Equal("Resource block", menu.Label);

            // selected as the navigation view selects it
            menu.IsSelected = true;
            menu.RefreshRendererCommand.Execute(null);
            var area = (DisplayAreaViewModel)configure.DisplayAreaViewModel;
            Assert.True(await DeviceScreenTests.Eventually(() => (area.DeviceScreenUidRendererViewModel?.UidRendererViewModel as TopLevelMenuViewModel)?.ItemList?.Count == 9),
                "the block's menu got no parameters");
            var values = ((TopLevelMenuViewModel)area.DeviceScreenUidRendererViewModel.UidRendererViewModel).ItemList.Cast<ParameterViewModel>().ToDictionary(p => p.Label, p => p.Value);
            Assert.True(await DeviceScreenTests.Eventually(() => values.Values.All(v => v.Data != null)), "the block's parameters got no values");

            // the resource block's identity as the simulated device answers it (the description has no defaults for them)
            Assert.Equal(0x001151u, Convert.ToUInt32(values["Manufacturer ID"].Data));
            Assert.Equal(7u, Convert.ToUInt32(values["Device type"].Data));
            Assert.Equal(3u, Convert.ToUInt32(values["Device revision"].Data));
        }
    }
}
