/*
 * Forwards a method's informational message to the action handler. Argument 0 becomes the message
 * text through ToString, argument 1 becomes a flag, and the call reports success once the handler
 * returns.
 */
using System;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	public class InfoRequestBuiltin : IBuiltinSupport
	{
		private readonly IActionHandler _actionHandler;

		public InfoRequestBuiltin(IActionHandler actionHandler)
		{
			_actionHandler = actionHandler;
		}

		public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
		{
			argumentList.GetArgument(0, out IConfigurationBuiltinArgument message);
			var messageArgumentValue = ((IConfigurationBuiltinVariantArgument)message).GetVariant();

			argumentList.GetArgument(1, out IConfigurationBuiltinArgument delay);
			var delayArgumentValue = ((IConfigurationBuiltinVariantArgument)delay).GetVariant();

			// Convert.ToBoolean turns a numeric flag of 0 into false and any other number into
			// true.
			_actionHandler.InfoRequest(context, messageArgumentValue.ToString(), Convert.ToBoolean(delayArgumentValue));

			return ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;
		}
	}
}
