/*
 * Resolves a list, an unsigned index and a record from the method's arguments and passes them to
 * the workspace's WriteNonValueItemRange. Argument 0 is read as an integer and steers the
 * resolution of both the list reference in argument 1 and the record reference in argument 3. The
 * workspace comes from the director through the action handler's handle for this context.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	public class ListInsertBuiltin : IBuiltinSupport
	{
		private readonly IWorkspaceDirector _workspaceDirector;
		private readonly IActionHandler _actionHandler;

		public ListInsertBuiltin(IWorkspaceDirector workspaceDirector, IActionHandler actionHandler)
		{
			_actionHandler = actionHandler;
			_workspaceDirector = workspaceDirector;
		}

		public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
		{
			argumentList.GetArgument(0, out IConfigurationBuiltinArgument listNameArgument);
			var listNameArgumentValue = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)listNameArgument).GetVariant());

			argumentList.GetArgument(1, out IConfigurationBuiltinArgument listArgument);
			var listReference = ((IArgumentReferenceResolver)listArgument).GetNonValueReference(listNameArgumentValue, context);

			argumentList.GetArgument(2, out IConfigurationBuiltinArgument indexArgument);
			var indexArgumentValue = Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)indexArgument).GetVariant());

			argumentList.GetArgument(3, out IConfigurationBuiltinArgument recordArgument);

			var recordReference = ((IArgumentReferenceResolver)recordArgument).GetListItemReference(listNameArgumentValue, context);
			// The record is identified only by the ItemId of the last element of its access key.
			// Last() throws if the key has no elements, and the cast throws unless the resolver
			// returned an IdedItemReferenceIdentifier.
			var recordElementId = ((IdedItemReferenceIdentifier)recordReference).AttributeAccessKey.KeyElements.Last().ItemId;

			var workspace = (IValueWriteHandler)_workspaceDirector.GetWorkspace(_actionHandler.GetWorkspaceHandle(context));
			workspace.WriteNonValueItemRange((IdedNonValueItemReferenceIdentifier)listReference, indexArgumentValue, recordElementId, context);

			return ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;
		}
	}
}
