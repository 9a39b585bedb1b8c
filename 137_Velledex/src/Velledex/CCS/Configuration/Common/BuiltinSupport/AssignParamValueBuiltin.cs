/*
 * Copies the unscaled value of one referenced parameter into another within the caller's
 * workspace. Arguments come in pairs: 0 and 2 hold integer reference numbers, and 1 and 3 are
 * resolvers that turn them into item references for the target and the source. The value is read
 * through the workspace director's begin/end pair, which blocks on the end call, and is written
 * back with a synchronous set. The call context's max age is switched to a default while this runs
 * and is set back before returning.
 */
namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    using Velledex.CCS.Fdi.Core;
    using System;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Configuration.Interfaces;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;

    public class AssignParamValueBuiltin : IBuiltinSupport
    {
        readonly IWorkspaceDirector _workspaceDirector;
        readonly IActionHandler _actionHandler;

        public AssignParamValueBuiltin(IWorkspaceDirector workspaceDirector,
                                       IActionHandler actionHandler)
        {
            // Both dependencies are required, and a null for either throws before the instance can
            // be used.
            if (workspaceDirector == null)
            {
                throw new ArgumentNullException("workspaceDirector");
            }
            this._workspaceDirector = workspaceDirector;

            if (actionHandler == null)
            {
                throw new ArgumentNullException("actionHandler");
            }
            this._actionHandler = actionHandler;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context,
                                                                IConfigurationBuiltinArgumentList argumentList)
        {
            ConfigurationBuiltinArgumentReturnValues result = ConfigurationBuiltinArgumentReturnValues.NoReturnValue;

            IConfigurationBuiltinArgument argument;
            argumentList.GetArgument(0, out argument);
            // Argument 0 is converted to an int, so it must hold a value that Convert.ToInt32
            // accepts.
            int localParameterRef = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)argument).GetVariant());

            argumentList.GetArgument(1, out argument);
            var outParam = (IArgumentReferenceResolver)argument;
            var outValueReference = outParam.GetValueReference(localParameterRef, context);

            argumentList.GetArgument(2, out argument);
            int paramListRef = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)argument).GetVariant());

            argumentList.GetArgument(3, out argument);
            var inParamlist = (IArgumentReferenceResolver)argument;

            var inValueReference = inParamlist.GetValueReference(paramListRef, context);

            var workspaceHandle = _actionHandler.GetWorkspaceHandle(context);

            // Supporting huge value using unscaled
            var callerMaxAge = context.Context.MaxAge;
            // The caller's max age is kept so it can be restored at the end, and the read and the
            // write run under the default constant instead.
            var orgMaxAge = DefaultCallContext.MaxAgeConstant;
            context.Context.SetMaxAge(orgMaxAge);

            var getValueSpecifier = new GetValueSpecifier(
                (DdItemReferenceIdentifier)inValueReference,
                workspaceHandle, context.Context
            );

            // The callback is empty and the state is null, so nothing happens on completion;
            // EndGetUnscaledValue on the next line waits for the result.
            var asyncResult = _workspaceDirector.BeginGetUnscaledValue(getValueSpecifier, context, new AsyncCallback(delegate (IAsyncResult obj)
            {

            }), null);
            var data = _workspaceDirector.EndGetUnscaledValue(asyncResult).Data;
            var setSpecifier = new SetValueSpecifier(
                (DdItemReferenceIdentifier)outValueReference,
                data, workspaceHandle, context.Context
            );
            // A failed set changes the result to SetValueFailedReturn; otherwise NoReturnValue is
            // kept.
            if (!_workspaceDirector.SetUnscaledValue(setSpecifier, context).Status.IsSuccessful)
            {
                result = ConfigurationBuiltinArgumentReturnValues.SetValueFailedReturn;
            }

            context.Context.SetMaxAge(callerMaxAge);
            return result;
        }
    }
}
