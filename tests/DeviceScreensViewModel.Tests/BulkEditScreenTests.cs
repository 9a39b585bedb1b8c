/*
 * Drives an opened bulk-edit device screen end to end. The test puts the screen's node model
 * handler into edit mode, selects the bulk-edit menu and waits until its parameter list fills. It
 * then writes one parameter through its renderer and saves through the handler. The class fixture
 * shares one opened screen with every test in the class, so device values written here persist for
 * later tests.
 */
using System.Linq;
using System.Threading.Tasks;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceScreens.ViewModel.NodeModelHandler;
using Velledex.DeviceUI.BulkEdit.Implementation.ViewModels;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    /// <summary>PT-301's bulk-edit screen, as View opens a screen of the BulkEdit type.</summary>
    public sealed class OpenedBulkEditScreen : OpenedDeviceScreen
    {
        public OpenedBulkEditScreen()
            : base(DeviceScreenType.BulkEdit)
        {
        }
    }

    public class BulkEditScreenTests : IClassFixture<OpenedBulkEditScreen>
    {
        private readonly OpenedBulkEditScreen _screen;

        public BulkEditScreenTests(OpenedBulkEditScreen screen)
        {
            _screen = screen;
        }

        [Fact]
        public async Task TheBulkEditMenu_ListsTheDevicesParameters_AndAValueChangedThereIsWritten()
        {
            // IsType both asserts and casts, so the screen must hand out the bulk-edit handler and
            // not another node model handler.
            var handler = Assert.IsType<BulkEditNodeModelHandler>(_screen.Screen.GetDeviceNodeModelHandler());
            // the edit the screen's save writes
            Assert.True((await handler.EnterEditModeAsync()).IsSuccessful);

            var area = _screen.Select(DeviceMenu.BulkEdit);
            // The menu fills asynchronously, so the chain is polled. Each as-cast with ?. yields
            // null, and so false, until the renderer and its menu exist and report parameters.
            Assert.True(await DeviceScreenTests.Eventually(() => ((area.DeviceScreenUidRendererViewModel as BulkEditUidScreenContentViewModel)?.UidRendererViewModel
                as TopLevelBulkEditOtherParametersMenuViewModel)?.HasParameters() == true), "the bulk edit listed no parameters");
            var menu = (TopLevelBulkEditOtherParametersMenuViewModel)area.DeviceScreenUidRendererViewModel.UidRendererViewModel;
            var parameters = menu.BulkEditParameterListToView.Select(parameter => parameter.ParameterRendererViewModel).ToList();
            // There is one renderer per device parameter, so the list length must equal the count
            // of every parameter the handler's device view holds.
            Assert.Equal(handler.DeviceView.GetAllParameters().ItemsList.Count, parameters.Count);
            Assert.Contains("Tag", parameters.Select(parameter => parameter.Label));

            await parameters.Single(parameter => parameter.Label == "Descriptor").InvokeActionsAndWriteAsync("BULK EDITED");
            await handler.SaveChangesAsync("bulk edit");
            // The value is read back only after the save, so this checks the whole write path from
            // renderer to device.
            Assert.Equal("BULK EDITED", _screen.ReadFromDevice("descriptor"));
        }
    }
}
