/*
 * Tests SimpleLogger, which writes entries to a dated trace file in a given folder and, depending
 * on its boolean switches, also to the console and to Trace listeners. Severity switches and added
 * rules decide ShouldLog, and AllowLogging(false) overrides both. When the constructor's last
 * argument is false, entries are written by a background thread, yet they still arrive in the
 * order they were logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Velledex.CCS.Common.Logging.Common;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Logging.Simple;
using Xunit;

namespace Logging.Tests
{
    public class SimpleLoggerTests
    {
        /// <summary>
        /// The file name is "trace_" plus today's UTC date in short form with "/" replaced by "_",
        /// so the test finds the file the logger writes today.
        /// </summary>
        private static string TraceFile(TempDir dir) =>
            dir.File($"trace_{DateTime.UtcNow.Date.ToShortDateString().Replace("/", "_")}.log");

        [Fact]
        public void WritesEntriesToFileConsoleAndTraceAndDropsDisabledSeverities()
        {
            using (var dir = new TempDir())
            using (var console = new StringWriter())
            using (var trace = new StringWriter())
            {
                var listener = new TextWriterTraceListener(trace);
                var oldOut = Console.Out;
                // The listener goes into the process-wide Trace.Listeners and is removed in
                // finally, so no later test writes to a disposed StringWriter.
                Trace.Listeners.Add(listener);
                Console.SetOut(console);
                try
                {
                    var logger = new SimpleLogger(dir.Path, true, true, true, true, new Formatter(), true);
                    var properties = new Dictionary<string, object> { { "frame", new byte[] { 0x0A, 0xFF } } };
                    // Priority 3 and event id 17 appear in the header line; the byte-array
                    // property is rendered by the Formatter as "0x0AFF" under "[frame]".
                    logger.Log(new LogEntry("link lost", new[] { "Comm" }, properties, TraceEventType.Error, 3, 17));
                    // Information is off with these switches, so this entry reaches neither the
                    // file nor the console.
                    logger.Log(new LogEntry("routine detail", new[] { "Comm" }, TraceEventType.Information));
                    // Flushes the listener so its StringWriter holds the trace text before the
                    // checks.
                    listener.Flush();
                }
                finally
                {
                    Console.SetOut(oldOut);
                    Trace.Listeners.Remove(listener);
                }

                // The file begins with a "Start of Log" banner before the first entry.
                var file = File.ReadAllText(TraceFile(dir));
                Assert.StartsWith("======================Start of Log======================", file);
                Assert.Contains("Categories : [Comm], EventId [17], Severity [Error], Priority [3]", file);
                Assert.Contains("link lost", file);
                Assert.Contains("[frame]", file);
                Assert.Contains("0x0AFF", file);
                Assert.DoesNotContain("routine detail", file);
                Assert.Contains("Severity [Error], Priority [3]", console.ToString());
                Assert.DoesNotContain("routine detail", console.ToString());
                Assert.Contains("Severity [Error], Priority [3]", trace.ToString());
            }
        }

        [Fact]
        public void RulesWidenAndSeveritySwitchesAndMasterSwitchDecide()
        {
            using (var dir = new TempDir())
            {
                // With these switches, Verbose and Information entries are refused until a rule or
                // severity switch allows them.
                var logger = new SimpleLogger(dir.Path, true, true, false, false, new Formatter(), true);
                var audit = new LogEntry("audit note", new[] { "Audit" }, TraceEventType.Verbose);
                var info = new LogEntry("info note", new[] { "General" }, TraceEventType.Information);

                Assert.False(logger.ShouldLog(audit));
                // A rule widens logging: entries it matches pass even at a severity that is
                // otherwise off.
                logger.AllowLogging(new CategoryRule("Audit"));
                Assert.True(logger.ShouldLog(audit));

                Assert.False(logger.ShouldLog(info));
                // Turning Information on admits the info entry without any rule.
                logger.AllowLogging(true, TraceEventType.Information);
                Assert.True(logger.ShouldLog(info));

                // The master switch off refuses everything, whatever the rules and severities say.
                logger.AllowLogging(false);
                Assert.False(logger.ShouldLog(audit));
                Assert.False(logger.ShouldLog(info));
            }
        }

        [Fact]
        public void QueuedModeWritesTheEntriesFromItsLogThread()
        {
            using (var dir = new TempDir())
            {
                // The last argument false queues entries for the logger's own thread, so the file
                // fills some time after Log returns.
                var logger = new SimpleLogger(dir.Path, true, true, false, false, new Formatter(), false);
                logger.LogFormat(new LogEntry(null, new[] { "Comm" }, TraceEventType.Warning), "retry {0} of {1}", 2, 3);
                logger.Log(new LogEntry("second", new[] { "Comm" }, TraceEventType.Critical));

                var path = TraceFile(dir);
                string text = "";
                // Polls up to 600 times at 50 ms, about 30 seconds, until the second entry shows
                // up.
                for (var i = 0; i < 600 && !text.Contains("second"); i++)
                {
                    Thread.Sleep(50);
                    // FileShare.ReadWrite lets the file be read while the logger may still have it
                    // open for writing.
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var reader = new StreamReader(stream))
                    {
                        text = reader.ReadToEnd();
                    }
                }

                Assert.Contains("retry 2 of 3", text);
                // The formatted entry comes before "second", so the queue keeps the logging order.
                Assert.True(text.IndexOf("retry 2 of 3", StringComparison.Ordinal) < text.IndexOf("second", StringComparison.Ordinal));
            }
        }
    }
}
