/*
 * Checks how the navigation control picks the root tree to load for a compared pair. The root menu
 * whose path matches the first node's path loads its children for that node. A path that no root
 * has ends the call with an error naming the device's part number. The roots are mocks whose
 * loading finishes at once, so the calls can be counted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Moq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    public class CompareNavigationRefreshTests
    {
        private static Mock<IRootNavigationItemViewModel> Root(string path)
        {
            var root = new Mock<IRootNavigationItemViewModel>();
            root.SetupGet(r => r.NavigationItemPath).Returns(path);
            // The completed task lets the awaited load finish synchronously, so Wait() returns
            // without blocking.
            root.Setup(r => r.LoadTreeChildren(It.IsAny<ISelectedNodeInformation>())).Returns(Task.CompletedTask);
            return root;
        }

        [Fact]
        public void TheComparedPairLoadsTheTreeOfTheRootItNames_AndAnUnknownRootFails()
        {
            var navigation = new Velledex.DeviceScreens.ViewModel.Navigation.Controls.NavigationControlViewModel(Mock.Of<ILogger>(), new DeviceMessenger(),
                Mock.Of<IDeviceScreenErrorHandler>(), Mock.Of<ISaveCancelServices>(), Mock.Of<ISaveCancelCallback>(), null);
            var main = Root("Main\\");
            var configure = Root("Configure\\");
            navigation.RootMenus[DeviceMenu.Main] = main.Object;
            navigation.RootMenus[DeviceMenu.Configure] = configure.Object;
            var left = new SelectedNodeInformation { NavigationItemPath = "Configure\\" };
            // Both sides name the Configure root, but only the left node is expected to reach it.
            var right = new SelectedNodeInformation { NavigationItemPath = "Configure\\" };

            navigation.RefreshCompareNavigationTreeAsync(new List<ISelectedNodeInformation> { left, right }).Wait();
            var unknown = new SelectedNodeInformation { NavigationItemPath = "Compare\\", Device = Mock.Of<INodeDetails>(d => d.PartNumber == "P-3051") };
            // Wait() on a faulted task throws an AggregateException, so the message is read from
            // InnerException.
            var failure = Assert.Throws<AggregateException>(() => navigation.RefreshCompareNavigationTreeAsync(new List<ISelectedNodeInformation> { unknown, right }).Wait());

            configure.Verify(r => r.LoadTreeChildren(left), Times.Once());
            // The total across both calls is one. The right node is never loaded on its own, and
            // the failing second call loads nothing.
            configure.Verify(r => r.LoadTreeChildren(It.IsAny<ISelectedNodeInformation>()), Times.Once());
            main.Verify(r => r.LoadTreeChildren(It.IsAny<ISelectedNodeInformation>()), Times.Never());
            Assert.Equal("Part number P-3051 of device type is not found for Compare!", failure.InnerException.Message);
        }
    }
}
