/*
 * Checks that ExitEditModeResultWrapper takes, from an exit-edit-mode result with one error detail
 * per view, the detail whose view name matches the node's data source. It also checks the device
 * header, built from the tag and a time label that depends on the source. An Online node takes the
 * Online detail and its header ends in "(Time Last Updated)"; an Offline node's header ends in
 * "(Time)".
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.Utilities.Common;
using Xunit;

namespace DeviceScreensCommon.Tests
{
    public class ExitEditModeResultWrapperTests
    {
        [Theory]
        [InlineData(ViewDataSource.Online, "Online", "Device Tag PT-301 (Time Last Updated)")]
        [InlineData(ViewDataSource.Offline, "Offline", "Device Tag PT-301 (Time)")]
        public async Task InitializeAsync_TakesTheErrorDetailOfTheNodesView(ViewDataSource source, string viewName, string header)
        {
            // Both details carry a failed status, yet initialising is expected to succeed.
            var failed = new Status(null, StatusType.Error, false);
            var result = new ExitEditModeResult(failed, new List<ViewErrorDetail>
            {
                new ViewErrorDetail(failed, "Offline", new List<ParameterErrorDetail>()),
                new ViewErrorDetail(failed, "Online", new List<ParameterErrorDetail>()),
            });
            var wrapper = new ExitEditModeResultWrapper(new Node("PT-301", source), result, new ListLogger());

            Status status = await wrapper.InitializeAsync();

            Assert.True(status.IsSuccessful);
            Assert.Equal(viewName, wrapper.ViewErrorDetail.ViewName);
            Assert.Equal(header, wrapper.DeviceHeader);
        }
    }
}
