/*
 * Wraps one NLog logger per target and decides, entry by entry, whether to write, how to render
 * the text and which extra properties to attach. Log first sends entries tagged with the
 * diagnostic category to the diagnostic logger when one exists. It then checks the enabled flag,
 * the minimum level and any extra rules before writing the rendered text through the main logger.
 * The enable flags are volatile, so a switch made on another thread is seen by the next write.
 * Level and archiving changes edit the LoggerConfigBase objects given at construction and then
 * call ReconfigExistingLoggers so NLog applies them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using NLog;
using NLog.Targets;
using Velledex.Orthrus.Logger.Configuration;
using Velledex.Orthrus.Logger.LogComponents;
using Velledex.Orthrus.Logger.LogHelpers;

namespace Velledex.Orthrus.Logger
{
    /// <summary>
    /// The logger LoggerFactory hands out: writes entries through the NLog logger whose name is the
    /// rule pattern of its configuration, and entries of the diagnostic category also through the
    /// diagnostic file logger (whatever the minimum level).
    /// </summary>
    public class OrthrusLogger : IOrthrusLogger
    {
        /// <summary>
        /// Picks the text format in Render.
        /// </summary>
        private readonly LoggingTarget _loggingTarget;
        private readonly LoggerConfigBase _config;
        private readonly LoggerConfigBase _diagnosticConfig;
        /// <summary>
        /// Fetched by name from LogManager, so its output follows whatever rules the installed
        /// configuration has for that name.
        /// </summary>
        private readonly NLog.Logger _logger;
        /// <summary>
        /// Null when no diagnostic config was given; Log tests for null before using it.
        /// </summary>
        private readonly NLog.Logger _diagnosticLogger;
        /// <summary>
        /// Written by EnableLogging and DisableLogging and read on every Log, possibly from
        /// different threads, hence volatile.
        /// </summary>
        private volatile bool _loggingEnabled;
        /// <summary>
        /// Starts on, but has effect only when _diagnosticLogger exists.
        /// </summary>
        private volatile bool _diagnosticLoggingEnabled = true;
        /// <summary>
        /// Kept equal to _config.MinLoggingLevel by SetMinAllowedLogging; ShouldLog compares
        /// against this copy.
        /// </summary>
        private LogLevel _minLevel;
        /// <summary>
        /// Null means no rule filtering; otherwise at least one rule has to allow an entry.
        /// </summary>
        private IEnumerable<IOrthrusLoggingRule> _loggingRules;

        public OrthrusLogger(LoggingTarget loggingTarget, string nlogLoggerName, LoggerConfigBase config, LoggerConfigBase diagnosticConfig,
                             bool disableLogging, IEnumerable<IOrthrusLoggingRule> loggingRules)
        {
            _loggingTarget = loggingTarget;
            _config = config;
            _diagnosticConfig = diagnosticConfig;
            _minLevel = config.MinLoggingLevel;
            _loggingEnabled = !disableLogging;
            _loggingRules = loggingRules;
            _logger = LogManager.GetLogger(nlogLoggerName);
            if (diagnosticConfig != null)
            {
                _diagnosticLogger = LogManager.GetLogger(LoggingConstants.DiagnostingLoggerName);
            }
        }

        /// <summary>
        /// Critical is Fatal, Error Error, Warning Warn, Information Info; Verbose and the activity
        /// types (Start, Stop, Suspend, Resume, Transfer) are Trace.
        /// </summary>
        public static LogLevel ToLogLevel(TraceEventType severity)
        {
            switch (severity)
            {
                case TraceEventType.Critical: return LogLevel.Fatal;
                case TraceEventType.Error: return LogLevel.Error;
                case TraceEventType.Warning: return LogLevel.Warn;
                case TraceEventType.Information: return LogLevel.Info;
                default: return LogLevel.Trace;
            }
        }

        public void Log(OrthrusLogEntry entry)
        {
            // This check comes first, so DisableLogging also silences the diagnostic file.
            if (!_loggingEnabled)
            {
                return;
            }

            // The diagnostic write skips the extra rules as well as the level, and always uses
            // PrettifyForLog, whatever the target's own rendering.
            if (_diagnosticLogger != null && _diagnosticLoggingEnabled && IsDiagnosticEntry(entry))
            {
                _diagnosticLogger.Log(ToLogEvent(_diagnosticLogger, entry, entry.PrettifyForLog()));
            }

            // An entry can reach both loggers; the two writes are independent.
            if (ShouldLog(entry))
            {
                _logger.Log(ToLogEvent(_logger, entry, Render(entry)));
            }
        }

        public void LogFormat(OrthrusLogEntry entry, string format, params object[] args)
        {
            // Overwrites the entry's Message in place, so the caller's object keeps the formatted
            // text; invariant culture keeps 1.5 as "1.5" under any thread culture.
            entry.Message = string.Format(CultureInfo.InvariantCulture, format, args);
            Log(entry);
        }

        public bool ShouldLog(OrthrusLogEntry entry)
        {
            // LogLevel compares by ordinal: with _minLevel at Warn, an Information entry (Info) is
            // rejected and a Critical one (Fatal) passes.
            if (!_loggingEnabled || ToLogLevel(entry.Severity) < _minLevel)
            {
                return false;
            }

            // Read once into a local so a concurrent SetLoggingRules cannot swap the list
            // mid-check; a non-null empty list lets nothing through, since Any is then false.
            var rules = _loggingRules;
            return rules == null || rules.Any(r => r.ShouldAllow(entry));
        }

        public void DisableDiagnosticLogging()
        {
            _diagnosticLoggingEnabled = false;
        }

        public void EnableDiagnosticLogging()
        {
            _diagnosticLoggingEnabled = true;
        }

        public void DisableLogging()
        {
            _loggingEnabled = false;
        }

        public void EnableLogging()
        {
            _loggingEnabled = true;
        }

        public void SetMinAllowedLogging(TraceEventType minLogging)
        {
            // The level is set in three places, this class's filter, the config object and each
            // NLog rule of the main config, so both filters agree; the diagnostic config's rules
            // keep their level.
            _minLevel = ToLogLevel(minLogging);
            _config.MinLoggingLevel = _minLevel;
            foreach (var rule in _config.NLogConfiguration.LoggingRules)
            {
                rule.SetLoggingLevels(_minLevel, LogLevel.Fatal);
            }
            LogManager.ReconfigExistingLoggers();
        }

        public void SetLoggingRules(IEnumerable<IOrthrusLoggingRule> loggingRules)
        {
            // The field is replaced whole and ShouldLog reads it once, so no lock is taken.
            _loggingRules = loggingRules;
        }

        public void ReconfigureLoggerArchivingProperties(long newArchiveAfterBytesSize, FileArchivePeriod newArchivePeriod,
                                                         bool newArchiveLogFileCompression, ArchiveNumberingMode newArchiveNumbering)
        {
            Reconfigure(_config, newArchiveAfterBytesSize, newArchivePeriod, newArchiveLogFileCompression, newArchiveNumbering);
        }

        public void ReconfigureDiagnosticLoggerArchivingProperties(long newArchiveAfterBytesSize, FileArchivePeriod newArchivePeriod,
                                                                   bool newArchiveLogFileCompression, ArchiveNumberingMode newArchiveNumbering)
        {
            // Does nothing when no diagnostic logger was configured, because Reconfigure returns
            // on null.
            Reconfigure(_diagnosticConfig, newArchiveAfterBytesSize, newArchivePeriod, newArchiveLogFileCompression, newArchiveNumbering);
        }

        /// <summary>
        /// Only file configurations archive; for the others there is nothing to change.
        /// </summary>
        private static void Reconfigure(LoggerConfigBase config, long archiveAfterBytesSize, FileArchivePeriod archivePeriod,
                                        bool compression, ArchiveNumberingMode numbering)
        {
            if (config == null)
            {
                return;
            }

            // Edits the FileTarget objects in place; the factory installed these same objects, so
            // the reconfigure below puts the new archiving settings into effect.
            foreach (var fileTarget in config.NLogConfiguration.AllTargets.OfType<FileTarget>())
            {
                fileTarget.ArchiveAboveSize = archiveAfterBytesSize;
                fileTarget.ArchiveEvery = archivePeriod;
                fileTarget.EnableArchiveFileCompression = compression;
                fileTarget.ArchiveNumbering = numbering;
            }
            LogManager.ReconfigExistingLoggers();
        }

        private static bool IsDiagnosticEntry(OrthrusLogEntry entry)
        {
            // Null Categories means not diagnostic; the match ignores case, so any casing of the
            // category name counts.
            return entry.Categories != null
                && entry.Categories.Any(c => string.Equals(c, LoggingConstants.DiagnosticLogCategory, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// The simple file gets the bare message, the logcat placeholder the categories and the
        /// message, the others the whole entry as JSON.
        /// </summary>
        private string Render(OrthrusLogEntry entry)
        {
            switch (_loggingTarget)
            {
                case LoggingTarget.SIMPLE:
                    return entry.PrettifyForSimpleLog();
                case LoggingTarget.LOGCAT:
                    return entry.PrettifyForLogcatLog();
                default:
                    return entry.PrettifyForLog();
            }
        }

        private static LogEventInfo ToLogEvent(NLog.Logger logger, OrthrusLogEntry entry, string message)
        {
            // The event carries the NLog logger's name, so the installed rules route it as if it
            // had been logged through that logger.
            var logEvent = new LogEventInfo(ToLogLevel(entry.Severity), logger.Name, message);
            if (entry.ExtendedProperties != null)
            {
                foreach (var property in entry.ExtendedProperties)
                {
                    // Indexer assignment, so a repeated key overwrites the earlier value instead
                    // of throwing.
                    logEvent.Properties[property.Key] = property.Value;
                }
            }
            return logEvent;
        }
    }
}
