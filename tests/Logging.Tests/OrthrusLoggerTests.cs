/*
 * These tests create loggers from LoggerFactory and the CCS adapter against real NLog targets,
 * then read what reaches the files, the console or standard error. Each test gets its own
 * temporary folder, and Dispose clears the NLog configuration so that targets set up by one test
 * stop writing before the next one runs. Tests call LogManager.Flush before reading any output,
 * and where they read files they first set the configuration to null so the targets close them.
 * Severity filtering is checked in three layers: the minimum level given to the factory, extra
 * rules passed at creation or set later, and the diagnostic channel that bypasses the minimum.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NLog;
using NLog.Targets;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Orthrus.CCSLogAdapter;
using Velledex.Orthrus.Logger;
using Velledex.Orthrus.Logger.Configuration;
using Velledex.Orthrus.Logger.LogComponents;
using Velledex.Orthrus.Logger.LogHelpers;
using Xunit;

namespace Logging.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so each test starts
    /// with a fresh folder and no NLog configuration.
    /// </summary>
    public class OrthrusLoggerTests : IDisposable
    {
        /// <summary>
        /// A folder of this test's own, deleted in Dispose.
        /// </summary>
        private readonly TempDir _dir = new TempDir();

        public void Dispose()
        {
            // Setting the configuration to null closes the NLog targets, so the files are released
            // before the folder is deleted.
            LogManager.Configuration = null;
            _dir.Dispose();
        }

        /// <summary>
        /// An entry with no extra properties; the categories passed in become its category list.
        /// </summary>
        private static OrthrusLogEntry Entry(string message, TraceEventType severity, params string[] categories) =>
            new OrthrusLogEntry(message, categories.ToList(), new Dictionary<string, object>(), severity);

        [Fact]
        public void FileLoggerWritesTextLinesAtOrAboveItsLevel()
        {
            // Minimum level Information: the Warning entry passes, and the Verbose entry below it
            // is dropped.
            var logger = new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Information, true, _dir.Path, "app.txt");
            logger.Log(Entry("valve opened", TraceEventType.Warning, "Comm"));
            logger.Log(Entry("poll tick", TraceEventType.Verbose, "Comm"));
            LogManager.Flush();

            var lines = File.ReadAllLines(_dir.File("app.txt"));
            var line = Assert.Single(lines);
            // Timestamp with four fractional digits, NLog level name, logger name, then a JSON
            // body that holds the entry's fields.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{4}\|WARN\|FileLogger\|\{", line);
            Assert.Contains("\"Message\":\"valve opened\"", line);
            Assert.Contains("\"Categories\":[\"Comm\"]", line);
        }

        [Fact]
        public void JsonFileGetsOneJsonRecordPerEntry()
        {
            // With a .json file name, each entry becomes one JSON object per line, and the entry's
            // property dictionary appears as top-level fields.
            var logger = new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Verbose, true, _dir.Path, "app.json");
            logger.Log(new OrthrusLogEntry("cal done", new List<string> { "Cal" }, new Dictionary<string, object> { { "step", 7 } }, TraceEventType.Error));
            LogManager.Flush();

            var line = Assert.Single(File.ReadAllLines(_dir.File("app.json")));
            var record = Newtonsoft.Json.Linq.JObject.Parse(line);
            Assert.Equal("FileLogger", (string)record["logger"]);
            Assert.Equal("Error", (string)record["level"]);
            Assert.Equal(7, (int)record["step"]);
            Assert.Contains("cal done", (string)record["message"]);
        }

        [Fact]
        public void SimpleLoggerWritesLevelDateAndBareMessage()
        {
            var logger = new LoggerFactory().GetLogger(LoggingTarget.SIMPLE, TraceEventType.Information, true, _dir.Path, "simple.log");
            logger.Log(Entry("pump started", TraceEventType.Information));
            LogManager.Flush();

            var line = Assert.Single(File.ReadAllLines(_dir.File("simple.log")));
            // The simple layout puts a padded level, a date, then the message alone, without JSON
            // or categories.
            Assert.Matches(@"^INFO     \S.*     pump started$", line);
        }

        [Fact]
        public void ConsoleAndLogcatLoggersWriteToTheConsole()
        {
            // Console.Out is restored in finally so that a failure cannot leave the process-wide
            // console redirected for the tests that follow.
            var oldOut = Console.Out;
            var console = new StringWriter();
            Console.SetOut(console);
            try
            {
                new LoggerFactory().GetLogger(LoggingTarget.CONSOLE, TraceEventType.Information, true)
                    .Log(Entry("to console", TraceEventType.Error));
                new LoggerFactory().GetLogger(LoggingTarget.LOGCAT, TraceEventType.Information, true)
                    .Log(Entry("to logcat", TraceEventType.Information, "Net", "UI"));
                LogManager.Flush();
            }
            finally
            {
                Console.SetOut(oldOut);
            }

            var text = console.ToString();
            Assert.Matches(@"\|ERROR\|ConsoleLogger\|\{.*""Message"":""to console""", text);
            // The logcat format writes the categories joined by commas in front of the message.
            Assert.Contains("Net, UI, to logcat", text);
        }

        [Fact]
        public void DebugLoggerWritesThroughOutputDebugString()
        {
            // A Warn-level debug configuration holds exactly one target, an OutputDebugString
            // target named after the debug logger.
            var config = new DebugLoggerConfig(LogLevel.Warn);
            var target = Assert.IsType<OutputDebugStringTarget>(Assert.Single(config.NLogConfiguration.AllTargets));
            Assert.Equal(LoggingConstants.DebugLoggerName, target.Name);

            string text;
            using (var stderr = new StderrCapture())
            {
                var logger = new LoggerFactory().GetLogger(LoggingTarget.DEBUG, TraceEventType.Warning, true);
                // Critical comes out as FATAL; the Information entry is below the Warning minimum
                // and must not appear.
                logger.Log(Entry("debug channel", TraceEventType.Critical));
                logger.Log(Entry("too low", TraceEventType.Information));
                LogManager.Flush();
                text = stderr.Text;
            }

            Assert.Matches(@"\|FATAL\|DebugLogger\|\{.*debug channel", text);
            Assert.DoesNotContain("too low", text);
        }

        [Theory]
        [InlineData(true, ".zip")]
        [InlineData(false, ".txt")]
        public void FileArchivesAreRolledAndCompressedAsConfigured(bool compress, string archiveExtension)
        {
            // Each entry is over 100 characters, so the 400-byte limit forces the file to roll
            // several times during the twelve writes.
            var logger = new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Information, true, _dir.Path, "roll.txt",
                maxLogFileByteSize: 400, compressArchivedFiles: compress);
            for (var i = 0; i < 12; i++)
            {
                logger.Log(Entry($"entry {i:00} " + new string('x', 100), TraceEventType.Information));
            }
            LogManager.Flush();
            // Closing the target finishes the archive files before the folder is listed.
            LogManager.Configuration = null;

            // Every file except the active one is an archive; after sorting by name, the last one
            // is the one read.
            var archives = Directory.GetFiles(_dir.Path).Where(f => Path.GetFileName(f) != "roll.txt").OrderBy(f => f).ToList();
            Assert.Equal(3, archives.Count);  // MaxArchiveFiles of the file configuration
            Assert.All(archives, a => Assert.Equal(archiveExtension, Path.GetExtension(a)));

            var newest = archives.Last();
            var text = compress ? ReadZip(newest) : File.ReadAllText(newest);
            Assert.Contains("entry ", text);
            // The last entry written stays in the active file, not in an archive.
            Assert.Contains("entry 11", File.ReadAllText(_dir.File("roll.txt")));
        }

        [Fact]
        public void AdapterPassesEntriesWithSeverityAndCategoryThroughItsRules()
        {
            var adapter = new OrthrusLoggerAdapter(LoggingTarget.FILE, TraceEventType.Information, true, _dir.Path, "adapter.txt");
            adapter.Log(new LogEntry("sensor fault", new[] { "Hart" }, TraceEventType.Error));
            // After this rule is set only Ff entries pass, so the second Hart entry is not
            // written.
            adapter.SetLoggingRules(new ILoggingRule[] { new Velledex.CCS.Common.Logging.Common.CategoryRule("Ff") });
            adapter.Log(new LogEntry("hart again", new[] { "Hart" }, TraceEventType.Error));
            // The null message is replaced by the format string filled in with 3, giving "segment
            // 3 up".
            adapter.LogFormat(new LogEntry(null, new[] { "Ff" }, TraceEventType.Warning), "segment {0} up", 3);
            // Verbose is below the Information minimum even though the category matches.
            Assert.False(adapter.ShouldLog(new LogEntry("x", new[] { "Ff" }, TraceEventType.Verbose)));
            // With an empty rule set, no entry passes, so the Critical entry is not written.
            adapter.SetLoggingRules(new ILoggingRule[0]);
            adapter.Log(new LogEntry("nothing passes", new[] { "Ff" }, TraceEventType.Critical));
            LogManager.Flush();

            var lines = File.ReadAllLines(_dir.File("adapter.txt"));
            Assert.Equal(2, lines.Length);
            Assert.Contains("|ERROR|FileLogger|", lines[0]);
            Assert.Contains("\"Message\":\"sensor fault\"", lines[0]);
            Assert.Contains("\"Categories\":[\"Hart\"]", lines[0]);
            // 2 is the numeric value of TraceEventType.Error.
            Assert.Contains("\"Severity\":2", lines[0]);
            Assert.Contains("|WARN|FileLogger|", lines[1]);
            Assert.Contains("segment 3 up", lines[1]);
        }

        [Fact]
        public void DiagnosticEntriesReachTheDiagnosticFileWhateverTheMinimumLevel()
        {
            // Minimum Error, but with diagnostic logging allowed, diagnostic-category entries are
            // written to their own file.
            var logger = new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Error, true, _dir.Path, "app.txt",
                allowDiagnosticLogging: true);
            // A Verbose diagnostic entry is written at TRACE even though it is below the Error
            // minimum.
            logger.Log(Entry("trace step", TraceEventType.Verbose, LoggingConstants.DiagnosticLogCategory));
            logger.DisableDiagnosticLogging();
            logger.Log(Entry("after disable", TraceEventType.Verbose, LoggingConstants.DiagnosticLogCategory));
            logger.EnableDiagnosticLogging();
            // Diagnostics are enabled again first, so this shows that DisableLogging also stops
            // the diagnostic file.
            logger.DisableLogging();
            logger.Log(Entry("all off", TraceEventType.Critical, LoggingConstants.DiagnosticLogCategory));
            LogManager.Flush();

            var diagnostic = File.ReadAllText(_dir.File(LoggingConstants.DiagnosticLoggingFileName));
            Assert.Contains("|TRACE|__DiagnosticLogger__|", diagnostic);
            Assert.Contains("trace step", diagnostic);
            Assert.DoesNotContain("after disable", diagnostic);
            Assert.DoesNotContain("all off", diagnostic);
            // Diagnostic entries must not reach the main file: it is either absent or empty.
            Assert.False(File.Exists(_dir.File("app.txt")) && File.ReadAllText(_dir.File("app.txt")).Length > 0);
        }

        [Fact]
        public void MinimumLevelAndRulesCanBeChangedAtRunTime()
        {
            // The rule is spelled "comm" yet matches entries in category "Comm", so category
            // matching ignores case.
            var logger = new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Error, true, _dir.Path, "app.txt",
                additionalLoggingRules: new List<IOrthrusLoggingRule> { new CategoryRule("comm") });
            // Warning fails the Error minimum; the next line lowers the minimum without creating a
            // new logger.
            Assert.False(logger.ShouldLog(Entry("w", TraceEventType.Warning, "Comm")));
            logger.SetMinAllowedLogging(TraceEventType.Warning);
            logger.Log(Entry("now written", TraceEventType.Warning, "Comm"));
            // Warning now passes the minimum, but category Ui fails the rule, so only one line is
            // written.
            logger.Log(Entry("other category", TraceEventType.Warning, "Ui"));
            LogManager.Flush();

            var line = Assert.Single(File.ReadAllLines(_dir.File("app.txt")));
            Assert.Contains("now written", line);
            // A new factory returns the same instance for the same target, folder and file, so the
            // cache is not held per factory.
            Assert.Same(logger, new LoggerFactory().TryGetCachedLogger(LoggingTarget.FILE, _dir.Path, "app.txt"));
        }

        [Fact]
        public void SeverityRulePassesEntriesAtLeastAsSevereAsItsType()
        {
            var logger = new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Verbose, true, _dir.Path, "app.txt",
                additionalLoggingRules: new List<IOrthrusLoggingRule> { new SeverityRule(TraceEventType.Warning) });
            Assert.True(logger.ShouldLog(Entry("c", TraceEventType.Critical)));
            Assert.True(logger.ShouldLog(Entry("e", TraceEventType.Error)));
            Assert.True(logger.ShouldLog(Entry("w", TraceEventType.Warning)));
            // Verbose is less severe than Warning and is rejected; Critical, Error and Warning
            // pass.
            Assert.False(logger.ShouldLog(Entry("v", TraceEventType.Verbose)));
        }

        [Fact]
        public void CategoryRuleTakesEntriesWithoutCategoriesOrWithALazyList()
        {
            var logger = new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Information, true, _dir.Path, "app.txt",
                additionalLoggingRules: new List<IOrthrusLoggingRule> { new CategoryRule("comm") });
            // An entry with no categories is not written under the category rule; only the next
            // entry reaches the file.
            logger.Log(new OrthrusLogEntry("no category", TraceEventType.Error));
            // The categories come as a deferred Where query; the rule still finds "Comm" in it.
            logger.Log(new OrthrusLogEntry("lazy list", new[] { "Ui", "Comm" }.Where(c => c.Length > 0), TraceEventType.Error));
            LogManager.Flush();

            Assert.Contains("lazy list", Assert.Single(File.ReadAllLines(_dir.File("app.txt"))));
        }

        [Fact]
        public void WithoutDetachingEarlierFileTargetsKeepReceivingTheSameLoggerName()
        {
            var other = new TempDir();
            try
            {
                new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Information, true, other.Path, "first.txt");
                // Passing false here leaves the first logger's file target in place, so an entry
                // logged through this logger reaches both files.
                var second = new LoggerFactory().GetLogger(LoggingTarget.FILE, TraceEventType.Information, false, _dir.Path, "second.txt");
                second.Log(Entry("shared line", TraceEventType.Information));
                LogManager.Flush();
                // The targets are closed so both files can be read in full.
                LogManager.Configuration = null;

                Assert.Contains("shared line", File.ReadAllText(other.File("first.txt")));
                Assert.Contains("shared line", File.ReadAllText(_dir.File("second.txt")));
            }
            finally
            {
                other.Dispose();
            }
        }

        /// <summary>
        /// Reads the text of the only entry in a zip archive; Assert.Single fails if the archive
        /// holds more than one file.
        /// </summary>
        private static string ReadZip(string path)
        {
            using (var zip = ZipFile.OpenRead(path))
            using (var reader = new StreamReader(Assert.Single(zip.Entries).Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
