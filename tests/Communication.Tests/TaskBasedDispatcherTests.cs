/*
 * Drives the task-based dispatcher directly, with no bootstrapper, through
 * TaskBasedTestHsiProvider.CreateDispatcher and a TestHostComm. The tests show that devices are
 * served independently while each keeps its own order, and that a throwing send ends only its own
 * request. Each test initializes the dispatcher before queueing HART requests. A marker byte
 * identifies each request. The test waits on callbacks or wait handles, then shuts the dispatcher
 * down and deletes its log folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceHost;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// 112's task-based dispatcher, driven through its own processor as the FDI and GPE channels drive it.
    /// </summary>
    public class TaskBasedDispatcherTests
    {
        [Fact]
        public async Task TwoDevicesServedAtOnce_EachKeepsItsOrder()
        {
            // A fresh temp folder per test keeps the logs of separate runs apart.
            var folder = Path.Combine(Path.GetTempPath(), "Communication.Tests-" + Guid.NewGuid().ToString("N"));
            var hostComm = new TestHostComm();
            var dispatcher = TaskBasedTestHsiProvider.CreateDispatcher("TB-1", hostComm, DeviceStack.CreateLogger(folder));
            // Initialization must finish before any request is queued.
            await dispatcher.InitializeAsync(new HsiConfigurationImpl(new HsiInstanceSpecifier(typeof(TaskBasedTestHsiProvider), new HsiSid("TB-1")), new HsiConfigurationData()));
            var completed = new ConcurrentQueue<string>();
            // bDone counts B's three completions, and all counts all six.
            var bDone = new CountdownEvent(3);
            var all = new CountdownEvent(6);
            var results = new ConcurrentDictionary<string, SendRequestResult>();

            // A is held at the host with its first request; B's requests must still be answered meanwhile.
            hostComm.Hold("A");
            for (byte i = 1; i <= 3; i++)
            {
                foreach (var device in new[] { "A", "B" })
                {
                    // Names such as "A:2" match what TestHostComm.Sent records, because the
                    // message builder uses the device Sid as host path.
                    var name = device + ":" + i;
                    // The callback runs when the dispatcher completes the request. It collects the
                    // result with EndInvoke and records the order of completion.
                    var pending = new AsyncResult<SendRequestResult>(ar =>
                    {
                        results[name] = ((AsyncResult<SendRequestResult>)ar).EndInvoke();
                        completed.Enqueue(name);
                        if (device == "B") bDone.Signal();
                        all.Signal();
                    }, null);
                    var spec = new SendRequestSpecifier(new SystemId(device), CommunicationJobTests.Request(i), TestStack.Context("operator"));
                    // All six requests are accepted before any wait, with A:1 already blocked at
                    // the host.
                    Assert.True(await dispatcher.AddRequestAsync(new HartHsiRequest(spec, pending)));
                }
            }

            // B's three finishing while A is held shows that one busy device does not stall
            // another.
            Assert.True(bDone.Wait(TestStack.Timeout), "B waited for A");
            // None of A's requests has completed, including A:2 and A:3 queued behind the held
            // A:1.
            Assert.DoesNotContain(completed, c => c.StartsWith("A"));
            hostComm.Release("A");
            Assert.True(all.Wait(TestStack.Timeout));

            foreach (var device in new[] { "A", "B" })
            {
                var expected = new[] { device + ":1", device + ":2", device + ":3" };
                // For each device, arrival at the host and completion both follow queue order:
                // A:1, A:2, A:3.
                Assert.Equal(expected, hostComm.Sent.Where(s => s.StartsWith(device)));
                Assert.Equal(expected, completed.Where(s => s.StartsWith(device)));
                foreach (var name in expected)
                {
                    Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok, results[name].Status.StatusData);
                    // The response is the host path byte followed by the request byte, so B:2
                    // gives { (byte)'B', 2 }.
                    Assert.Equal(new[] { (byte)device[0], (byte)(name[2] - '0') }, results[name].Response.ResponseData);
                }
            }
            Assert.True(await dispatcher.ShutdownAsync());
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task ASendThatThrows_EndsThatRequestAndTheDevicesNextRequestIsStillSent()
        {
            var folder = Path.Combine(Path.GetTempPath(), "Communication.Tests-" + Guid.NewGuid().ToString("N"));
            var hostComm = new TestHostComm();
            var dispatcher = TaskBasedTestHsiProvider.CreateDispatcher("TB-2", hostComm, DeviceStack.CreateLogger(folder));
            await dispatcher.InitializeAsync(new HsiConfigurationImpl(new HsiInstanceSpecifier(typeof(TaskBasedTestHsiProvider), new HsiSid("TB-2")), new HsiConfigurationData()));
            // Only A's first send throws, and that send consumes the flag.
            hostComm.FailOnce("A");
            // No callbacks are registered; completion is observed through the wait handles.
            var pending = new[] { new AsyncResult<SendRequestResult>(null, null), new AsyncResult<SendRequestResult>(null, null) };
            for (byte i = 0; i < 2; i++)
            {
                var spec = new SendRequestSpecifier(new SystemId("A"), CommunicationJobTests.Request((byte)(i + 1)), TestStack.Context("operator"));
                Assert.True(await dispatcher.AddRequestAsync(new HartHsiRequest(spec, pending[i])));
            }

            Assert.True(pending[0].AsyncWaitHandle.WaitOne(TestStack.Timeout), "the request whose send threw was left waiting");
            // The throwing send ends its own request with an unsuccessful status instead of
            // leaving it pending.
            Assert.False(pending[0].EndInvoke().Status.IsSuccessful);
            Assert.True(pending[1].AsyncWaitHandle.WaitOne(TestStack.Timeout), "the device's next request was never sent");
            // The device's next request is still sent and succeeds.
            Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok, pending[1].EndInvoke().Status.StatusData);
            Assert.True(await dispatcher.ShutdownAsync());
            Directory.Delete(folder, true);
        }
    }
}
