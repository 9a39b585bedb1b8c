/*
 * Starts a parameter input request through the action handler. Argument 0 gives the prompt text,
 * and argument 1 is an integer that steers how argument 2 resolves to a value reference. The UI
 * callback taken from argument 3 is handed to the handler by reference. Success is returned once
 * the handler call returns.
 */
using System;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	public class ParameterInputRequestBuiltin : IBuiltinSupport
	{
		private readonly IActionHandler _actionHandler;

		public ParameterInputRequestBuiltin(IActionHandler actionHandler)
		{
			_actionHandler = actionHandler;
		}

		public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
		{
			argumentList.GetArgument(0, out IConfigurationBuiltinArgument valueStringArgument);
			argumentList.GetArgument(1, out IConfigurationBuiltinArgument valueTypeArgument);

			var valueStringArgumentValue = ((IConfigurationBuiltinVariantArgument)valueStringArgument).GetVariant();
			var valueTypeArgumentValue = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)valueTypeArgument).GetVariant());

			argumentList.GetArgument(2, out IConfigurationBuiltinArgument valueRefArgument);
			// Argument 1 is read before argument 2 because its value is needed to resolve this
			// reference.
			var valueReference = ((IArgumentReferenceResolver)valueRefArgument).GetValueReference(valueTypeArgumentValue,context);
			argumentList.GetArgument(3, out IConfigurationBuiltinArgument callbackArgument);
			((IConfigurationBuiltinUIResponseArgument)callbackArgument).GetParamInputBuiltinResponseCallback(out IUIBuiltinCallback callback);
			_actionHandler.ParameterInputRequest(context, valueStringArgumentValue.ToString(), valueReference, ref callback);
			return ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;
		}
	}
}
