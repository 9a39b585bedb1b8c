/*
 * Wraps an Orthrus core logger behind the CCS logger interface. The constructor builds the core
 * logger through a LoggerFactory with all file, diagnostic and archiving settings. Each entry
 * given to Log, LogFormat or ShouldLog first meets the adapter's own filter rules, and only then
 * is converted and passed to the core logger. The enable, disable, level and archiving calls go
 * straight through to the core logger. The rule set is mutable state that SetLoggingRules can
 * replace between calls.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Orthrus.CCSLogAdapter.Converters;
using Velledex.Orthrus.Logger;
using NLog.Targets;

namespace Velledex.Orthrus.CCSLogAdapter
{
    public class OrthrusLoggerAdapter : ILoggerSupport
    {
        /// <summary>
        /// Set in the constructor; every other method uses it without checking it.
        /// </summary>
        private Velledex.Orthrus.Logger.IOrthrusLogger _coreLogger;
        /// <summary>
        /// Null means no filtering, so every entry passes; an empty non-null set blocks every
        /// entry, because Any over no rules returns false.
        /// </summary>
        private IEnumerable<ILoggingRule> _loggingRules;

        private LoggerFactory _factory { get; set; }

        public OrthrusLoggerAdapter(Orthrus.Logger.LogHelpers.LoggingTarget loggingTarget, 
                                    TraceEventType minLogLevel = TraceEventType.Verbose,
                                    bool detachRegisteredLoggers = true, 
                                    string baseFileLoggerDirectory = null,
                                    string logFileName = null, 
                                    bool disableLogging = false, 
                                    bool allowDiagnosticLogging = false,
                                    string diagnosticLoggingDirectory = null,
                                    string diagnosticLoggingFileName = "MI_ExecutionLog.txt",
                                    long archiveAfterBytesSize = 1000000L,
                                    FileArchivePeriod archivePeriod = FileArchivePeriod.None,
                                    bool archiveLogFileCompression = true, 
                                    ArchiveNumberingMode archiveNumbering = ArchiveNumberingMode.Sequence,
                                    IEnumerable<ILoggingRule> loggingRules = null)
        {
            // The property has no initializer, so it is null here and each adapter instance builds
            // its own factory.
            if (_factory == null)
            {
                _factory = new LoggerFactory();
            }

            _loggingRules = loggingRules;

            // Every constructor setting except the rules goes to the factory; the rules stay in
            // the adapter.
            _coreLogger = _factory.GetLogger(loggingTarget,
                                             minLogLevel,
                                             detachRegisteredLoggers,
                                             baseFileLoggerDirectory,
                                             logFileName,
                                             disableLogging,
                                             allowDiagnosticLogging,
                                             diagnosticLoggingDirectory,
                                             diagnosticLoggingFileName,
                                             archiveAfterBytesSize,
                                             archivePeriod,
                                             archiveLogFileCompression,
                                             archiveNumbering,
                                             null);
        }

        public void Log(LogEntry entry)
        {
            // Entries that no rule allows are dropped before conversion, so the core logger never
            // sees them.
            if (AnyPassingRule(entry))
            {
                _coreLogger.Log(entry.ConvertToCoreLogEntry());
            }
        }

        public void LogFormat(LogEntry entry, string format, params object[] args)
        {
            if (AnyPassingRule(entry))
            {
                 _coreLogger.LogFormat(entry.ConvertToCoreLogEntry(), format, args);
            }
        }

        public bool ShouldLog(LogEntry entry)
        {
            // The && stops early: when no rule passes, nothing is converted and the core logger is
            // not asked. With null rules the core logger alone decides.
            return AnyPassingRule(entry) && _coreLogger.ShouldLog(entry.ConvertToCoreLogEntry());
        }

        public void DisableDiagnosticLogging()
        {
            _coreLogger.DisableDiagnosticLogging();
        }

        public void EnableDiagnosticLogging()
        {
            _coreLogger.EnableDiagnosticLogging();
        }

        /// <summary>
        /// The on/off state lives in the core logger; the adapter's rule filter still applies when
        /// logging is on.
        /// </summary>
        public void DisableLogging()
        {
            _coreLogger.DisableLogging();
        }

        public void EnableLogging()
        {
            _coreLogger.EnableLogging();
        }

        public void SetMinAllowedLogging(TraceEventType minLogging)
        {
            _coreLogger.SetMinAllowedLogging(minLogging);
        }

        public void SetLoggingRules(IEnumerable<ILoggingRule> loggingRules)
        {
            // Replaces the whole set, and null switches filtering off. The sequence is kept as
            // given, so a lazy sequence is enumerated again on each check.
            _loggingRules = loggingRules;
        }

        private bool AnyPassingRule(LogEntry entry)
        {
            if (_loggingRules == null) return true;
            // An entry passes if at least one rule allows it, and Any stops at the first such
            // rule. Example: rules [rejects, allows] give true at the second rule; rules [rejects]
            // give false.
            return _loggingRules.Any(r => r.ShouldAllow(entry));
        }

        /// <summary>
        /// Forwarded unchanged; the adapter keeps no copy of the archiving settings.
        /// </summary>
        public void ReconfigureLoggerArchivingProperties(long newArchiveAfterBytesSize, FileArchivePeriod newArchivePeriod, bool newArchiveLogFileCompression, ArchiveNumberingMode newArchiveNumbering)
        {
            _coreLogger.ReconfigureLoggerArchivingProperties(newArchiveAfterBytesSize, newArchivePeriod, newArchiveLogFileCompression, newArchiveNumbering);
        }

        public void ReconfigureDiagnosticLoggerArchivingProperties(long newArchiveAfterBytesSize, FileArchivePeriod newArchivePeriod, bool newArchiveLogFileCompression, ArchiveNumberingMode newArchiveNumbering)
        {
            _coreLogger.ReconfigureDiagnosticLoggerArchivingProperties(newArchiveAfterBytesSize, newArchivePeriod, newArchiveLogFileCompression, newArchiveNumbering);
        }
    }
}
