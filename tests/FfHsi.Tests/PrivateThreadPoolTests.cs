/*
 * Checks that a PrivateThreadPool of size 2 keeps a third queued item waiting while two items
 * block on a gate. Once the gate opens, it must run all five items on at most two of its own
 * threads, none of them CLR thread-pool threads. Shared counters are updated with Interlocked
 * because the items run concurrently.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using DeviceHost;
using Velledex.CCS.Common.Threading.Implementation;
using Xunit;

namespace FfHsi.Tests
{
    public class PrivateThreadPoolTests
    {
        private const int Timeout = 20000;

        // The HSI queues take "queued" for "will run": work beyond the pool size must wait and then
        // run on the pool's own workers, never more of them at once than the size.
        [Fact]
        public void WorkBeyondPoolSize_WaitsAndRunsOnceWorkersFreeUp()
        {
            var folder = Path.Combine(Path.GetTempPath(), "FfHsiTests-" + Guid.NewGuid().ToString("N"));
            var logger = DeviceStack.CreateLogger(folder);
            using (var pool = new PrivateThreadPool(logger) { MaxPrivatePoolSize = 2, ThreadPoolName = "Test" })
            using (var gate = new ManualResetEventSlim())
            {
                var running = 0;
                var maxRunning = 0;
                var started = new SemaphoreSlim(0);
                var done = new CountdownEvent(5);
                var threads = new ConcurrentDictionary<int, bool>();

                for (var i = 0; i < 5; i++)
                {
                    Assert.True(pool.QueueUserWorkItem(_ =>
                    {
                        threads[Thread.CurrentThread.ManagedThreadId] = Thread.CurrentThread.IsThreadPoolThread;
                        var now = Interlocked.Increment(ref running);
                        InterlockedMax(ref maxRunning, now);
                        started.Release();
                        // Each item blocks here until the gate opens, keeping both workers busy;
                        // the timeout bounds the wait if the test fails early.
                        gate.Wait(Timeout);
                        Interlocked.Decrement(ref running);
                        done.Signal();
                    }));
                }

                Assert.True(started.Wait(Timeout) && started.Wait(Timeout), "the first two items did not start");
                // The third item gets 300 ms to start; if it started, more than two items would be
                // running at once.
                Assert.False(started.Wait(300), "an item beyond the pool size started while both workers were busy");

                gate.Set();
                Assert.True(done.Wait(Timeout), "the waiting items did not run");
                Assert.Equal(2, maxRunning);
                Assert.Equal(2, threads.Count);
                // Every recorded thread has IsThreadPoolThread false, which shows the work ran on
                // the pool's own workers rather than the shared CLR pool.
                Assert.DoesNotContain(true, threads.Values);
            }
            // Logging is stopped before the folder is deleted, so the logger does not write into
            // it while it is removed.
            logger.AllowLogging(false);
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Raises target to value with a compare-and-swap loop. It stops once target is at least
        /// value or the swap succeeds, and retries if another thread changed target between the
        /// read and the swap. For example, target 1 with value 2 stores 2, while target 2 with
        /// value 1 leaves it unchanged.
        /// </summary>
        private static void InterlockedMax(ref int target, int value)
        {
            int current;
            while ((current = Volatile.Read(ref target)) < value && Interlocked.CompareExchange(ref target, value, current) != current)
            {
            }
        }
    }
}
