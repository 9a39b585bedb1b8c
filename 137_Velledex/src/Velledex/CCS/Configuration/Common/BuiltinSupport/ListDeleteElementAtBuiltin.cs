/*
 * Turns three method arguments into a workspace write. Argument 0, read as an integer, steers how
 * argument 1 resolves to a non-value list reference, and argument 2 gives an unsigned index. The
 * workspace comes from the director through the action handler's handle for this context. The list
 * reference and the index are then passed to WriteNonValueItem.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	public class ListDeleteElementAtBuiltin : IBuiltinSupport
	{
		private readonly IWorkspaceDirector _workspaceDirector;
		private readonly IActionHandler _actionHandler;

		public ListDeleteElementAtBuiltin(IWorkspaceDirector workspaceDirector, IActionHandler actionHandler)
		{
			_workspaceDirector = workspaceDirector;
			_actionHandler = actionHandler;
		}

		public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
		{
			argumentList.GetArgument(0, out IConfigurationBuiltinArgument listNameArgument);
			var listNameArgumentValue = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)listNameArgument).GetVariant());

			argumentList.GetArgument(1, out IConfigurationBuiltinArgument listArgument);
			// The resolver must return an IdedNonValueItemReferenceIdentifier, or the cast in the
			// write call below throws.
			var listReference = ((IArgumentReferenceResolver)listArgument).GetNonValueReference(listNameArgumentValue, context);

			argumentList.GetArgument(2, out IConfigurationBuiltinArgument indexArgument);
			var indexArgumentValue = Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)indexArgument).GetVariant());

			var workspace = (IValueWriteHandler)_workspaceDirector.GetWorkspace(_actionHandler.GetWorkspaceHandle(context));
			workspace.WriteNonValueItem((IdedNonValueItemReferenceIdentifier)listReference, indexArgumentValue, context);

			return ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;
		}
	}
}
