using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Velledex.Utilities.Common.Events;
using Velledex.Utilities.Common.Interfaces;
using Xunit;

namespace UtilitiesCommon.Tests
{
    /// <summary>An event of the kind the screen parts declare (e.g. 071's SubscribeEvent).</summary>
    public class TrackedItemEvent : CompositePresentationEvent<string>
    {
    }

    public class EventTests
    {
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

        [Fact]
        public void PublishReachesEverySubscriberUntilItsTokenIsUnsubscribed()
        {
            var evt = new TrackedItemEvent();
            var first = new List<string>();
            var second = new List<string>();
            SubscriptionToken firstToken = evt.Subscribe(first.Add);
            evt.Subscribe(second.Add);

            evt.Publish("a");
            evt.Unsubscribe(firstToken);
            evt.Publish("b");
            evt.Unsubscribe(new SubscriptionToken());
            evt.Publish(null);

            Assert.Equal(new[] { "a" }, first);
            Assert.Equal(new[] { "a", "b", null }, second);
        }

        [Fact]
        public void SubscriberMayUnsubscribeItselfWhilePublishing()
        {
            var evt = new TrackedItemEvent();
            var received = new List<string>();
            SubscriptionToken token = null;
            token = evt.Subscribe(p => { received.Add(p); evt.Unsubscribe(token); }, ThreadOption.PublisherThread, true, null);

            evt.Publish("once");
            evt.Publish("twice");

            Assert.Equal(new[] { "once" }, received);
        }

        [Fact]
        public void FilterDecidesWhichPayloadsReachTheSubscriber()
        {
            var evt = new TrackedItemEvent();
            var received = new List<string>();
            evt.Subscribe(received.Add, ThreadOption.PublisherThread, true, p => p != null && p.StartsWith("dev"));

            evt.Publish("device");
            evt.Publish("other");
            evt.Publish(null);

            Assert.Equal(new[] { "device" }, received);
        }

        private sealed class Subscriber
        {
            public static int Calls;

            public void OnEvent(string payload)
            {
                Interlocked.Increment(ref Calls);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference SubscribeOnOtherThread(TrackedItemEvent evt, bool keepAlive)
        {
            WeakReference reference = null;
            var thread = new Thread(() =>
            {
                var subscriber = new Subscriber();
                evt.Subscribe(subscriber.OnEvent, ThreadOption.PublisherThread, keepAlive, null);
                reference = new WeakReference(subscriber);
            });
            thread.Start();
            thread.Join();
            return reference;
        }

        [Fact]
        public void WeaklyHeldSubscriberIsDroppedOnceCollectedAndStronglyHeldOneIsKept()
        {
            var weakEvent = new TrackedItemEvent();
            var strongEvent = new TrackedItemEvent();
            WeakReference weak = SubscribeOnOtherThread(weakEvent, false);
            WeakReference strong = SubscribeOnOtherThread(strongEvent, true);

            for (int i = 0; i < 10 && weak.IsAlive; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            Assert.False(weak.IsAlive);
            Assert.True(strong.IsAlive);

            Subscriber.Calls = 0;
            weakEvent.Publish("x");
            strongEvent.Publish("x");
            Assert.Equal(1, Subscriber.Calls);
        }

        [Fact]
        public void BackgroundThreadSubscriberRunsOnAnotherThreadWithoutHoldingUpThePublisher()
        {
            var evt = new TrackedItemEvent();
            var release = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            int handlerThread = 0;
            evt.Subscribe(p => { release.Wait(Patience); handlerThread = Thread.CurrentThread.ManagedThreadId; done.Set(); }, ThreadOption.BackgroundThread, true, null);

            evt.Publish("scan");
            Assert.False(done.IsSet);
            release.Set();

            Assert.True(done.Wait(Patience));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, handlerThread);
        }

        /// <summary>A UI thread: a loop that runs what is posted to its synchronization context.</summary>
        private sealed class UiThread : SynchronizationContext, IDisposable
        {
            private readonly BlockingCollection<Tuple<SendOrPostCallback, object>> queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();
            private readonly Thread thread;

            public UiThread()
            {
                thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (var item in queue.GetConsumingEnumerable())
                    {
                        item.Item1(item.Item2);
                    }
                });
                thread.Start();
            }

            public int ThreadId => thread.ManagedThreadId;

            public override void Post(SendOrPostCallback d, object state) => queue.Add(Tuple.Create(d, state));

            public void Run(Action action)
            {
                var ran = new ManualResetEventSlim();
                Post(_ => { action(); ran.Set(); }, null);
                Assert.True(ran.Wait(Patience));
            }

            public void Dispose()
            {
                queue.CompleteAdding();
                thread.Join();
            }
        }

        [Fact]
        public void UiThreadSubscriberRunsOnTheThreadItSubscribedFrom()
        {
            using (var ui = new UiThread())
            {
                var evt = new TrackedItemEvent();
                var done = new ManualResetEventSlim();
                int handlerThread = 0;
                string received = null;
                ui.Run(() => evt.Subscribe(p => { received = p; handlerThread = Thread.CurrentThread.ManagedThreadId; done.Set(); }, ThreadOption.UIThread, true, null));

                evt.Publish("selected");

                Assert.True(done.Wait(Patience));
                Assert.Equal("selected", received);
                Assert.Equal(ui.ThreadId, handlerThread);
            }
        }
    }
}
