/*
 * Tests DeviceScreenAccessServices over a host access service double. Permission answers pass
 * through per device. A host call that throws becomes a denial with FailedToGetPermission and one
 * log entry per call through the error handler. The batch read stops at the first node that
 * throws. The constructor gives PT-301 read and write, FT-302 read only, and LT-303 nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using Xunit;

namespace DeviceScreensCommon.Tests
{
    public class DeviceScreenAccessServicesTests
    {
        /// <summary>
        /// xUnit makes a new instance of the test class for each test, so additions to Failing in
        /// one test never reach another.
        /// </summary>
        private readonly HostAccessServices host = new HostAccessServices();
        private readonly ListLogger logger = new ListLogger();
        private readonly DeviceScreenAccessServices services;

        public DeviceScreenAccessServicesTests()
        {
            host.Readable.Add("PT-301");
            host.Writable.Add("PT-301");
            host.Readable.Add("FT-302");
            // The error handler gets its own messenger with no members, so anything it sends
            // reaches no one and only the log shows the failure.
            services = new DeviceScreenAccessServices(host, new DeviceScreenErrorHandler(logger, new DeviceMessenger()));
        }

        [Fact]
        public void CanReadAndWrite_AnswerTheUsersPermissionPerDevice()
        {
            var readWrite = new Node("PT-301", ViewDataSource.Online);
            var readOnly = new Node("FT-302", ViewDataSource.Online);
            var none = new Node("LT-303", ViewDataSource.Online);

            Assert.Equal(DevicePermission.HasPermission, services.CanReadFromDevice(readWrite).Permission);
            Assert.Equal(DevicePermission.HasPermission, services.CanWriteOnDevice(readWrite.NodeSystemId, ViewDataSource.Online).Permission);
            Assert.Equal(DevicePermission.HasPermission, services.CanReadFromDevice(readOnly).Permission);
            var write = services.CanWriteOnDevice(readOnly.NodeSystemId, ViewDataSource.Online);
            Assert.Equal(DevicePermission.HasNoPermission, write.Permission);
            Assert.Equal(DevicePermissionReason.UserHasNoWritePermission, write.Reason);
            var read = services.CanReadFromDevice(none);
            Assert.Equal(DevicePermission.HasNoPermission, read.Permission);
            // LT-303 is in no set, so the read answer carries UserHasNoReadPermission, whose
            // permission string keeps its {0} placeholder unfilled.
            Assert.Equal("{0} has no read permission.", services.GetPermissionString(read.Reason));
        }

        [Fact]
        public void AFailingPermissionService_DeniesAndReportsTheFailure()
        {
            host.Failing.Add("PT-301");
            var node = new Node("PT-301", ViewDataSource.Online);

            var read = services.CanReadFromDevice(node);
            // The write is checked against the Offline source and fails the same way, because the
            // double fails by device id alone.
            var write = services.CanWriteOnDevice(node.NodeSystemId, ViewDataSource.Offline);

            Assert.Equal(DevicePermission.HasNoPermission, read.Permission);
            Assert.Equal(DevicePermissionReason.FailedToGetPermission, read.Reason);
            Assert.Equal(DevicePermission.HasNoPermission, write.Permission);
            Assert.Equal(DevicePermissionReason.FailedToGetPermission, write.Reason);
            var logged = logger.Entries.Select(e => e.Message.ToString()).ToList();
            // Each of the two failing calls logs once, with the exception's message after the
            // fixed prefix, and names the method that failed.
            Assert.Equal(2, logged.Count(m => m.StartsWith("Failed to get permission due to permission server timed out")));
            Assert.Contains(logged, m => m.Contains("Method Name CanReadFromDevice"));
            Assert.Contains(logged, m => m.Contains("Method Name CanWriteOnDevice"));
        }

        [Fact]
        public void CanReadFromDevices_StopsAtTheFirstNodeThatThrows()
        {
            // PT-301 succeeds, the null entry throws inside the double, and FT-302 is never
            // reached, so exactly one result comes back.
            var nodes = new List<INodeSpecifier> { new Node("PT-301", ViewDataSource.Online), null, new Node("FT-302", ViewDataSource.Online) };

            var results = services.CanReadFromDevices(nodes);

            Assert.Equal(DevicePermission.HasPermission, results.Single().Permission);
            // An empty list is expected to throw ArgumentNullException rather than return no
            // results.
            Assert.Throws<System.ArgumentNullException>(() => services.CanReadFromDevices(new List<INodeSpecifier>()));
        }
    }
}
