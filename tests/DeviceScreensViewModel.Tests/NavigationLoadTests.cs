/*
 * Checks that a busy-status change makes the navigation control inspect its root menus. When every
 * loaded root holds no good data, it reports exactly one error. The root is inserted after
 * initialization, and the error handler mock checks that HandleError gets this class's name and
 * the check's name as source.
 */
using System.Threading.Tasks;
using Moq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.Controls;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    public class NavigationLoadTests
    {
        [Fact]
        public async Task RootsThatAllLoadedWithoutGoodData_RaiseTheNoValidTopLevelError_OnlyOnceThereAreRoots()
        {
            var errors = new Mock<IDeviceScreenErrorHandler>();
            var navigation = new NavigationControlViewModel(Mock.Of<ILogger>(), new DeviceMessenger(), errors.Object,
                Mock.Of<ISaveCancelServices>(), Mock.Of<ISaveCancelCallback>(), null);
            await navigation.InitializeItemsAsync();
            navigation.RootMenus[DeviceMenu.Configure] = Mock.Of<IRootNavigationItemViewModel>(r => r.DoneLoading == true && r.IsDataGood == false);

            // No payload is sent; the message type alone is what the test relies on to start the
            // check.
            navigation.Receive(MessageType.BusyStatusChanged, null);

            errors.Verify(e => e.HandleError(nameof(NavigationControlViewModel), "CheckLoadedTopLevelMenu", It.IsAny<string>(),
                It.IsAny<ErrorDisposition>(), It.IsAny<IContent>(), It.IsAny<ErrorDisplayType>()), Times.Once());
        }
    }
}
