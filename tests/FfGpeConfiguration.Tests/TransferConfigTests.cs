/*
 * Round-trip test of configuration transfer on the simulated HART device. It reads the tag online,
 * uploads into the offline repository and checks the stored tag. It then changes tag and message
 * in the stored copy, downloads it, and reads both values back through a second online
 * configuration. Each instance owns a StackFixture, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Xunit;

namespace FfGpeConfiguration.Tests
{
    /// <summary>
    /// Configuration transfer on the simulated HART device PT-301 through DeviceHost's stack: an upload from the online
    /// configuration into the host's offline device repository (DeviceStack.OfflineDevices) and a download back, through
    /// 114's TransferConfigOperatorFactory and TransferConfigWorkspaceFactory and 137's TransferConfigOperator2 on the
    /// description's upload and download menus.
    /// </summary>
    [Collection("Device stack")]
    public sealed class TransferConfigTests : IDisposable
    {
        private const uint Tag = 0x4016, Message = 0x4019;
        private static readonly SystemId Device = new SystemId("PT-301");

        private readonly StackFixture _stack = new StackFixture();

        private static IdedValueItemReferenceIdentifier Variable(uint itemId)
        {
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId) });
            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key);
        }

        [Fact]
        public void Upload_ThenDownloadAChangedConfiguration_WritesTheChangedValuesToTheDevice()
        {
            var created = _stack.CreateOnline("PT-301");
            Assert.True(created.Status.IsSuccessful, Text(created.Status));
            var manager = created.ConfigurationManager;
            try
            {
                // Captured before the upload, to compare with what the offline repository stores.
                string tag = Convert.ToString(Get(manager, Tag).Value.Data);

                var upload = Transfer(manager, ViewEnum.Online, ViewEnum.Offline);
                Assert.True(upload.Status.IsSuccessful, Text(upload.Status));
                // The upload must have created an offline copy under the same SystemId.
                var stored = _stack.Stack.OfflineDevices.GetDevice(Device);
                Assert.Equal(tag, Convert.ToString(stored.GetStored(Variable(Tag))));

                // the stored configuration is changed, as an offline edit does, and goes back to the device
                stored.Store(Variable(Tag), "XFER-1");
                stored.Store(Variable(Message), "DOWNLOADED BY TRANSFER");
                // The download sends the stored copy, with its two changed values, back to the
                // online device.
                var download = Transfer(manager, ViewEnum.Offline, ViewEnum.Online);
                Assert.True(download.Status.IsSuccessful, Text(download.Status));

                // A second online configuration reads the values anew, so the check does not rest
                // on the first manager's state.
                var again = _stack.CreateOnline("PT-301").ConfigurationManager;
                try
                {
                    // Trim lets surrounding blanks in the read string pass the comparison.
                    Assert.Equal("XFER-1", Convert.ToString(Get(again, Tag).Value.Data).Trim());
                    Assert.Equal("DOWNLOADED BY TRANSFER", Convert.ToString(Get(again, Message).Value.Data).Trim());
                }
                finally
                {
                    (again as IDisposable)?.Dispose();
                }
            }
            finally
            {
                (manager as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Both endpoints name the same device and only the views differ: Online to Offline for an
        /// upload, the reverse for a download.
        /// </summary>
        private static TransferConfigResult Transfer(IConfigurationManager manager, ViewEnum from, ViewEnum to) =>
            StackFixture.Call((cb, s) => manager.BeginTransferConfig(new TransferConfigSpecifier(new TransferConfigEndPoint(Device, from), new TransferConfigEndPoint(Device, to), StackFixture.NewContext(), false), cb, s), manager.EndTransferConfig);

        private static GetValueResult Get(IConfigurationManager manager, uint itemId) =>
            StackFixture.Call((cb, s) => manager.BeginGetValue(new GetValueSpecifier(Variable(itemId), manager.GetWorkspaceHandle(WorkspaceId.Device), StackFixture.NewContext()), cb, s), manager.EndGetValue);

        /// <summary>
        /// Formats a status recursively, as "A(B(), C())", with null inner statuses shown as "()".
        /// </summary>
        private static string Text(Velledex.CCS.Common.Status.Status status) =>
            status.StatusData + "(" + string.Join(", ", (status.InnerStatuses ?? new Velledex.CCS.Common.Status.Status[0]).Select(Text)) + ")";

        public void Dispose() => _stack.Dispose();
    }
}
