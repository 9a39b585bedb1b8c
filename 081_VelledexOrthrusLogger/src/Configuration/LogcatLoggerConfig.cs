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
    public class LogcatLoggerConfig : LoggerConfigBase
    {
        public LogcatLoggerConfig(LogLevel minLoggingLevel = null)
        {
            NLogConfiguration = new LoggingConfiguration();
            MinLoggingLevel = minLoggingLevel ?? LogLevel.Info;
            SetUpLogger();
        }

        protected override void SetUpLogger()
        {
            // NOTE: This is just a place holder for the needed logcat logger.
            var consoleTarget = new ConsoleTarget(LoggingConstants.LogcatLoggerName)
            {
                AutoFlush = true,
                Name = LoggingConstants.LogcatLoggerName,
                Layout = "${message}"
            };


            // Only loggers named LogcatLoggerName are routed here.
            var rule = new LoggingRule(LoggingConstants.LogcatLoggerName, MinLoggingLevel, LogLevel.Fatal, consoleTarget)
            {
                RuleName = LoggingConstants.LogcatLoggerName
            };

            // Apply config 
            NLogConfiguration.AddTarget(consoleTarget);
            NLogConfiguration.AddRule(rule);
        }
    }
}
