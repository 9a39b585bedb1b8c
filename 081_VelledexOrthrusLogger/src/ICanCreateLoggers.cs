using Velledex.Orthrus.Logger.LogComponents;
using Velledex.Orthrus.Logger.LogHelpers;
using NLog.Targets;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.Orthrus.Logger
{
  ///<summary>
  /// Creates Loggers given a base directory for a logger to write
  /// to. The base directory is specified by a client of this library.
  /// All logger file names are unique, according to convention. 
  ///  
  /// Keeps track of all loggers it creates, means clients do not 
  /// have to worry about passing it to various provides in the application 
  /// just to get a specific instance of a logger with specified configuration options.
  ///</summary> 
  public interface ICanCreateLoggers
  {
    /// <summary>
    /// Gets an implementation of iLogger, which writes to several targets, which are specified by the
    /// loggingTarget parameter. Allows for significant customization of all writing targets.
    /// </summary>
    /// <param name="loggingTarget">The target (logging medium) of for the created logger instance.</param>
    /// <param name="minLogLevel">The minimum level to start logging at.</param>
    /// <param name="detachRegisteredLoggers">Determine whether loggers previously registered with NLog should be disconnected when we create a new logger.
    /// By default, NLog will keep any ILogger instance created by us, and whenever a new one is created, it will also write to old ones.
    /// If this ILogger factory is called multiple times, this can lead to duplicate messages logged.</param>
    /// <param name="baseFileLoggerDir">Base absolute directory path where all logged files should be created</param>
    /// <param name="logFileName">Name of the associated file where all logged information will be written to. This is separate to the base directory path.</param>
    /// <param name="disableLogging">Determine whether logging should complete shut off</param>
    /// <param name="allowDiagnosticLogging">Whether or not we should also create a duplicate diagnostic logger</param>
    /// <param name="additionalLoggingRules">Allows client to specify additional filter rules for the logger.</param>
    /// <param name="maxLogFileByteSize">Archive the current log file to an automatically numbered (sequence) file, whenever the file size has reached or exceeded the specified size. 
    /// </param>
    /// <param name="archivePeriod">Hourly, Daily, Monthly, etc archiving.</param>
    /// <param name="compressArchivedFiles">Whether or not we should compress file into a .zip file</param>
    /// <param name="archiveNumbering">Whether a log file should always be written to with the last archived only (append) or if each new file should follow the 
    /// formatting: fileName.number(0).txt, fileName.number(1).txt, fileName.number(2).txt, etc.
    /// </param>
    /// <returns>Logger reference, if successful.</returns>
    IOrthrusLogger GetLogger(LoggingTarget loggingTarget, 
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
                                List<IOrthrusLoggingRule> additionalLoggingRules = null);

    /// <summary>
    /// Looks up a logger created earlier for the same target and file location.
    /// </summary>
    IOrthrusLogger TryGetCachedLogger(LoggingTarget target, string baseLoggingDirectory = null, string logFileName = null);
  }
}
