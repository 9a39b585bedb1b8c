/*
 * Opens the read view and the edit view of the host's conventional device TI-401 through the
 * shared fixture's model factory. It checks that the two views sit at the device's NonEdit and
 * Edit browse paths, and that a device without a description yields a successful but empty menu
 * list.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Conventional.Client.Client.Specifiers;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>The host's conventional device TI-401 through 041's view providers in the model factory DeviceHost's client start builds.</summary>
    [Collection("Device stack")]
    public class DeviceStackConventionalTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;

        public DeviceStackConventionalTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        [Fact]
        public void ConventionalDeviceViews_OpenTheHostsConventionalDevice()
        {
            var device = new ConventionalDeviceSpecifier(new SystemId("TI-401"));

            // Each view is created in its own fresh context.
            var view = _stack.Models.Create<IConventionalDeviceView, ConventionalDeviceSpecifier>(device, new DeviceModelContext());
            var editView = _stack.Models.Create<IConventionalDeviceEditView, ConventionalDeviceSpecifier>(device, new DeviceModelContext());

            // The two paths differ only in their last segment.
            Assert.Equal("/Root/Objects/ConventionalDeviceSet/TI-401/Current/NonEdit", view.BrowsePath);
            Assert.Equal("/Root/Objects/ConventionalDeviceSet/TI-401/Current/Edit", editView.BrowsePath);
            // no description: no menus
            var menus = view.GetTopLevelFunctionalGroups();
            Assert.True(menus.Status.IsSuccessful, menus.Status.Describe());
            Assert.Empty(menus.ItemsList);
        }
    }
}
