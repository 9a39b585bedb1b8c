/*
 * Tests for PrivateThreadPoolWithQueue and PrivateWorkerThread. A subclass records the queue-time
 * events and queue sizes the pool reports. The tests wait for work on other threads with
 * countdowns and reset events that have timeouts, so a failure cannot hang the run. They cover
 * in-order running on a one-worker pool, the cap on workers, no work after Dispose, the
 * system-pool mode, and a single worker that runs one item at a time and survives a throwing item.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Xunit;

namespace Common.Tests
{
    public class ThreadingTests
    {
        /// <summary>
        /// One call of RecordEvent, as the pool reported it.
        /// </summary>
        private class RecordedEvent
        {
            public SystemId Id;
            public CallContext Context;
            public DateTime Start;
            public DateTime End;
            public string Operation;
        }

        // A pool as 047 and 114 derive it: the recording methods are the subclass's part.
        private class RecordingPool : PrivateThreadPoolWithQueue
        {
            /// <summary>
            /// Filled from pool threads, hence the concurrent queues; the tests read them only
            /// after the work is done or the pool is disposed.
            /// </summary>
            public readonly ConcurrentQueue<RecordedEvent> Events = new ConcurrentQueue<RecordedEvent>();
            public readonly ConcurrentQueue<Tuple<int, int>> QueueInfo = new ConcurrentQueue<Tuple<int, int>>();

            /// <summary>
            /// The fixed name "Test.Pool" becomes the name of the pool's worker threads, as the
            /// first test checks.
            /// </summary>
            public RecordingPool(uint size, RecordingLogger logger, bool usePrivate = true)
                : base(size, "Test.Pool", logger, usePrivate)
            {
            }

            /// <summary>
            /// Receives the queue length and the current number of workers; the tests look only at
            /// the worker count.
            /// </summary>
            protected override void RecordQueueInfo(int queueSize, int workerSize)
            {
                QueueInfo.Enqueue(Tuple.Create(queueSize, workerSize));
            }

            public override void RecordEvent(SystemId sId, CallContext context, DateTime startTime, DateTime endTime, string operation)
            {
                Events.Enqueue(new RecordedEvent { Id = sId, Context = context, Start = startTime, End = endTime, Operation = operation });
            }
        }

        private static readonly SystemId Device = new SystemId("Device-1");

        [Fact]
        public void QueuedItemsRunInOrderOnThePoolsThreadAndAreRecorded()
        {
            var logger = new RecordingLogger();
            var context = new DefaultCallContext(new NamedUser("operator"), "unit test");
            var ran = new ConcurrentQueue<Tuple<int, string, CallContext>>();
            var done = new CountdownEvent(5);
            // With one worker, the five items cannot overlap and must run in the order they were
            // queued.
            var pool = new RecordingPool(1, logger);
            try
            {
                for (int i = 0; i < 5; i++)
                {
                    Assert.True(pool.QueueUserWorkItem(new WorkItemContext(Device, context, state =>
                    {
                        // The state is the tuple passed as the fourth argument of WorkItemContext,
                        // holding the item number and the same context object.
                        var item = (Tuple<int, CallContext>)state;
                        ran.Enqueue(Tuple.Create(item.Item1, Thread.CurrentThread.Name, item.Item2));
                        done.Signal();
                    }, Tuple.Create(i, (CallContext)context), "op" + i)));
                }

                // Waits at most 10 s for all five signals before the pool is disposed in finally.
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                pool.Dispose();
            }

            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, ran.Select(r => r.Item1));
            Assert.All(ran, r => Assert.Equal("Test.Pool", r.Item2));
            // The callee gets the caller's context with the default language and max age.
            var calleeContext = ran.First().Item3;
            // The context read back is the one passed in the state tuple, so these are the values
            // DefaultCallContext set from just a user and a description: 2147483647 is
            // int.MaxValue as a uint, and the description appears in brackets in the trace id.
            Assert.Equal("|en|", calleeContext.LanguageName);
            Assert.Equal(2147483647u, calleeContext.MaxAge);
            Assert.StartsWith("Default:[unit test]:", calleeContext.GetTraceIds().Single());

            // One queue-time event per item, in order, spanning creation to start.
            var events = pool.Events.ToList();
            Assert.Equal(new[] { "op0", "op1", "op2", "op3", "op4" }, events.Select(e => e.Operation));
            Assert.All(events, e =>
            {
                Assert.Equal(Device, e.Id);
                // Each event carries the very context object given to WorkItemContext and the
                // operation text given there.
                Assert.Same(context, e.Context);
                Assert.True(e.Start <= e.End);
            });
            // A pool of size one creates its single worker once, and reports it in the queue info.
            Assert.Single(logger.Entries, entry => entry.Message.ToString().StartsWith("Created a new ThreadPool thread"));
            Assert.Contains(pool.QueueInfo, info => info.Item2 == 1);
        }

        [Fact]
        public void TheWorkerCountNeverExceedsThePoolSize()
        {
            var logger = new RecordingLogger();
            var threads = new ConcurrentDictionary<int, bool>();
            var release = new ManualResetEventSlim(false);
            var done = new CountdownEvent(8);
            // Two workers and eight items that all block on release, so every item that starts
            // ties up its worker until release is set.
            var pool = new RecordingPool(2, logger);
            try
            {
                for (int i = 0; i < 8; i++)
                {
                    pool.QueueUserWorkItem(new WorkItemContext(Device, null, _ =>
                    {
                        // Distinct managed thread ids count the workers that ran items.
                        threads[Thread.CurrentThread.ManagedThreadId] = true;
                        // The 10 s limit stops a worker from blocking forever if the test fails
                        // before release.
                        release.Wait(TimeSpan.FromSeconds(10));
                        done.Signal();
                    }, null, "blocking"));
                }

                // Both workers are busy before any item may end, so a third would show here.
                SpinWait.SpinUntil(() => threads.Count == 2, TimeSpan.FromSeconds(30));
                // Releasing lets both workers drain the remaining six items; done counts all
                // eight.
                release.Set();
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                pool.Dispose();
            }

            // Only two thread ids and two creation messages for eight items show that no third
            // worker was started.
            Assert.Equal(2, threads.Count);
            Assert.Equal(2, logger.Entries.Count(entry => entry.Message.ToString().StartsWith("Created a new ThreadPool thread")));
            Assert.Contains(pool.QueueInfo, info => info.Item2 == 2);
        }

        [Fact]
        public void ADisposedPoolRunsNoMoreItems()
        {
            // A one-worker pool; the first item signals that it has started and then holds the
            // worker until release.
            var pool = new RecordingPool(1, new RecordingLogger());
            var first = new ManualResetEventSlim(false);
            var release = new ManualResetEventSlim(false);
            pool.QueueUserWorkItem(new WorkItemContext(Device, null, _ => { first.Set(); release.Wait(TimeSpan.FromSeconds(10)); }, null, "first"));
            Assert.True(first.Wait(TimeSpan.FromSeconds(10)));

            // The worker is inside the first item while the pool is disposed and the next item queued,
            // so it meets the stop request before it could take that item, however the threads are scheduled.
            pool.Dispose();
            var late = new ManualResetEventSlim(false);
            // Queued after Dispose; its return value is not checked, only that the item never
            // runs.
            pool.QueueUserWorkItem(new WorkItemContext(Device, null, _ => late.Set(), null, "late"));
            release.Set();

            // 300 ms without the late item running is taken as proof that it was not picked up.
            Assert.False(late.Wait(TimeSpan.FromMilliseconds(300)));
        }

        [Fact]
        public void WithoutPrivateThreadsItemsGoToTheSystemPoolAndAreRecorded()
        {
            var logger = new RecordingLogger();
            var ran = new ManualResetEventSlim(false);
            bool onPoolThread = false;
            // With usePrivate false, items go to the system thread pool even though a size of 4 is
            // passed.
            var pool = new RecordingPool(4, logger, usePrivate: false);

            Assert.True(pool.QueueUserWorkItem(new WorkItemContext(Device, null, _ => { onPoolThread = Thread.CurrentThread.IsThreadPoolThread; ran.Set(); }, null, "system")));
            Assert.True(ran.Wait(TimeSpan.FromSeconds(10)));
            pool.Dispose();

            // The item ran on a system pool thread and its queue-time event was still recorded; no
            // queue info arrived, the maximum pool size reads 0, and no worker creation was
            // logged.
            Assert.True(onPoolThread);
            Assert.Equal("system", pool.Events.Single().Operation);
            Assert.Empty(pool.QueueInfo);
            Assert.Equal(0u, pool.MaxThreadPoolSize);
            Assert.Empty(logger.Entries);
        }

        [Fact]
        public void PrivateWorkerThreadRunsOneItemAtATimeAndStops()
        {
            var worker = new PrivateWorkerThread(new RecordingLogger());
            // The name given to Startup becomes the worker thread's name.
            worker.Startup("Worker-A");
            var entered = new ManualResetEventSlim(false);
            var release = new ManualResetEventSlim(false);
            string threadName = null;

            Assert.True(worker.AssignNewWorkItem(new PrivateWorkerThread.WorkItem(_ => { threadName = Thread.CurrentThread.Name; entered.Set(); release.Wait(TimeSpan.FromSeconds(10)); }, null)));
            Assert.True(entered.Wait(TimeSpan.FromSeconds(10)));
            // While an item runs, assigning the next one waits for it to finish.
            var second = new ManualResetEventSlim(false);
            // Runs on another task because AssignNewWorkItem blocks while an item is running; the
            // call is still pending after 200 ms and completes with true once the first item is
            // released.
            var assign = System.Threading.Tasks.Task.Run(() => worker.AssignNewWorkItem(new PrivateWorkerThread.WorkItem(_ => second.Set(), null)));
            Assert.False(assign.Wait(200));
            release.Set();
            Assert.True(assign.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(assign.Result);
            Assert.True(second.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("Worker-A", threadName);

            worker.Shutdown();
            // IsStarted is polled, giving the thread up to 10 s to stop after Shutdown.
            Assert.True(SpinWait.SpinUntil(() => !worker.IsStarted, TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void AFailingWorkItemDoesNotStopTheWorker()
        {
            var worker = new PrivateWorkerThread(new RecordingLogger());
            worker.Startup("Worker-B");
            try
            {
                // The assignment succeeds even though the item will throw.
                Assert.True(worker.AssignNewWorkItem(new PrivateWorkerThread.WorkItem(_ => throw new InvalidOperationException("boom"), null)));
                var after = new ManualResetEventSlim(false);

                // SpinUntil repeats the assignment until it returns true, within 10 s; the second
                // item running shows that the worker thread outlived the exception.
                Assert.True(SpinWait.SpinUntil(() => worker.AssignNewWorkItem(new PrivateWorkerThread.WorkItem(_ => after.Set(), null)), TimeSpan.FromSeconds(10)));
                Assert.True(after.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                // Shutdown sits in finally so the worker thread ends even when an assert fails.
                worker.Shutdown();
            }
        }
    }
}
