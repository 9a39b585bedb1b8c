/*
 * Builds an NLog configuration that writes events of the logger named
 * LoggingConstants.DebugLoggerName to the debug output through OutputDebugStringTarget. It uses
 * the same pipe-separated SimpleLayout as the console set-up.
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
    /// This configuration writes to the debug output.
    /// </summary>
    public class DebugLoggerConfig : LoggerConfigBase
    {
        public DebugLoggerConfig(LogLevel minLoggingLevel = null)
        {
            NLogConfiguration = new LoggingConfiguration();
            // A null level falls back to Info. It is set before SetUpLogger, which reads it.
            MinLoggingLevel = minLoggingLevel ?? LogLevel.Info;
            SetUpLogger();
        }

        protected override void SetUpLogger()
        {
            LayoutBuilder<SimpleLayout> layoutBuilder = new LayoutBuilder<SimpleLayout>();
            var nullTarget = new OutputDebugStringTarget(LoggingConstants.DebugLoggerName)
            {
                Name = LoggingConstants.DebugLoggerName,
                Layout = layoutBuilder.BuildLayout() 
            };

            // Covers levels from MinLoggingLevel through Fatal, for that logger name only.
            var rule = new LoggingRule(LoggingConstants.DebugLoggerName, MinLoggingLevel, LogLevel.Fatal, nullTarget)
            {
                RuleName = LoggingConstants.DebugLoggerName
            };

            NLogConfiguration.AddTarget(nullTarget);
            NLogConfiguration.AddRule(rule);
        }
    }
}
