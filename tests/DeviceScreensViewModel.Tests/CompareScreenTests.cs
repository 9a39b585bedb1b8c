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
        public async Task TheCompareMenu_ShowsTheMessageTheOfflineConfigurationHoldsOtherwise_AndItsCopyToTheLeftIsAnEditTheSaveWritesToTheDevice()
        {
            // the host's repository holds PT-301's configuration with another message (0x4019)
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 0x4019) });
            _screen.Stack.OfflineDevices.GetDevice(new SystemId("PT-301")).Store(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key), "STORED IN THE HOST");
            var handler = (ICompareNodeModelHandler)_screen.Screen.GetNodeModelHandler();
            string device = _screen.ReadFromDevice("message");

            var area = _screen.Select(DeviceMenu.Compare);
            Assert.True(await DeviceScreenTests.Eventually(() => (area.DeviceScreenUidRendererViewModel?.UidRendererViewModel as TopLevelMenuCompareViewModel)?.ItemList?
                .OfType<ParameterCompareViewModel>().Any(row => row.Label == "Message" && row.RightParameter != null) == true), "the compare menu got no message row");
            var message = ((TopLevelMenuCompareViewModel)area.DeviceScreenUidRendererViewModel.UidRendererViewModel).ItemList.OfType<ParameterCompareViewModel>().Single(row => row.Label == "Message");
            var left = (IAttributeViewModel)((IParameterViewModel)message.LeftParameter).Value;
            var right = (IAttributeViewModel)((IParameterViewModel)message.RightParameter).Value;
            // each side shows its value as its parameter view model reads it
            Assert.True(await DeviceScreenTests.Eventually(() => (left.Data as string)?.TrimEnd() == device && (right.Data as string)?.TrimEnd() == "STORED IN THE HOST"),
                "the sides did not show their messages");
            Assert.False((await message.CompareValuesAsync()).Data.IsLeftEqualToRight);
            Assert.False(handler.IsInEditState() || _screen.Shell.EnableSaveButton);

            // the row's copy-to-left button is an edit of the device: it enters edit mode and enables Save and Cancel
            message.CopyToLeftCommand.Execute(null);
            Assert.True(await DeviceScreenTests.Eventually(() => _screen.Screen.SaveCancelServices.IsEditInProgress && _screen.Shell.EnableSaveButton && _screen.Shell.EnableCancelButton),
                "the copy did not reach Save and Cancel");
            Assert.True(handler.IsInEditState());
            Assert.True(await DeviceScreenTests.Eventually(() => (left.Data as string)?.TrimEnd() == "STORED IN THE HOST"), "the left side does not show the copy");

            // The window's Save (the shell's SaveCommand -> the screen's Save -> SaveCancelServices) asks IElectronicSignatureService first,
            // whose contract names WPF's Window: no implementation loads under Mono (no PresentationFramework), so the fixture has none.
            // Saved from the link after it: the handler the screen's Save hands the services, judged as their save judges it.
            var saved = await handler.SaveChangesAsync(null);
            Assert.True(saved.TrueForAll(result => result.Status != null && result.Status.IsSuccessful), "the save failed");
            Assert.Equal("STORED IN THE HOST", _screen.ReadFromDevice("message"));
        }
    }
}
