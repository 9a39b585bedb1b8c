/*
 * Shared names: the logger-name patterns that each configuration's rule matches, plus default file
 * names.
 */
namespace Velledex.Orthrus.Logger
{
    public static class LoggingConstants
    {
        // General 
        public const string DiagnosticLoggingFileName = "MI_ExecutionLog.txt";
        public const string DefaultLoggingFileName = "application-log.txt";

        // NLog
        public const string DiagnostingLoggerName = "__DiagnosticLogger__";
        /// <summary>
        /// Default for FileLoggerTargetName, which becomes the rule's logger-name pattern when no
        /// name is given.
        /// </summary>
        public const string FileLoggerName = "FileLogger";
        public const string ConsoleLoggerName = "ConsoleLogger";
        public const string DebugLoggerName = "DebugLogger";
        public const string DiagnosticLogCategory = "MI_ExecutionLog";

        public const string LogcatLoggerName = "LogcatLogger";

        public const string SimpleLoggerName = "SimpleLogger";
    }
}
