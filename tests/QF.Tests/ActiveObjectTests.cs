/*
 * Checks that an active object runs its hierarchical state machine on the OS thread it is started
 * on. It also checks that events posted to the object or published through a Publisher reach it in
 * order, and that terminating the thread ends the object. Pump writes each entry, exit and handled
 * event to a blocking log, and the test reads that log through Next with a timeout, so every
 * assertion waits for the other thread instead of sleeping. AcknCatcher receives the thread's
 * termination acknowledgement and releases the test once it arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Velledex.CdbServices.QF.Event;
using Velledex.CdbServices.QF.Event.Standard;
using Velledex.CdbServices.QF.Interfaces;
using Velledex.CdbServices.QF.Runnable;
using Velledex.CdbServices.QF.Thread;
using Xunit;
using static Velledex.CdbServices.QF.StateMachine.Hsm;

namespace QF.Tests
{
    /// <summary>
    /// Carries a number, so the log shows the order in which ticks were handled.
    /// </summary>
    public class Tick : AutoSig<Tick>
    {
        public Tick(int n) { N = n; }
        public int N { get; }
    }

    /// <summary>An active object whose states run on the OS thread it is started on.</summary>
    public class Pump : ActiveObject
    {
        /// <summary>
        /// Written on the active object's thread and read on the test thread; BlockingCollection
        /// lets the reader wait for the next entry.
        /// </summary>
        public readonly BlockingCollection<string> Log = new BlockingCollection<string>();

        public Pump() : base(10)
        {
            // The initial transition enters Stopped, whose entry logs the id of the thread it runs
            // on; Go moves to Running, which handles Tick without a transition.
            RootState.INIT(() => Q_INIT(RootState["Stopped"]))
                .State("Stopped")
                    .ENTRY(() => Log.Add("Stopped+ on " + Thread.CurrentThread.ManagedThreadId))
                    .EXIT(() => Log.Add("Stopped-"))
                    .Event<Go>(ev => Q_TRAN(RootState["Running"]))
                .EndState()
                .State("Running")
                    .ENTRY(() => Log.Add("Running+"))
                    .Event<Tick>(ev => { Log.Add("tick " + ev.N); return SH_Action.HANDLED; })
                .EndState();
        }
    }

    /// <summary>Receives the terminate acknowledgement of the thread.</summary>
    public class AcknCatcher : IEvRcvr
    {
        public readonly ManualResetEventSlim Acknowledged = new ManualResetEventSlim();
        public int NumTerminated;

        public bool EventIn(Velledex.CdbServices.QF.Event.Object ev)
        {
            if (ev is Terminate.Ackn ackn)
            {
                // Copied before Acknowledged is set, so a thread that has waited on the event
                // reads the count.
                NumTerminated = ackn.NumTerminated;
                Acknowledged.Set();
            }
            return false;
        }
    }

    public class ActiveObjectTests
    {
        private static string Next(Pump pump)
        {
            // TryTake waits up to 30 seconds for the next entry; if none arrives in that time the
            // test fails with the message instead of blocking forever.
            Assert.True(pump.Log.TryTake(out var line, TimeSpan.FromSeconds(30)), "the active object did not answer");
            return line;
        }

        [Fact]
        public void ActiveObjectRunsItsStateMachineOnItsThreadAndPublishedEventsReachSubscribers()
        {
            var thread = new OSThread();
            thread.Start();
            var pump = new Pump();
            pump.Start(thread);
            var catcher = new AcknCatcher();
            try
            {
                // The first entry comes from Stopped's entry action, and its thread id must differ
                // from the test thread's.
                Assert.NotEqual("Stopped+ on " + Thread.CurrentThread.ManagedThreadId, Next(pump));

                pump.postFIFO(new Go());
                // postFIFO queues Go, and its transition logs Stopped's exit before Running's
                // entry.
                Assert.Equal("Stopped-", Next(pump));
                Assert.Equal("Running+", Next(pump));

                var seen = new List<int>();
                var publisher = new Publisher<Tick>();
                // The first handler posts the tick to the pump's queue, and the second records its
                // number and disposes it.
                publisher += (sender, ev) => pump.postFIFO(ev);
                publisher += (sender, ev) => { seen.Add(ev.N); ev.Dispose(); };
                publisher.OnEvent(this, new Tick(1));
                publisher.OnEvent(this, new Tick(2));

                Assert.Equal("tick 1", Next(pump));
                Assert.Equal("tick 2", Next(pump));
                Assert.Equal(new[] { 1, 2 }, seen);

                // Terminating the thread ends the active object with it; its queue takes nothing more.
                thread.EventIn(new Terminate.Req(catcher));
                // Waits up to 30 seconds for the thread's acknowledgement.
                Assert.True(catcher.Acknowledged.Wait(TimeSpan.FromSeconds(30)), "the thread did not acknowledge its termination");
                Assert.Equal(2, catcher.NumTerminated);
                pump.postFIFO(new Tick(3));
                // After termination the posted tick produces no log entry within 200 ms.
                Assert.False(pump.Log.TryTake(out _, TimeSpan.FromMilliseconds(200)));
            }
            finally
            {
                // If the test failed before the acknowledgement arrived, the thread is terminated
                // here so it does not outlive the test; otherwise nothing is sent again.
                if (!catcher.Acknowledged.IsSet)
                {
                    thread.EventIn(new Terminate.Req(catcher));
                    catcher.Acknowledged.Wait(TimeSpan.FromSeconds(30));
                }
            }
        }
    }
}
