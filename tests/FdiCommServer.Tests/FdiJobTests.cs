/*
 * Runs jobs of the FDI comm-server channel against the server's PROFIBUS and FF H1 devices:
 * hierarchy scans, identify, sends, an uninitialized channel, and cancelling a queued request. All
 * tests of a class share one FdiStack through a class fixture that xUnit creates once and disposes
 * after the class's last test. Device state therefore carries from one test to the next, so
 * expected values are read from the server's devices rather than written into the test. Helpers on
 * FdiStack send or identify and wait for the result.
 */
using System;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Communication.Hsi.FDICommServer.CommServer;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.FF_H1;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.Profibus;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace FdiCommServer.Tests
{
    /// <summary>
    /// xUnit gives each class that declares this fixture its own instance, so FdiJobTests and
    /// FdiRuleTests do not share one stack.
    /// </summary>
    public sealed class FdiStackFixture : IDisposable
    {
        public FdiStack Stack { get; } = new FdiStack();

        public void Dispose() => Stack.Dispose();
    }

    /// <summary>
    /// Jobs of the FDI comm-server channel (022-024) as DeviceHost's stack creates it (CommServerHsiProvider through
    /// HsiInstanceFactory), against the FDI Communication Server stand-in with its PROFIBUS and FF H1 device.
    /// </summary>
    public class FdiJobTests : IClassFixture<FdiStackFixture>
    {
        private readonly FdiStack _fdi;

        /// <summary>
        /// The constructor runs for every test but always receives the same stack.
        /// </summary>
        public FdiJobTests(FdiStackFixture fixture)
        {
            _fdi = fixture.Stack;
        }

        [Fact]
        public void Hierarchy_GivesTheTopologyOfEveryCommunicationDeviceOfTheServer()
        {
            // Each test builds its own hierarchy, so initializing and shutting it down here leaves
            // the shared stack's own channel alone.
            var hierarchy = new TaskBasedCommServerHierarchy(_fdi.Stack.Logger, _fdi.Stack.DevicesCommSettings);
            Assert.True(hierarchy.InitializeAsync(_fdi.Configuration).Wait(FdiStack.Timeout));
            try
            {
                var root = hierarchy.GetHierarchyAsync().Result;

                Assert.IsNotType<InvalidDeviceHierarchyItem>(root);
                // Host paths are sorted so the check does not depend on the order in which the
                // server reports its segments.
                Assert.Equal(new[] { "FfH1Segment1, FFH1DeviceType", "ProfibusLine1, PROFIBUSDeviceType" }, root.Children.Select(c => c.HostPath).OrderBy(p => p));
                var profibus = (IdentifiedDeviceHierarchyItem)root.Children.Single(c => c.HostPath.StartsWith("Profibus")).Children.Single();
                Assert.Equal(_fdi.HostPath(FdiStack.ProfibusDevice), profibus.HostPath);
                var pa = (ProfibusPaDeviceInformation)profibus.DeviceInformation;
                // The expected values are typed, for example (byte)5 and (ushort)0x1501, because
                // boxed values of different types are not Equal: a byte 5 never equals an int 5.
                Assert.Equal(new object[] { (byte)5, (ushort)0x1501, (ushort)0x001A, "PB-SIM-0005", "2.1" }, new object[] { pa.Address, pa.IdentNumber, pa.ManufacturerId, pa.SerialNumber, pa.DeviceRevision });
                var ff = (IdentifiedDeviceHierarchyItem)root.Children.Single(c => c.HostPath.StartsWith("FfH1")).Children.Single();
                Assert.Equal(_fdi.HostPath(FdiStack.FfDevice), ff.HostPath);
                var h1 = (FFH1DeviceInformation)ff.DeviceInformation;
                Assert.Equal(new object[] { (byte)0x14, "FT-401", 0x001151u, (ushort)0x2000, (ushort)3 }, new object[] { h1.Address, h1.DevTag, h1.Identification.ManufactId, h1.Identification.DevType, h1.Identification.DevRev });
                // Block tags are compared in the order the scan lists them.
                Assert.Equal(new[] { "RESOURCE_1", "AI_1" }, h1.BlockScanInstanceList.Select(b => b.BlockTag));

                // Shut down, it is not initialized; initialized again, it scans again.
                Assert.True(hierarchy.ShutdownAsync().Wait(FdiStack.Timeout));
                // After shutdown the hierarchy reports an invalid item instead of throwing.
                Assert.IsType<InvalidDeviceHierarchyItem>(hierarchy.GetHierarchyAsync().Result);
                Assert.True(hierarchy.InitializeAsync(_fdi.Configuration).Wait(FdiStack.Timeout));
                Assert.IsNotType<InvalidDeviceHierarchyItem>(hierarchy.GetHierarchyAsync().Result);
            }
            finally
            {
                hierarchy.ShutdownAsync().Wait(FdiStack.Timeout);
            }
        }

        [Fact]
        public void IdentifyDevice_FindsTheDeviceOfTheHostPathInTheServersScan()
        {
            var result = _fdi.Identify(_fdi.HostPath(FdiStack.FfDevice));

            Assert.True(result.Status.IsSuccessful, result.Status.ToString());
            var info = Assert.IsType<FFH1DeviceInformation>(result.DeviceInformation);
            Assert.Equal("0011512000FT401-SIM-000000000401", info.DeviceId);
            Assert.Equal(0x001151u, info.ManufacturerCode);
        }

        [Fact]
        public void SendRequest_ReadsAProfibusRecordAndAnFfParameterFromTheDevicesState()
        {
            // The record is set first, so the read below must return exactly these five bytes.
            _fdi.Server.ProfibusDevice.SetRecord(1, 26, new byte[] { 0x40, 0x20, 0x00, 0x00, 0x80 }, false);

            var profibus = _fdi.Send(FdiStack.ProfibusDevice, new ProfibusPaRequestData("READ", 1, 26, new byte[0], 4));
            var ff = _fdi.Send(FdiStack.FfDevice, new FfReadParamRequest(400 + 8, 0, 4));

            // The two protocols report success with different codes: Ok for PROFIBUS and Success
            // for FF.
            Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok, profibus.Status.StatusData);
            Assert.Equal(new byte[] { 0x40, 0x20, 0x00, 0x00, 0x80 }, profibus.Response.ResponseData);
            Assert.Equal(StatusCodes.CommunicationManagerStatus.Success, ff.Status.StatusData);
            // The FF value expected is read from the server's device, so it holds whatever earlier
            // tests left there.
            Assert.Equal(_fdi.Server.FfDevice.GetParameter("AI_1", 8), ff.Response.ResponseData);
        }

        /// <summary>A channel not yet initialized completes a send and an identify at once with CommNotInitialized.</summary>
        [Fact]
        public void SendAndIdentifyBeforeInitialize_CompleteWithCommNotInitialized()
        {
            // The channel comes straight from the provider and is never initialized.
            var comm = new CommServerHsiProvider(_fdi.Stack.DevicesCommSettings, _fdi.Stack.Logger, _fdi.Stack.ConfigurationSettings, new DotNetWrapper()).Create(_fdi.Configuration);
            // The callbacks do nothing; completion is observed through each result's wait handle.
            var send = new AsyncResult<SendRequestResult>(_ => { }, null);
            var identify = new AsyncResult<IdentifyDeviceResult>(_ => { }, null);

            comm.QueueSendRequest(new SendRequestSpecifier(new SystemId(FdiStack.FfDevice), new FfReadParamRequest(400 + 8, 0, 4), FdiStack.Context()), send);
            comm.QueueIdentifyRequest(new IdentifyDeviceSpecifier(new HsiSid(_fdi.Hsi.Sid), _fdi.HostPath(FdiStack.FfDevice), FdiStack.Context()), identify);

            Assert.True(send.AsyncWaitHandle.WaitOne(FdiStack.Timeout) && identify.AsyncWaitHandle.WaitOne(FdiStack.Timeout), "a request did not complete");
            Assert.Equal(StatusCodes.CommunicationManagerStatus.CommNotInitialized, send.EndInvoke().Status.StatusData);
            Assert.Equal(StatusCodes.CommunicationManagerStatus.CommNotInitialized, identify.EndInvoke().Status.StatusData);
        }

        [Fact]
        public void CancelOfQueuedRequest_CompletesItAsCancelledAndItNeverReachesTheDevice()
        {
            var device = _fdi.Server.ProfibusDevice;
            var read = new ProfibusPaRequestData("READ", 0, 18, new byte[0], 4);
            // Arrivals left over from earlier tests are drained to zero without waiting, so the
            // final count covers only this test.
            while (device.Arrived.Wait(0))
            {
            }

            // While the device is held, a request that arrives is not answered until Release. The
            // first request therefore stays in progress and the second waits in the queue.
            device.Hold();
            try
            {
                var first = _fdi.BeginSend(FdiStack.ProfibusDevice, read, out _);
                Assert.True(device.Arrived.Wait(FdiStack.Timeout), "the first request did not reach the device");
                // The queued request's specifier supplies the RequestId that the cancel names.
                var queued = _fdi.BeginSend(FdiStack.ProfibusDevice, read, out var queuedSpec);

                // The manager hands the request to the channel's queue from its worker: cancel until it is found there.
                CancelRequestResult cancelled = null;
                var deadline = DateTime.UtcNow + FdiStack.Timeout;
                // The loop runs at least once and retries until a cancel succeeds or the deadline
                // passes. If time runs out, the last unsuccessful result fails the assertion
                // below.
                while ((cancelled == null || !cancelled.Status.IsSuccessful) && DateTime.UtcNow < deadline)
                {
                    var cancel = _fdi.Manager.BeginCancelRequest(new CancelRequestSpecifier(new SystemId(FdiStack.ProfibusDevice), FdiStack.Context(), queuedSpec.RequestId), null, null);
                    Assert.True(cancel.AsyncWaitHandle.WaitOne(FdiStack.Timeout), "the cancel did not complete");
                    cancelled = _fdi.Manager.EndCancelRequest(cancel);
                }

                Assert.True(cancelled.Status.IsSuccessful);
                var result = _fdi.EndSend(queued);
                Assert.Equal(StatusCodes.CommonStatus.Cancelled, result.Status.StatusData);
                Assert.Null(result.Response);

                // The device is released before waiting on the first request, which would
                // otherwise not be answered.
                device.Release();
                var answered = _fdi.EndSend(first);
                Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok, answered.Status.StatusData);
                Assert.Equal(device.GetRecord(0, 18), answered.Response.ResponseData);
                var next = _fdi.Send(FdiStack.ProfibusDevice, read);
                Assert.True(next.Status.IsSuccessful);
                // Of three sends, the first arrival was consumed by the wait above and only the
                // last remains, so a count of 1 shows the cancelled request never reached the
                // device.
                Assert.Equal(1, device.Arrived.CurrentCount);
            }
            finally
            {
                // Releasing again in finally keeps the shared device from being left held for
                // later tests if an assertion fails.
                device.Release();
            }
        }
    }
}
