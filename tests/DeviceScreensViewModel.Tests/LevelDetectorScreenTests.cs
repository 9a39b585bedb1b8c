using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DeviceScreenHost;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    /// <summary>The online screen of LT-2140, DeviceHost's simulated level detector, whose description (level_detector.desc) names the proof-test UIP.</summary>
    public sealed class OpenedLevelDetectorScreen : OpenedDeviceScreen
    {
        public OpenedLevelDetectorScreen()
            : base(DeviceScreenType.Online, "LT-2140")
        {
        }
    }

    public class LevelDetectorScreenTests : IClassFixture<OpenedLevelDetectorScreen>
    {
        private readonly OpenedLevelDetectorScreen _screen;

        public LevelDetectorScreenTests(OpenedLevelDetectorScreen screen)
        {
            _screen = screen;
        }

        [Fact]
        public async Task TheConfigureMenusUip_SendsLaunchUipWindowWithTheDescriptionsUuidAndLabel_AndTheHostGivesTheLevelDetectorsUip()
        {
            var renderer = await _screen.ShowConfigure();
            Assert.True(await DeviceScreenTests.Eventually(() => renderer.ItemList?.OfType<UidPluginViewModel>().Any() == true), "the menu has no UIP");
            var uip = renderer.ItemList.OfType<UidPluginViewModel>().Single();

            // the UIP's button sends LaunchUipWindow to the screen's host (132's DeviceScreen, which asks the host's provider)
            uip.LaunchCommand.Execute(null);
            Tuple<MessageType, object> sent;
            do
            {
                Assert.True(_screen.Host.Messages.TryTake(out sent, TimeSpan.FromSeconds(30)), "the UIP was not launched");
            }
            while (sent.Item1 != MessageType.LaunchUipWindow);
            var launch = Assert.IsType<LaunchUipMessage>(sent.Item2);
            Assert.Equal(new Guid("a6fe7d3a-9b44-4397-a6df-ca6d0f366bd5"), launch.UipId);
            Assert.Equal("Proof test", launch.UipLabel);

            // what DeviceScreen.LaunchUipAsync asks of the host: its provider gives 083's assembly, built beside it; no other UIP
            var provider = new UipInformationProvider();
            var information = provider.GetUipInformation(_screen.Node.NodeSystemId, launch.UipId);
            Assert.Equal(launch.UipId, information.Id);
            Assert.Equal("Fdi.LevelDetector2140HUip", AssemblyName.GetAssemblyName(information.Path).Name);
            Assert.Null(provider.GetUipInformation(_screen.Node.NodeSystemId, Guid.NewGuid()));
        }
    }
}
