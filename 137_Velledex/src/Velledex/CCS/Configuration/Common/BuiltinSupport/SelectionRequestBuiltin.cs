/*
 * Passes a selection prompt to the action handler. Argument 0 holds the options and argument 1 the
 * current selection, and both are sent as their ToString text. Argument 2 supplies the UI
 * callback.
 */
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	public class SelectionRequestBuiltin : IBuiltinSupport
	{
		private readonly IActionHandler _actionHandler;

		public SelectionRequestBuiltin(IActionHandler actionHandler)
		{
			_actionHandler = actionHandler;
		}

		public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
		{
			argumentList.GetArgument(0, out IConfigurationBuiltinArgument selectionOptionsArgument);
			var selectionOptionsArgumentValue = ((IConfigurationBuiltinVariantArgument)selectionOptionsArgument).GetVariant();

			argumentList.GetArgument(1, out IConfigurationBuiltinArgument selectionCurrentSelectionArgument);
			var selectionCurrentSelectionArgumentValue = ((IConfigurationBuiltinVariantArgument)selectionCurrentSelectionArgument).GetVariant();

			argumentList.GetArgument(2, out IConfigurationBuiltinArgument callbackArgument);
			((IConfigurationBuiltinUIResponseArgument)callbackArgument).GetSelectBuiltinResponseCallback(out IUIBuiltinCallback callback);

			// The callback is passed by reference along with a literal 0, and success is returned
			// whenever the handler call returns.
			_actionHandler.SelectionRequest(context, selectionOptionsArgumentValue.ToString(), selectionCurrentSelectionArgumentValue.ToString(), 0, ref callback);

			return ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;
		}
	}
}
