/*
 * Turns a target choice and its file, level and archiving options into an NLog configuration,
 * merges that into the process-wide LogManager configuration and returns an OrthrusLogger that
 * writes through it. GetLogger picks one of five config types by target and may add a diagnostic
 * file config that takes every level. Under CacheLock it then builds and installs the combined
 * configuration and creates the logger. The same lock guards a static cache keyed by target,
 * directory and file name, which TryGetCachedLogger reads back. LogManager.Configuration is
 * global, so each call changes routing for every logger already handed out.
 */
using System.Collections.Generic;
using System.Diagnostics;
using NLog;
using NLog.Config;
using NLog.Targets;
using Velledex.Orthrus.Logger.Configuration;
using Velledex.Orthrus.Logger.LogHelpers;

namespace Velledex.Orthrus.Logger
{
    /// <summary>
    /// Builds the NLog configuration for the asked target (plus the diagnostic file logger when
    /// allowed), installs it in NLog's LogManager and hands out an OrthrusLogger writing through
    /// it. Every logger made is kept by target and file location for TryGetCachedLogger.
    /// </summary>
    public class LoggerFactory : ICanCreateLoggers
    {
        /// <summary>
        /// Static, so one lock covers configuration swaps and cache access across all factory
        /// instances, matching the process-wide LogManager state it guards.
        /// </summary>
        private static readonly object CacheLock = new object();
        /// <summary>
        /// A later GetLogger with the same target, directory and file name overwrites the entry, so
        /// only the newest logger for a key is returned; entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, IOrthrusLogger> Cache = new Dictionary<string, IOrthrusLogger>();

        /// <summary>
        /// The cache key uses the raw logFileName, not the defaulted one, so a call with a null
        /// name and a call naming the default file explicitly are cached under different keys.
        /// </summary>
        public IOrthrusLogger GetLogger(LoggingTarget loggingTarget,
                                        TraceEventType minLogLevel = TraceEventType.Verbose,
                                        bool detachRegisteredLoggers = false,
                                        string baseFileLoggerDir = null,
                                        string logFileName = null,
                                        bool disableLogging = false,
                                        bool allowDiagnosticLogging = false,
                                        string diagnosticLoggingDirectory = null,
                                        string diagnosticLoggingFileName = LoggingConstants.DiagnosticLoggingFileName,
                                        long maxLogFileByteSize = 1000000,
                                        FileArchivePeriod archivePeriod = FileArchivePeriod.None,
                                        bool compressArchivedFiles = true,
                                        ArchiveNumberingMode archiveNumbering = ArchiveNumberingMode.Sequence,
                                        List<IOrthrusLoggingRule> additionalLoggingRules = null)
        {
            // Verbose maps to Trace, so by default every level passes; Warning gives Warn, which
            // drops Info and Trace entries.
            var minLevel = OrthrusLogger.ToLogLevel(minLogLevel);
            var fileName = logFileName ?? LoggingConstants.DefaultLoggingFileName;
            LoggerConfigBase config;
            string loggerName;
            // Only FILE and SIMPLE use the directory, file name and archiving options; DEBUG,
            // LOGCAT and the default case take the level alone.
            switch (loggingTarget)
            {
                case LoggingTarget.FILE:
                    loggerName = LoggingConstants.FileLoggerName;
                    config = new FileLoggerConfig(baseFileLoggerDir, fileName, minLevel, loggerName,
                                                  maxLogFileByteSize, archivePeriod, compressArchivedFiles, archiveNumbering);
                    break;
                case LoggingTarget.SIMPLE:
                    loggerName = LoggingConstants.SimpleLoggerName;
                    config = new SimpleLoggerConfig(baseFileLoggerDir, fileName, minLevel, loggerName,
                                                    maxLogFileByteSize, archivePeriod, compressArchivedFiles, archiveNumbering);
                    break;
                case LoggingTarget.DEBUG:
                    loggerName = LoggingConstants.DebugLoggerName;
                    config = new DebugLoggerConfig(minLevel);
                    break;
                case LoggingTarget.LOGCAT:
                    loggerName = LoggingConstants.LogcatLoggerName;
                    config = new LogcatLoggerConfig(minLevel);
                    break;
                // Every enum value not named above gets the console config.
                default:
                    loggerName = LoggingConstants.ConsoleLoggerName;
                    config = new ConsoleLoggerConfig(minLevel);
                    break;
            }

            LoggerConfigBase diagnosticConfig = null;
            // An explicit diagnostic directory wins, else the main log directory is reused; with
            // neither set, no diagnostic logger is made even when it is allowed.
            var diagnosticDirectory = diagnosticLoggingDirectory ?? baseFileLoggerDir;
            if (allowDiagnosticLogging && !string.IsNullOrEmpty(diagnosticDirectory))
            {
                // The diagnostic file takes every level; only DisableDiagnosticLogging stops it.
                diagnosticConfig = new FileLoggerConfig(diagnosticDirectory, diagnosticLoggingFileName, LogLevel.Trace,
                                                        LoggingConstants.DiagnostingLoggerName, maxLogFileByteSize,
                                                        archivePeriod, compressArchivedFiles, archiveNumbering);
            }

            // The read, merge and install of LogManager.Configuration run under the lock, so two
            // concurrent GetLogger calls cannot start from the same base and lose each other's
            // targets.
            lock (CacheLock)
            {
                // Without detaching, the new targets and rules join those of earlier loggers, so a
                // logger name already routed keeps writing to its earlier targets too.
                var active = detachRegisteredLoggers ? null : LogManager.Configuration;
                var combined = active ?? new LoggingConfiguration();
                AddTo(combined, config.NLogConfiguration);
                if (diagnosticConfig != null)
                {
                    AddTo(combined, diagnosticConfig.NLogConfiguration);
                }
                LogManager.Configuration = combined;
                // Makes loggers already obtained from LogManager pick up the new targets and rules
                // at once, not only loggers fetched later.
                LogManager.ReconfigExistingLoggers();

                // Built after the configuration is installed, so the NLog loggers it fetches by
                // name already see the new rules.
                var logger = new OrthrusLogger(loggingTarget, loggerName, config, diagnosticConfig, disableLogging, additionalLoggingRules);
                Cache[CacheKey(loggingTarget, baseFileLoggerDir, logFileName)] = logger;
                return logger;
            }
        }

        public IOrthrusLogger TryGetCachedLogger(LoggingTarget target, string baseLoggingDirectory = null, string logFileName = null)
        {
            lock (CacheLock)
            {
                // Returns null and creates nothing when no logger was made for this exact
                // combination.
                return Cache.TryGetValue(CacheKey(target, baseLoggingDirectory, logFileName), out var logger) ? logger : null;
            }
        }

        /// <summary>
        /// Targets and rules are added by reference, not copied, so later edits to a source
        /// config's FileTarget or rule objects, as OrthrusLogger makes, act on the installed
        /// configuration.
        /// </summary>
        private static void AddTo(LoggingConfiguration destination, LoggingConfiguration source)
        {
            foreach (var target in source.AllTargets)
            {
                destination.AddTarget(target);
            }
            foreach (var rule in source.LoggingRules)
            {
                destination.LoggingRules.Add(rule);
            }
        }

        private static string CacheKey(LoggingTarget target, string directory, string fileName)
        {
            // FILE with directory "logs" and a null name gives "FILE|logs|"; a null piece becomes
            // empty text, so a null and an empty directory share a key.
            return $"{target}|{directory}|{fileName}";
        }
    }
}
