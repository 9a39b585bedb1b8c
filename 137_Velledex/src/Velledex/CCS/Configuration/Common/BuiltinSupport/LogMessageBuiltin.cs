/*
 * Logs a method-supplied integer at Information level, tagged with the categories Builtin and
 * LogMessage, and returns success once the logger returns.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	public class LogMessageBuiltin : IBuiltinSupport
	{
		private readonly ILogger _logger;

		public LogMessageBuiltin(ILogger logger)
		{
			_logger = logger;
		}

		public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
		{
			argumentList.GetArgument(0, out IConfigurationBuiltinArgument message);
			var messageArgumentValue = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)message).GetVariant());

			argumentList.GetArgument(0, out IConfigurationBuiltinArgument messageArgument);
			// Argument 0 must convert to an Int32, or Convert.ToInt32 throws. For a value of 42
			// the entry text is LogMessage::42.
			var messageValue = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)message).GetVariant());
			var logMessage = new LogEntry(
				string.Format("LogMessage::{0}", messageValue),
				new List<string>() { "Builtin", "LogMessage" },
				TraceEventType.Information
			);

			_logger.Log(logMessage);

			return ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;
		}
	}
}
