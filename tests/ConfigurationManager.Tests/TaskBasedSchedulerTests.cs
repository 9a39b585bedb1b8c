/*
 * Tests the task-based dynamic variable poller by binding it to a stub device workspace that
 * records every read, its invalid flag and its time on a shared stopwatch. The answer field
 * decides what a read returns, so a test can make reads fail. A stub validity resolver reports the
 * valid flag given to NewScheduler. The data source stub captures the scheduler's value-changed
 * handler, so a test can push value changes itself. Every scheduler a test builds is kept and has
 * polling ended in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Async.Configuration;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace ConfigurationManager.Tests
{
    /// <summary>
    /// 043's task-based poller of dynamic variables, bound (as 114 binds a scheduler) to a device
    /// workspace that records each read, with 137's call context manager.
    /// </summary>
    public class TaskBasedSchedulerTests : IDisposable
    {
        private static readonly IdedValueItemReferenceIdentifier Pv = new IdedValueItemReferenceIdentifier(0x4014, ItemTypeEnum.Variable);
        private static readonly IdedValueItemReferenceIdentifier LoopCurrent = new IdedValueItemReferenceIdentifier(0x4015, ItemTypeEnum.Variable);

        private readonly RecordingLogger logger = new RecordingLogger();
        /// <summary>
        /// A 20 ms polling delay keeps the loop fast. The device status test expects one status
        /// read across four seconds although the item is added with 50, which fits the 60000 ms
        /// DeviceStatusMaxAge here.
        /// </summary>
        private readonly ConfigurationSettings settings = new ConfigurationSettings { PollingDelayInMs = 20, DeviceStatusMaxAge = 60000 };
        private readonly ConcurrentQueue<Read> reads = new ConcurrentQueue<Read>();
        /// <summary>
        /// All read times are milliseconds on this one stopwatch, so gaps between reads can be
        /// compared.
        /// </summary>
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly List<TaskBasedDynamicVariableScheduler> schedulers = new List<TaskBasedDynamicVariableScheduler>();
        /// <summary>
        /// Set when the scheduler subscribes through add_NotifyValueChanged, and called directly by
        /// the device status test.
        /// </summary>
        private Action<ValueChangedEventArgs> notifyValueChanged;

        /// <summary>What the workspace's read answers (a completed read by default).</summary>
        private Func<Task<GetSourceValueResult>> answer = () => Task.FromResult(new GetSourceValueResult(new SourceValue(1.0f, null, DateTime.UtcNow)));

        private class Read
        {
            public IdedValueItemReferenceIdentifier Reference;
            public bool IsInvalid;
            public long At;
        }

        private TaskBasedDynamicVariableScheduler NewScheduler(bool isFdiCompliant = false, bool valid = true)
        {
            var dataSource = Stub.Of<IDataSource>(c =>
            {
                if (c.MethodName == "add_NotifyValueChanged")
                {
                    notifyValueChanged = (Action<ValueChangedEventArgs>)c.Args[0];
                }

                return null;
            });
            var workspace = Stub.Of<IDeviceWorkspace>(c =>
            {
                switch (c.MethodName)
                {
                    case "get_DataSource":
                        return dataSource;
                    case "GetSourceValueAsync":
                        reads.Enqueue(new Read { Reference = (IdedValueItemReferenceIdentifier)c.Args[0], IsInvalid = (bool)c.Args[1], At = clock.ElapsedMilliseconds });
                        return answer();
                    default:
                        return null;
                }
            });
            // Every validity query answers with the valid flag given to NewScheduler.
            var validity = Stub.Of<IAttributeResolver>(c => c.MethodName == "GetAttributes"
                ? new List<AttributeResult> { new AttributeResult(new Status(null, StatusType.Success, true), valid, AttributeNameEnum.Validity) }
                : null);
            var resolvers = Stub.Of<IAttributeResolverLocator>(c => c.MethodName == "GetAttributeResolvers"
                ? new[] { new AttributeResolverContainer(validity, (EddAttributesSpecifier)c.Args[0]) }
                : null);
            var userContexts = Stub.Of<IUserContextFactory>(c => new UserContext("poller"));

            var scheduler = new TaskBasedDynamicVariableScheduler(settings, logger, new SystemId("hart-1"), userContexts);
            scheduler.Create(workspace, new CallContextManager(logger), resolvers, isFdiCompliant);
            schedulers.Add(scheduler);
            return scheduler;
        }

        /// <summary>
        /// References are matched by value access key, so equal keys from different instances count
        /// as the same item.
        /// </summary>
        private List<Read> ReadsOf(IdedValueItemReferenceIdentifier reference) => reads.Where(r => r.Reference.ValueAccessKeyEquals(reference)).ToList();

        public void Dispose()
        {
            schedulers.ForEach(s => s.EndPolling());
        }

        [Fact]
        public void Polls_due_items_oldest_first_and_each_again_after_its_max_age()
        {
            var scheduler = NewScheduler();
            // Both items are due at once, and Pv, added first, is expected to be read first.
            scheduler.AddPollItem(Pv, 300, true, 5);
            scheduler.AddPollItem(LoopCurrent, 600000, true, 5);

            scheduler.ResumePolling();

            Assert.True(Wait.Until(() => ReadsOf(Pv).Count >= 3));
            var all = reads.ToList();
            Assert.True(all[0].Reference.ValueAccessKeyEquals(Pv));
            Assert.True(all[1].Reference.ValueAccessKeyEquals(LoopCurrent));
            Assert.Single(ReadsOf(LoopCurrent));
            var pv = ReadsOf(Pv);
            // Each Pv re-read comes at least 290 ms after the one before, close to its 300 ms max
            // age, while LoopCurrent's 600000 ms keeps it at a single read.
            Assert.All(pv.Zip(pv.Skip(1), (a, b) => b.At - a.At), gap => Assert.True(gap >= 290, $"re-read after {gap} ms"));
        }

        [Fact]
        public void Reads_start_with_resume_pauses_nest_and_end_stops_the_loop_even_while_paused()
        {
            var scheduler = NewScheduler();
            scheduler.AddPollItem(Pv, 50, true, 5);

            // Nothing is read before the first resume, so a new scheduler starts paused.
            Thread.Sleep(300);
            Assert.Empty(reads);

            // An extra resume gives no credit against the next pause.
            scheduler.ResumePolling();
            scheduler.ResumePolling();
            Assert.True(Wait.Until(() => reads.Count >= 2));

            // Two pauses after two resumes: one further resume must not restart the loop, and a
            // second must.
            scheduler.PausePolling();
            scheduler.PausePolling();
            Thread.Sleep(500);
            var paused = reads.Count;
            scheduler.ResumePolling();
            Thread.Sleep(400);
            Assert.Equal(paused, reads.Count);

            scheduler.ResumePolling();
            Assert.True(Wait.Until(() => reads.Count > paused));

            scheduler.PausePolling();
            // Ending while paused must still stop the loop, which the log line confirms.
            scheduler.EndPolling();
            Assert.True(Wait.Until(() => logger.Has("shutting down the GetNextPollItemAsync task")));
            var ended = reads.Count;
            // A resume after the end must not start reads again.
            scheduler.ResumePolling();
            Thread.Sleep(300);
            Assert.Equal(ended, reads.Count);
        }

        [Fact]
        public void A_failed_read_does_not_stop_polling()
        {
            var scheduler = NewScheduler();
            // The read fails through its task, and polling still has to reach three reads.
            answer = () => Task.FromException<GetSourceValueResult>(new HttpRequestException("unreachable"));
            scheduler.AddPollItem(Pv, 50, true, 5);

            scheduler.ResumePolling();
            Assert.True(Wait.Until(() => reads.Count >= 3));

            // A read that throws at once, not through its task, does not end the loop either.
            answer = () => throw new InvalidOperationException("no session");
            // Reads are counted from here on, so the three further reads all come from the
            // synchronously throwing answer.
            var failed = reads.Count;
            Assert.True(Wait.Until(() => reads.Count >= failed + 3));
        }

        [Fact]
        public void Items_are_counted_per_caller_and_only_dynamic_ones_are_removed()
        {
            var scheduler = NewScheduler();
            var fixedItem = new IdedValueItemReferenceIdentifier(0x4016, ItemTypeEnum.Variable);

            // Pv is added twice and is counted per caller. fixedItem is not dynamic, and the
            // response code item is also added.
            scheduler.AddPollItem(Pv, 1000, true, 5);
            scheduler.AddPollItem(Pv, 1000, true, 5);
            scheduler.AddPollItem(fixedItem, 1000, false, 5);
            scheduler.AddPollItem(Constants.HartResponseCodeRefId, 1000, true, 5);

            scheduler.RemoveDynamicPollItem(Pv);
            scheduler.RemoveDynamicPollItem(fixedItem);
            // Pv survives the first removal and fixedItem is kept because it is not dynamic. The
            // count of two also shows the response code item is not listed in PollItemList.
            Assert.Equal(2, scheduler.PollItemList.Count());

            scheduler.RemoveDynamicPollItem(Pv);
            var left = Assert.Single(scheduler.PollItemList);
            Assert.True(((DdItemReferenceIdentifier)left).ValueAccessKeyEquals(fixedItem));

            // ClearPollList also removes the non-dynamic item that RemoveDynamicPollItem kept.
            scheduler.ClearPollList();
            Assert.Empty(scheduler.PollItemList);
        }

        [Fact]
        public void The_device_status_is_polled_at_its_own_max_age_and_fresh_values_postpone_a_read()
        {
            var scheduler = NewScheduler();
            scheduler.AddPollItem(Constants.HartDeviceStatusRefId, 50, true, 5);
            scheduler.AddPollItem(Pv, 2000, true, 5);
            scheduler.ResumePolling();
            Assert.True(Wait.Until(() => ReadsOf(Pv).Count == 1 && ReadsOf(Constants.HartDeviceStatusRefId).Count == 1));

            // A value of the PV arriving from elsewhere makes it fresh again.
            var key = new ReferenceIdentifierBuilder().MakeFullValueReferenceIdentifier(Pv.ResolvedItemType, Pv.ValueAccessKey, Pv.ValueAccessKey);
            // Notifications come every 100 ms for 4 s, twice Pv's 2000 ms max age, so without them
            // Pv would be read again.
            var until = clock.ElapsedMilliseconds + 4000;
            while (clock.ElapsedMilliseconds < until)
            {
                var change = new ValueChangedEventArgs(new SystemId("hart-1"));
                change.ValueList.Add(new ValueChange(key, null, null, null, null));
                notifyValueChanged(change);
                Thread.Sleep(100);
            }

            Assert.Single(ReadsOf(Pv));
            // Once the notifications stop, Pv becomes due and is read a second time.
            Assert.True(Wait.Until(() => ReadsOf(Pv).Count == 2));
            Assert.Single(ReadsOf(Constants.HartDeviceStatusRefId));
        }

        [Fact]
        public void An_invalid_item_of_an_fdi_compliant_device_is_read_as_invalid()
        {
            // A compliant device whose item is invalid has the item read with the invalid flag
            // set.
            var compliant = NewScheduler(isFdiCompliant: true, valid: false);
            compliant.AddPollItem(Pv, 600000, true, 5);
            compliant.ResumePolling();
            Assert.True(Wait.Until(() => reads.Count == 1));
            Assert.True(reads.Single().IsInvalid);

            // Both schedulers record into the same reads queue, so this read is the second. The
            // first scheduler's 600000 ms max age keeps it from reading again.
            var other = NewScheduler(isFdiCompliant: false, valid: false);
            other.AddPollItem(Pv, 600000, true, 5);
            other.ResumePolling();
            Assert.True(Wait.Until(() => reads.Count == 2));
            Assert.False(reads.Last().IsInvalid);
        }
    }
}
