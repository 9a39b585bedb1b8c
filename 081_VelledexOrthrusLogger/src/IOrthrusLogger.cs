using Velledex.Orthrus.Logger.LogComponents;
using NLog.Targets;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.Orthrus.Logger
{
    ///<summary>
    /// Describes an interface for a Logger
    ///</summary>
    public interface IOrthrusLogger
    {
        /// <summary>
        /// Writes the given entry
        /// </summary>
        /// <param name="entry">The entry to log</param>
        void Log(OrthrusLogEntry entry);


        /// <summary>
        /// Writes the given entry, using the given format
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="format"></param>
        /// <param name="args"></param>
        void LogFormat(OrthrusLogEntry entry, string format, params object[] args);

        /// <summary>
        /// Determines if we should log this message
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        bool ShouldLog(OrthrusLogEntry entry);

        /// <summary>
        /// Disables diagnostic logger instance of this logger, if it exists.
        /// </summary>
        void DisableDiagnosticLogging();

        /// <summary>
        /// Enables diagnosticlogger instance of this logger, if it exists.
        /// </summary>
        void EnableDiagnosticLogging();

        /// <summary>
        /// Disables this instance of the logger.
        /// </summary>
        void DisableLogging();

        /// <summary>
        /// Enables this instance of the logger.
        /// </summary>
        void EnableLogging();

        /// <summary>
        /// Sets the minimum logging level. Does not stop a log entry that's logging level is below AND has triggerEventName = DiagnosticLogger.LoggerName.
        /// For that, use DisableDiagnosticLogging
        /// </summary>
        /// <param name="minLogging"></param>
        void SetMinAllowedLogging(TraceEventType minLogging);

        /// <summary>
        /// Set custom logging rules for the logger.
        /// </summary>
        /// <param name="loggingRules"></param>
        void SetLoggingRules(IEnumerable<IOrthrusLoggingRule> loggingRules);

        /// <summary>
        /// The threshold filesize at which to trigger an archiving event (in bytes)
        /// </summary>
        /// <param name="newArchiveAfterBytesSize"></param>
        void ReconfigureLoggerArchivingProperties(
            long newArchiveAfterBytesSize, 
            FileArchivePeriod newArchivePeriod, 
            bool newArchiveLogFileCompression, 
            ArchiveNumberingMode newArchiveNumbering
        );

        /// <summary>
        /// The threshold filesize at which to trigger an archiving event (in bytes)
        /// </summary>
        /// <param name="newArchiveAfterBytesSize"></param>
        /// <returns></returns>
        void ReconfigureDiagnosticLoggerArchivingProperties(
            long newArchiveAfterBytesSize, 
            FileArchivePeriod newArchivePeriod, 
            bool newArchiveLogFileCompression, 
            ArchiveNumberingMode newArchiveNumbering);
    }
}
