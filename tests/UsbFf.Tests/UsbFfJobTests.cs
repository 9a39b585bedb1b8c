/*
 * Runs the USB FF channel, the live list hierarchy and the device monitor against a local
 * SimServer. The channel tests share one stack and server through a class fixture, so a write made
 * by one test stays visible to later ones; the live list tests start their own server in each
 * test. Requests go through UsbFfStack.Send by tag and come back with a communication status and a
 * response carrying the FMS error fields.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using FfServer770;
using Velledex.CCS.Communication.Hsi.UsbFfHierarchy;
using Velledex.CCS.Communication.Interfaces;
using Velledex.FoundationFieldbus;
using Xunit;

namespace UsbFf.Tests
{
    /// <summary>DeviceHost's stack on DeviceHost.UsbFf.settings.xml and the local FF server stand-in.</summary>
    public sealed class UsbFfStackFixture : IDisposable
    {
        /// <summary>
        /// Created once for the test class and disposed after its last test.
        /// </summary>
        internal SimServer Server { get; } = new SimServer();

        internal UsbFfStack Stack { get; } = new UsbFfStack();

        public void Dispose()
        {
            // The stack is disposed before the server it talks to.
            Stack.Dispose();
            Server.Dispose();
        }
    }

    /// <summary>
    /// The USB FF channel (035) as DeviceHost creates it: UsbFfHsiProvider.Create through the communication manager's
    /// HSI instance factory, on the segment of the local FF server (LT-301, FT-302).
    /// </summary>
    public class UsbFfChannelJobTests : IClassFixture<UsbFfStackFixture>
    {
        /// <summary>
        /// The tests address parameters by offsets from this block index: the tag description at +2
        /// and OUT at +8.
        /// </summary>
        private const uint AiBlock = 1200;
        private readonly UsbFfStack _stack;

        public UsbFfChannelJobTests(UsbFfStackFixture fixture)
        {
            _stack = fixture.Stack;
        }

        [Fact]
        public void IdentifyDevice_GivesManufacturerTypeAndRevisionFromTheResourceBlock()
        {
            // The three identity fields are compared as one tuple, so a failure shows all of them
            // together.
            var result = _stack.Identify(SimServer.Lt301);

            Assert.True(result.Status.IsSuccessful);
            var info = Assert.IsType<FfDeviceInformation>(result.DeviceInformation);
            Assert.Equal((0x001151u, 0x0A01u, (byte)2), (info.ManufacturerCode, info.DeviceTypeCode, info.DeviceRevision));
        }

        [Fact]
        public void BlockParameter_WrittenValueReadsBackAndRefusedWriteGivesTheFmsError()
        {
            // The tag text is padded with spaces to 32 bytes so that the read-back can be compared
            // byte for byte.
            var tagDesc = Encoding.ASCII.GetBytes("LEVEL TANK 4".PadRight(32));

            // A successful write arrives as a received response with error class 0.
            var written = _stack.Send("LT-301", new FfWriteParamRequest(AiBlock + 2, 0, tagDesc, 3));
            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, written.Status.StatusData);
            Assert.Equal(0, ((FfResponseData)written.Response).ErrorClass);

            // Reading the same index returns exactly the 32 bytes written.
            var read = _stack.Send("LT-301", new FfReadParamRequest(AiBlock + 2, 0, 4));
            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, read.Status.StatusData);
            Assert.Equal(tagDesc, read.Response.ResponseData);

            // OUT of the AI block is read-only: access class 6, object access denied 3
            var refused = _stack.Send("LT-301", new FfWriteParamRequest(AiBlock + 8, 0, new byte[5], 3));
            // A refused write still counts as a received response at the communication level; the
            // refusal shows only in the FMS error fields.
            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, refused.Status.StatusData);
            var fms = (FfResponseData)refused.Response;
            Assert.Equal((6, 3, 0), (fms.ErrorClass, fms.ErrorCode, fms.AddCode));
        }

        [Fact]
        public void GetOd_GivesTheObjectDictionaryFromItsDescription()
        {
            var od = _stack.Send("FT-302", new FfGetOdRequest());

            Assert.Equal(StatusCodes.CommunicationManagerStatus.FimsRequestHandler_ResponseReceived, od.Status.StatusData);
            var data = od.Response.ResponseData;
            // OD description: ROM/RAM flag, name length, access protection, version 1, static OD from 1001, 208 indexes
            Assert.Equal(new byte[] { 1, 0, 1, 0, 1, 0x03, 0xE9, 0x00, 0xD0 }, data.Take(9).ToArray());
            // then one description a parameter, first ST_REV of the resource block: index 1001, simple variable,
            // Unsigned16, 2 bytes, read only
            Assert.Equal(new byte[] { 0x03, 0xE9, 7, 6, 2, 1 }, data.Skip(9).Take(6).ToArray());
            // Nine header bytes followed by 19 descriptions of six bytes each, 123 bytes in all.
            Assert.Equal(9 + 19 * 6, data.Length);
        }
    }

    /// <summary>034's live list and 035's device monitor on the local FF server stand-in.</summary>
    public class UsbFfLiveListJobTests
    {
        /// <summary>
        /// Every call gives a device tagged PT-303 with the same identity; only the address varies,
        /// and it is 0x16 by default.
        /// </summary>
        private static SimulatedDevice NewDevice(byte address = 0x16) => new SimulatedDevice(address, "PT-303", 0x001151, 0x0007, 3, 3003);

        [Fact]
        public void UsbFfHierarchy_ListsTheSegmentAndFollowsItsChanges_AndIsEmptyWithoutServer()
        {
            using (var server = new SimServer())
            {
                var hierarchy = new UsbFfHierarchy();
                try
                {
                    // Both lists are sorted before comparing, since the test does not assert the
                    // order of the live list.
                    Assert.Equal(new[] { SimServer.Lt301, SimServer.Ft302 }.OrderBy(i => i), hierarchy.GetLiveList().OrderBy(i => i));

                    var added = NewDevice();
                    server.Server.Attach(added);
                    // The hierarchy follows the server asynchronously, so Eventually polls until
                    // the device shows or the time runs out.
                    Assert.True(SimServer.Eventually(() => hierarchy.GetLiveList().Contains(added.DeviceId)), "the added device did not appear");

                    server.Server.Detach(SimServer.Ft302);
                    Assert.True(SimServer.Eventually(() => !hierarchy.GetLiveList().Contains(SimServer.Ft302)), "the removed device stayed");
                    Assert.Equal(new[] { SimServer.Lt301, added.DeviceId }.OrderBy(i => i), hierarchy.GetLiveList().OrderBy(i => i));
                }
                finally
                {
                    // Shutdown runs even when an assertion fails.
                    hierarchy.Shutdown();
                }
            }

            // With the server not started, the live list is empty.
            using (new SimServer(start: false))
            {
                Assert.Empty(new UsbFfHierarchy().GetLiveList());
            }
        }

        [Fact]
        public void DeviceMonitor_ReportsDevicesAddedChangedAndRemoved()
        {
            using (var server = new SimServer())
            {
                var monitor = new DeviceMonitor();
                var changes = new BlockingCollection<DeviceChangedEventArgs>();
                // Events go into a BlockingCollection so the test thread can wait for each one
                // with a timeout.
                monitor.DeviceChanged += (s, e) => changes.Add(e);
                try
                {
                    Assert.Equal(new[] { SimServer.Lt301, SimServer.Ft302 }.OrderBy(i => i), monitor.EnumerateDevices().Select(d => d.DeviceId).OrderBy(i => i));

                    var added = NewDevice();
                    server.Server.Attach(added);
                    // The same device attached again at 0x17 is reported as Modified, and
                    // detaching it is reported as Remove with the last address, 0x17.
                    server.Server.Attach(NewDevice(0x17));
                    server.Server.Detach(added.DeviceId);

                    // each change is raised on its own pool thread, so they may come in any order
                    var seen = Enumerable.Range(0, 3).Select(_ =>
                    {
                        DeviceChangedEventArgs change;
                        Assert.True(changes.TryTake(out change, SimServer.Timeout), "a change was not reported");
                        return (change.Change, change.Device.DeviceId, change.Device.Address);
                    }).OrderBy(c => c.Change).ToArray();
                    Assert.Equal(new[] { (ChangeType.Add, added.DeviceId, (byte)0x16), (ChangeType.Modified, added.DeviceId, (byte)0x17), (ChangeType.Remove, added.DeviceId, (byte)0x17) }, seen);
                }
                finally
                {
                    // Stop runs even when an assertion fails.
                    monitor.Stop();
                }
            }
        }
    }
}
