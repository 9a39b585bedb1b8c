/*
 * Extends the CCS logger contract with runtime controls: switching normal and diagnostic output on
 * and off, a minimum trace level, a set of entry filter rules, and file archiving settings for
 * each of the two outputs. The adapter implements it mostly by passing the calls to the core
 * logger.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using NLog.Targets;
namespace Velledex.Orthrus.CCSLogAdapter
{
    public interface ILoggerSupport : ILogger
    {
        void DisableDiagnosticLogging();
        void EnableDiagnosticLogging();

        void DisableLogging();
        void EnableLogging();

        void SetMinAllowedLogging(TraceEventType minLogging);
        /// <summary>
        /// The adapter checks these rules itself instead of handing them to the core logger.
        /// </summary>
        void SetLoggingRules(IEnumerable<ILoggingRule> loggingRules);

        /// <summary>
        /// The settings use NLog file target types: a size threshold in bytes, a time period,
        /// compression and a numbering mode.
        /// </summary>
        void ReconfigureLoggerArchivingProperties(long newArchiveAfterBytesSize,
                                                  FileArchivePeriod newArchivePeriod,
                                                  bool newArchiveLogFileCompression,
                                                  ArchiveNumberingMode newArchiveNumbering);
        void ReconfigureDiagnosticLoggerArchivingProperties(long newArchiveAfterBytesSize,
                                                            FileArchivePeriod newArchivePeriod,
                                                            bool newArchiveLogFileCompression,
                                                            ArchiveNumberingMode newArchiveNumbering);
    }
}
