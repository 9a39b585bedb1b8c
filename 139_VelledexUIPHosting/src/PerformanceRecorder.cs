/*
 * Collects timestamped marks between Start and StopAndTrace into a text buffer. It then writes
 * them, with the total elapsed time, as one DATA trace event and empties the buffer for the next
 * run.
 */
using Fdi.Frame;
using System;
using System.Diagnostics;
using System.Text;

namespace Velledex.UIPHosting
{
    public class PerformanceRecorder : IPerformanceRecorder
    {
        private readonly ITrace trace;
        private Stopwatch stopwatch;
        private readonly StringBuilder outputBuilder;
        private TimeSpan previousTimespan;

        public PerformanceRecorder(ITrace trace)
        {
            this.trace = trace;
            this.outputBuilder = new StringBuilder();
        }

        public void AddMark(string message)
        {
            if (this.stopwatch != null)
            {
                var now = this.stopwatch.Elapsed;
                // Latency is the gap since the previous mark or since Start; e.g. marks at 0.12 s
                // and 0.30 s log latencies of 0.12 s and 0.18 s. Marks made while no stopwatch is
                // running are dropped.
                this.outputBuilder.AppendLine($"{now} - {message} - Latency [{now - this.previousTimespan}]");
                this.previousTimespan = now;
            }
        }

        public void Start()
        {
            // Each Start replaces the stopwatch; lines added since the last trace stay in the builder
            // until the next trace.
            this.stopwatch = Stopwatch.StartNew();
            this.previousTimespan = this.stopwatch.Elapsed;
        }

        public void StopAndTrace()
        {
            if (this.stopwatch != null)
            {
                this.stopwatch.Stop();
                this.outputBuilder.AppendLine($"Total time - {this.stopwatch.Elapsed}");
                this.trace.TraceEvent(TraceEventTypes.DATA, "UIP Hosting - DeviceAccess.Performance", this.outputBuilder.ToString());
                this.outputBuilder.Clear();
            }

            // With no stopwatch, later AddMark calls do nothing until Start runs again; a
            // StopAndTrace with no prior Start traces nothing.
            this.stopwatch = null;
        }
    }
}
