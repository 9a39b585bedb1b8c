/*
 * Builds an NLog file target that appends to a log file under a given directory, with size- and
 * period-based archiving and a level rule. The constructor checks the directory and file name and
 * joins them through FileLoggerHelper into LoggingPath. It then stores the archive options and
 * only after that calls SetUpLogger, which reads all of them; calling it earlier would use unset
 * values. The file name's extension picks the layout: JSON for .json, the pipe-separated text
 * layout for anything else.
 */
using Velledex.Orthrus.Logger.LogHelpers;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System;
using System.IO;
using System.Text;

namespace Velledex.Orthrus.Logger.Configuration
{
    /// <summary>
    /// Describes a set of logging rules to be used with the NLog framework. 
    /// This configuration writes to the device's file system.
    /// </summary>
    public class FileLoggerConfig : LoggerConfigBase
    {
        // Standard NLog archiving target parameters
        private const long DefaultArchivingBytesSize = 1000000;
        /// <summary>
        /// The archive settings below are private to this class and are read only by SetUpLogger.
        /// </summary>
        private FileArchivePeriod ArchivePeriod { get; set; }
        private long ArchivingBytesSize { get; set; } = DefaultArchivingBytesSize;
        private bool ArchiveLogFileCompression { get; set; } = true;
        private ArchiveNumberingMode ArchiveNumbering { get; set; }

        
        /// <summary>
        /// These are virtual, so a subclass that overrides them receives the values this
        /// constructor assigns.
        /// </summary>
        public virtual string LoggingPath { get; set; }
        public virtual string LoggingFileName { get; set; }
        public virtual string FileLoggerTargetName { get; set; }
        public virtual string LogFileExtension { get; set; } = ".txt";

        public FileLoggerConfig(string loggingDirectoryPath,
                                string loggingFileName,
                                LogLevel MinLogLevel = null,
                                string loggerTargetName = null,
                                long maxLogFileByteSize = DefaultArchivingBytesSize,
                                FileArchivePeriod archivePeriod = FileArchivePeriod.None,
                                bool compressArchivedFiles = true,
                                ArchiveNumberingMode archiveNumbering = ArchiveNumberingMode.Sequence)

        {

            // Whitespace-only input is rejected here, while FileLoggerHelper itself only checks
            // for null or empty.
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
            // Taken from the file name including the dot, so "app.json" gives ".json". It
            // overwrites the ".txt" initial value.
            LogFileExtension = Path.GetExtension(LoggingFileName);
            NLogConfiguration = new LoggingConfiguration();
            MinLoggingLevel = MinLogLevel ?? LogLevel.Info;
            ArchivePeriod = archivePeriod;
            // The file is archived once it reaches this many bytes; the default is 1000000.
            ArchivingBytesSize = maxLogFileByteSize;
            ArchiveLogFileCompression = compressArchivedFiles;
            ArchiveNumbering = archiveNumbering;

            // An empty name is treated like null and falls back to
            // LoggingConstants.FileLoggerName.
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
            Layout fileLoggingLayout = null;
            // The match is case-sensitive: "log.JSON" yields ".JSON" and lands in the default text
            // layout.
            switch (LogFileExtension)
            {
                case ".txt":
                    {
                        var builder = new LayoutBuilder<SimpleLayout>();
                        fileLoggingLayout = builder.BuildLayout();
                        break;
                    }
                case ".json":
                    {
                        var builder = new LayoutBuilder<JsonLayout>();
                        fileLoggingLayout = builder.BuildLayout();
                        break;
                    }
                default:
                    {
                        var builder = new LayoutBuilder<SimpleLayout>();
                        fileLoggingLayout = builder.BuildLayout();
                        break;
                    }
            }

            // The target is named by its full file path, while the rule below uses
            // FileLoggerTargetName as the logger-name pattern.
            var fileTarget = new FileTarget(LoggingPath)
            {
                // Initial file name 
                FileName = LoggingPath,
                CleanupFileName = true,

                AutoFlush = true,
                CreateDirs = true,
                Encoding = Encoding.UTF8,
                // append to end of file on each write
                ReplaceFileContentsOnEachWrite = false,
                
                // file archiving 
                FileNameKind = FilePathKind.Absolute, // make sure this is set to only allow absolute file paths
                KeepFileOpen = true,
                WriteFooterOnArchivingOnly = false,
                ArchiveAboveSize = ArchivingBytesSize,
                ArchiveEvery = ArchivePeriod,
                ArchiveNumbering = ArchiveNumbering,
                EnableArchiveFileCompression = ArchiveLogFileCompression,
                MaxArchiveFiles = 3,
                Layout = fileLoggingLayout,
            };

            // This makes sure logger file target is configured 
            // with specific file compression lib.
            if (FileTarget.FileCompressor == null)
            {
                // FileCompressor is static on FileTarget, so this assignment applies to every file
                // target in the process. It is skipped once any compressor has been set.
                FileTarget.FileCompressor = new MonoZipArchiveFileCompressor();
            }

            // Only loggers named FileLoggerTargetName reach this target, for levels from
            // MinLoggingLevel up to Fatal.
            var rule = new LoggingRule(FileLoggerTargetName, MinLoggingLevel, LogLevel.Fatal, fileTarget)
            {
                RuleName = FileLoggerTargetName
            };

            NLogConfiguration.AddTarget(fileTarget);
            NLogConfiguration.AddRule(rule);
        }
    }
}
