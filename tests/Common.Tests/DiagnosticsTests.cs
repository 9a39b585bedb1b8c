/*
 * Tests for DiagnosticCollector. An event recorded through the static Current collector reaches
 * the handler registered for its type. That handler feeds latency calculators and accumulators
 * keyed by entity name and label, and it logs a JSON timeline entry. Custom accumulators come from
 * registered factories and are cleared by Reset. The static Current is swapped in around recording
 * and restored afterwards, so other tests keep their collector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Diagnostics.JSON;
using Xunit;

namespace Common.Tests
{
    public class DiagnosticsTests
    {
        // A timed step as the parts' events (e.g. 114's ThreadPoolQueueTimeEvent) describe one.
        private class StepEvent : RootObjectDiagnosticEvent
        {
            public SystemId Id;
            public List<string> TraceIds;
            public DateTime Start;
            public DateTime End;

            /// <summary>
            /// Builds a timespan timeline event from the fields; the fixed "details" text reappears
            /// in the JSON under Data.Details.Data.
            /// </summary>
            public override RootObject MakeRootObject()
            {
                return MakeTimeSpanEvent(Id, "Read step", "Step", TraceIds, "details", Start, End, "Test.Area");
            }

            public override SystemId GetId() => Id;
        }

        [Fact]
        public void RecordedStepsAreTimedAndWrittenAsAJsonTimelineEntry()
        {
            var logger = new RecordingLogger();
            var collector = new DiagnosticCollector();
            // The host's part: a handler per event type that times the step and logs its timeline event.
            collector.AddHandler<StepEvent>((name, evt, c) =>
            {
                // The collector passes the event as the base type, together with the name it was
                // recorded under; asking later with the same name and label returns the same
                // calculator and accumulator, which is how the test reads them.
                var step = (StepEvent)evt;
                c.GetLatencyCalculator(name, "Read").Add(step.End - step.Start);
                c.GetAccumulator(name, "Reads").Increment();
                logger.Log(new DiagnosticLogEntry(step.GetId(), step.MakeRootObject()));
                return true;
            });
            // Current and the thread culture are shared state, so both are saved first and
            // restored in finally; the JSON dates are written while the invariant culture is still
            // in force.
            var previous = DiagnosticCollector.Current;
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            DiagnosticCollector.Current = collector;
            try
            {
                var start = new DateTime(2024, 5, 6, 13, 4, 5, 250);
                // Two steps of 200 ms and 400 ms from the same start: latency totals 600 ms over 2
                // items, and the report line gives 300 ms, which is 600 divided by 2.
                DiagnosticCollector.StaticRecord("Device-9", new StepEvent { Id = new SystemId("Device-9"), TraceIds = new List<string> { "t1" }, Start = start, End = start.AddMilliseconds(200) });
                DiagnosticCollector.StaticRecord("Device-9", new StepEvent { Id = new SystemId("Device-9"), TraceIds = new List<string> { "t2" }, Start = start, End = start.AddMilliseconds(400) });
            }
            finally
            {
                DiagnosticCollector.Current = previous;
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            var latency = collector.GetLatencyCalculator("Device-9", "Read").GetCalculation();
            Assert.Equal(2, latency.TotalItems);
            Assert.Equal(TimeSpan.FromMilliseconds(600), latency.TotalTime);
            Assert.Equal(2, collector.GetAccumulator("Device-9", "Reads").Current);
            var report = collector.GetPrintableDiagnostics();
            Assert.Contains("Total for [Read] = 300 ms", report);
            Assert.Contains("Elapsed Time = ", report);

            // Only the last entry is checked, the one from the second step: trace id t2, and an
            // end 400 ms after a start at .250 s, giving .650 s.
            var entry = logger.Entries.Last();
            Assert.IsType<DiagnosticLogEntry>(entry);
            // Categories are the entity id followed by "Diagnostic", and Message holds the JSON
            // text with exactly one event under Events.
            Assert.Equal(new[] { "Device-9", "Diagnostic" }, entry.Categories);
            var json = JObject.Parse((string)entry.Message);
            var evtJson = json["Events"].Single();
            Assert.Equal("1.0.0", (string)evtJson["Version"]);
            Assert.Equal("timespan", (string)evtJson["Header"]["TimelineEventType"]);
            Assert.Equal("Device-9", (string)evtJson["Header"]["Entity"]);
            Assert.Equal("t2", (string)evtJson["Header"]["TraceIds"].Single());
            Assert.Equal("05/06/2024 01:04:05.250 PM", (string)evtJson["Data"]["StartTime"]);
            Assert.Equal("05/06/2024 01:04:05.650 PM", (string)evtJson["Data"]["EndTime"]);
            Assert.Equal("details", (string)evtJson["Data"]["Details"]["Data"]);
        }

        /// <summary>
        /// Reset sets the count to zero and the printed text shows the count, so the test can
        /// observe both through the collector.
        /// </summary>
        private class CountingAccumulator : CustomAccumulator
        {
            public int Count;
            public override void Reset() => Count = 0;
            public override string GetPrintableDiagnostics() => "Counted " + Count;
        }

        [Fact]
        public void CustomAccumulatorsNeedARegisteredFactoryAndAreReset()
        {
            var collector = new DiagnosticCollector();

            // Asking for a custom accumulator before any factory has been added throws.
            Assert.Throws<InvalidOperationException>(() => collector.GetCustomAccumulator<CountingAccumulator>("c"));

            collector.AddCustomAccumulator(() => new CountingAccumulator());
            collector.GetCustomAccumulator<CountingAccumulator>("c").Count = 5;
            // The name "c" maps to one instance, so the count of 5 set above is the one that
            // appears in the printed diagnostics.
            Assert.Same(collector.GetCustomAccumulator<CountingAccumulator>("c"), collector.GetCustomAccumulator<CountingAccumulator>("c"));
            Assert.Contains("Counted 5", collector.GetPrintableDiagnostics());

            collector.Reset();
            // After the collector's Reset, the accumulator under "c" reads 0.
            Assert.Equal(0, collector.GetCustomAccumulator<CountingAccumulator>("c").Count);
        }
    }
}
