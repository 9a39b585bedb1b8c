/*
 * Holds the NLog configuration and minimum level shared by each logger set-up, and adds a file
 * set-up with a fixed plain-text layout. Each subclass constructor creates NLogConfiguration, sets
 * MinLoggingLevel and then calls SetUpLogger, which adds one target and one rule.
 * SimpleLoggerConfig goes through the file constructor's checks and path building, then repeats
 * them and builds its own target.
 */
using System;
using Velledex.Orthrus.Logger.LogHelpers;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Velledex.Orthrus.Logger.Configuration
{
    /// <summary>
    /// Represents a set of configurable options relevant to 
    /// the NLog framework, to be used by a concrete ILogger class.
    /// </summary>
    public abstract class LoggerConfigBase
    {
        /// <summary>
        /// This is the lowest level passed to the rule that SetUpLogger adds; levels up to Fatal
        /// are logged.
        /// </summary>
        public LogLevel MinLoggingLevel { get; set; } = LogLevel.Info;

        /// <summary>
        /// Each subclass constructor creates this before SetUpLogger runs, because SetUpLogger adds
        /// to it without a null check.
        /// </summary>
        public LoggingConfiguration NLogConfiguration { get; set; }
        /// <summary>
        /// Adds a target and its rule to NLogConfiguration, reading the values the constructor has
        /// already set.
        /// </summary>
        protected abstract void SetUpLogger();

        /// <summary>
        /// Reports the running operating system family, such as Win32NT or Unix.
        /// </summary>
        protected PlatformID GetCurrentPlatform()
        {
            return System.Environment.OSVersion.Platform;
        }
    }


    public class SimpleLoggerConfig : FileLoggerConfig
    {
        // Standard NLog archiving target parameters
        private const long DefaultArchivingBytesSize = 1000000;
        /// <summary>
        /// These private properties are separate from the base class's own private archive
        /// properties. Only this class's SetUpLogger reads them.
        /// </summary>
        private FileArchivePeriod ArchivePeriod { get; set; }
        private long ArchivingBytesSize { get; set; } = DefaultArchivingBytesSize;
        private bool ArchiveLogFileCompression { get; set; } = true;
        private ArchiveNumberingMode ArchiveNumbering { get; set; }


        /// <summary>
        /// The overrides give this class its own storage, which the base constructor already writes
        /// through virtual dispatch.
        /// </summary>
        public override string LoggingPath { get; set; }
        public override string LoggingFileName { get; set; }
        public override string FileLoggerTargetName { get; set; }
        public override string LogFileExtension { get; set; } = ".txt";

        public SimpleLoggerConfig(string loggingDirectoryPath,
                                      string loggingFileName,
                                      LogLevel MinLogLevel = null,
                                      string loggerTargetName = null,
                                      long maxLogFileByteSize = DefaultArchivingBytesSize,
                                      FileArchivePeriod archivePeriod = FileArchivePeriod.None,
                                      bool compressArchivedFiles = true,
                                      ArchiveNumberingMode archiveNumbering = ArchiveNumberingMode.Sequence)
            : base(loggingDirectoryPath, loggingFileName, MinLogLevel, loggerTargetName, maxLogFileByteSize, archivePeriod, compressArchivedFiles, archiveNumbering)
        {

            // The base constructor has already run these same checks before this body is reached.
            if (string.IsNullOrWhiteSpace(loggingDirectoryPath))
            {
                throw new ArgumentException("Logging directory path cannot be null or empty.");
            }

            if (string.IsNullOrWhiteSpace(loggingFileName))
            {
                throw new ArgumentException("Logging file name cannot be null or empty");
            }

            LoggingFileName = loggingFileName;
            LoggingPath = FileLoggerHelper.GetFullLoggingPathFromParts(loggingDirectoryPath, LoggingFileName);
            LogFileExtension = System.IO.Path.GetExtension(LoggingFileName);
            // The base constructor called SetUpLogger, which dispatches to the override below and
            // filled the previous configuration. Replacing it here drops that result, so only the
            // set-up from the call at the end of this constructor remains.
            NLogConfiguration = new LoggingConfiguration();
            MinLoggingLevel = MinLogLevel ?? LogLevel.Info;
            // During the earlier call from the base constructor, these properties still held their
            // initial values. From here on they hold the caller's values.
            ArchivePeriod = archivePeriod;
            ArchivingBytesSize = maxLogFileByteSize;
            ArchiveLogFileCompression = compressArchivedFiles;
            ArchiveNumbering = archiveNumbering;

            if (!string.IsNullOrEmpty(loggerTargetName))
            {
                FileLoggerTargetName = loggerTargetName;
            }
            else
            {
                FileLoggerTargetName = LoggingConstants.FileLoggerName;
            }

            SetUpLogger();
        }

        protected override void SetUpLogger()
        {
            //NOTE: Initialize as default layout
            NLog.Layouts.Layout fileLoggingLayout = null;
            // Writes the upper-case level, the date and the message, separated by five spaces,
            // whatever the file extension.
            fileLoggingLayout = "${level:uppercase=true}     ${date}     ${message}";

            // Unlike the base set-up, this target is named by FileLoggerTargetName and sets no
            // MaxArchiveFiles limit.
            var fileTarget = new FileTarget(FileLoggerTargetName)
            {
                // Initial file name 
                FileName = LoggingPath,
                CleanupFileName = true,

                AutoFlush = true,
                CreateDirs = true,
                Encoding = System.Text.Encoding.UTF8,
                // append to end of file on each write
                ReplaceFileContentsOnEachWrite = false,

                // Basic layout info 
                Layout = fileLoggingLayout,

                // file archiving 
                FileNameKind = FilePathKind.Absolute, // make sure this is set to only allow absolute file paths
                KeepFileOpen = true,
                WriteFooterOnArchivingOnly = false,
                ArchiveAboveSize = ArchivingBytesSize,
                ArchiveEvery = ArchivePeriod,
                // Archive numbering handling 
                ArchiveNumbering = ArchiveNumbering,
                // compression 
                EnableArchiveFileCompression = ArchiveLogFileCompression,
            };

            // This makes sure logger file target is configured 
            // with specific file compression lib.
            if (FileTarget.FileCompressor == null)
            {
                FileTarget.FileCompressor = new MonoZipArchiveFileCompressor();
            }

            var rule = new LoggingRule(FileLoggerTargetName, MinLoggingLevel, LogLevel.Fatal, fileTarget)
            {
                RuleName = FileLoggerTargetName
            };

            NLogConfiguration.AddTarget(fileTarget);
            NLogConfiguration.AddRule(rule);
        }
    }
}
