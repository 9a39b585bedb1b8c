using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Compare.Implementation.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    /// <summary>PT-301's compare screen, the device against its offline configuration, as View opens a screen of the Compare type for two nodes.</summary>
    public sealed class OpenedCompareScreen : OpenedDeviceScreen
    {
        public OpenedCompareScreen()
            : base(DeviceScreenType.Compare)
        {
        }
    }

    public class CompareScreenTests : IClassFixture<OpenedCompareScreen>
    {
        private readonly OpenedCompareScreen _screen;

        public CompareScreenTests(OpenedCompareScreen screen)
        {
            _screen = screen;
        }

        [Fact]
        public async Task TheCompareMenu_ShowsTheMessageTheOfflineConfigurationHoldsOtherwise_AndCopyingItToTheLeftWritesItToTheDevice()
        {
            // the host's repository holds PT-301's configuration with another message (0x4019)
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 0x4019) });
            _screen.Stack.OfflineDevices.GetDevice(new SystemId("PT-301")).Store(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key), "STORED IN THE HOST");
            // both sides are edited (what the screen's edit mode does), so the compare's sides are their edit views
            var handler = (ICompareNodeModelHandler)_screen.Screen.GetNodeModelHandler();
            Assert.True((await handler.EnterEditModeAsync()).IsSuccessful);

            var area = _screen.Select(DeviceMenu.Compare);
            Assert.True(await DeviceScreenTests.Eventually(() => (area.DeviceScreenUidRendererViewModel?.UidRendererViewModel as TopLevelMenuCompareViewModel)?.ItemList?
                .OfType<ParameterCompareViewModel>().Any(row => row.Label == "Message" && row.RightParameter != null) == true), "the compare menu got no message row");
            var message = ((TopLevelMenuCompareViewModel)area.DeviceScreenUidRendererViewModel.UidRendererViewModel).ItemList.OfType<ParameterCompareViewModel>().Single(row => row.Label == "Message");
            var left = (IAttributeViewModel)((IParameterViewModel)message.LeftParameter).Value;
            var right = (IAttributeViewModel)((IParameterViewModel)message.RightParameter).Value;
            // each side's value as its parameter view model reads it
            await left.GetDataAsync(true);
            await right.GetDataAsync(true);
            Assert.Equal(_screen.ReadFromDevice("message"), ((string)left.Data).TrimEnd());
            Assert.Equal("STORED IN THE HOST", ((string)right.Data).TrimEnd());
            Assert.False((await message.CompareValuesAsync()).Data.IsLeftEqualToRight);

            await message.CopyToLeftAsync();
            Assert.Equal("STORED IN THE HOST", ((string)left.Data).TrimEnd());
            await handler.SaveChangesAsync("compare");
            Assert.Equal("STORED IN THE HOST", _screen.ReadFromDevice("message"));
        }
    }
}
