/*
 * Two tests build the node-selection view model through its factory, with real list and
 * node-information providers, a connection status naming the connected devices, and mocked
 * handler, callback and handler factory. Each asks for an online screen of PT-302, which that
 * status does not list. The first test checks that initializing such a screen succeeds, leaves the
 * screen open and selects the device's offline data. The second test selects an online node after
 * initializing and checks that reverting lands on the offline data. Each test builds its own
 * factory, so they share no state.
 */
using System.Linq;
using DeviceScreenHost;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Factories;
using Velledex.DeviceScreens.ViewModel.NodeInformation;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Velledex.Utilities.Common;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    public class NodeSelectionTests
    {
        [Fact]
        public void AnOnlineScreenOfADeviceNotConnected_OpensOnItsOfflineData_InsteadOfClosing()
        {
            // as DeviceScreenBootstrapper (089) makes the selection factory, with the host's services; the device is not among
            // the host's connected devices and has no history
            var logger = Mock.Of<ILogger>();
            // Only PT-301 counts as connected, so PT-302 below is a device that is not connected.
            var factory = new NodeSelectionViewModelFactory(logger, new NodeSelectionListProvider(new NodeInformationProvider(), logger),
                new DeviceConnectionStatus(new[] { "PT-301" }), new EventAggregator());
            var details = new NodeDetails { NodeSystemId = new SystemId("PT-302"), NodeViewDataSource = ViewDataSource.Online, DeviceTag = "PT-302" };
            // Moq's LINQ form makes a handler whose NodeDetails property returns these details,
            // asking for the online view.
            var handler = Mock.Of<IDeviceNodeModelHandler>(h => h.NodeDetails == details);
            // A full Mock rather than Mock.Of keeps the object that Verify needs below.
            var screen = new Mock<IDeviceNodeSelectionCallback>();
            var selection = (DeviceNodeSelectionViewModel)factory.CreateDeviceSelectionViewModel(handler, DeviceScreenType.Online, screen.Object,
                Mock.Of<INodeModelHandlerFactory>(), null);

            // Result blocks until initialization finishes, so the checks below see its final
            // selection.
            Assert.True(selection.InitializeDataAsync().Result.IsSuccessful);

            screen.Verify(s => s.CloseDeviceScreen(), Times.Never);
            // The node asked for as online is swapped for its offline data, and that node is one
            // of the listed nodes.
            Assert.Equal(ViewDataSource.Offline, selection.SelectedDeviceModel.ViewDataSource);
            Assert.Contains(selection.SelectedDeviceModel, selection.NodeInformationList);
        }

        [Fact]
        public void RevertingToAnOnlineNodeOfADeviceNotConnected_SelectsItsOfflineData_WhenItHasNoHistory()
        {
            // the device is not connected and has no history; every node of it shows an online view
            var logger = Mock.Of<ILogger>();
            // An empty list means no device counts as connected.
            var factory = new NodeSelectionViewModelFactory(logger, new NodeSelectionListProvider(new NodeInformationProvider(), logger),
                new DeviceConnectionStatus(new string[0]), new EventAggregator());
            var details = new NodeDetails { NodeSystemId = new SystemId("PT-302"), NodeViewDataSource = ViewDataSource.Online, DeviceTag = "PT-302" };
            var handler = Mock.Of<IDeviceNodeModelHandler>(h => h.NodeDetails == details && h.DeviceView == Mock.Of<IOnlineDeviceView>());
            var selection = (DeviceNodeSelectionViewModel)factory.CreateDeviceSelectionViewModel(handler, DeviceScreenType.Online,
                Mock.Of<IDeviceNodeSelectionCallback>(), Mock.Of<INodeModelHandlerFactory>(), null);
            Assert.True(selection.InitializeDataAsync().Result.IsSuccessful);
            // First throws if no online node is listed, so this step also checks that the list
            // offers one.
            selection.SelectedDeviceModel = selection.NodeInformationList.First(n => n.ViewDataSource == ViewDataSource.Online);

            selection.RevertToLastSelectedNode();

            Assert.Equal(ViewDataSource.Offline, selection.SelectedDeviceModel.ViewDataSource);
        }
    }
}
