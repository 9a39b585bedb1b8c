/*
 * Builds an NLog configuration that sends events from the logger named by
 * LoggingConstants.ConsoleLoggerName to the console. The constructor creates NLogConfiguration and
 * sets MinLoggingLevel before it calls SetUpLogger. SetUpLogger reads both, so that order has to
 * stay.
 */
using Velledex.Orthrus.Logger.LogHelpers;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace Velledex.Orthrus.Logger.Configuration
{
    /// <summary>
    /// Describes a set of logging rules to be used with the NLog framework. 
    /// This configuration writes to the Console.
    /// </summary>
    public class ConsoleLoggerConfig : LoggerConfigBase
    {
        /// <summary>
        /// The argument is stored as the minimum level. Null falls back to Info.
        /// </summary>
        public ConsoleLoggerConfig(LogLevel maxLoggingLevel = null)
        {
            NLogConfiguration = new LoggingConfiguration();
            MinLoggingLevel = maxLoggingLevel ?? LogLevel.Info;
            SetUpLogger();
        }

        protected override void SetUpLogger()
        {
            LayoutBuilder<SimpleLayout> layoutBuilder = new LayoutBuilder<SimpleLayout>();
            var consoleTarget = new ConsoleTarget(LoggingConstants.ConsoleLoggerName)
            {
                AutoFlush = true,
                Name = LoggingConstants.ConsoleLoggerName,
                Layout = layoutBuilder.BuildLayout()
            };

            // Matches only loggers with that exact name, for levels from MinLoggingLevel up to
            // Fatal.
            var rule = new LoggingRule(LoggingConstants.ConsoleLoggerName, MinLoggingLevel, LogLevel.Fatal, consoleTarget)
            {
                RuleName = LoggingConstants.ConsoleLoggerName
            };

            // Apply config 
            NLogConfiguration.AddTarget(consoleTarget);
            NLogConfiguration.AddRule(rule);
        }
    }
}
