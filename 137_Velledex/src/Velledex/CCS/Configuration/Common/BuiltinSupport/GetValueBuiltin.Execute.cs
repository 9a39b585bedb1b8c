using System;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    public partial class GetValueBuiltin
    {
        /// <summary>
        /// Implements the GET_VALUE builtin: argument 0 is the write id, argument 1 the parameter's
        /// reference, argument 2 receives the value. The value is taken from the method's call context
        /// when the method set it there, otherwise read unscaled from the method's workspace; a
        /// default or unusable value is handed on only where the default value rule allows it.
        /// </summary>
        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            argumentList.GetArgument(0, out var argument0);
            var wrId = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)argument0).GetVariant());
            argumentList.GetArgument(1, out var argument1);
            var valueRef = ((IArgumentReferenceResolver)argument1).GetValueReference(wrId, context);
            argumentList.GetArgument(2, out var argument2);

            var callContext = _callContextManager.GetCallContext(context.CallHandle);
            callContext.DependencyRecorder.RecordDependency(valueRef);

            var value = callContext.GetValue(valueRef);
            if (value == null)
            {
                var getValueSpecifier = new GetValueSpecifier(valueRef, _actionHandler.GetWorkspaceHandle(context), context.Context);
                var asyncResult = _workspaceDirector.BeginGetUnscaledValue(getValueSpecifier, context, ar => { }, null);
                var unscaledValue = _workspaceDirector.EndGetUnscaledValue(asyncResult);

                if ((unscaledValue.Quality.IsUsable && !unscaledValue.Quality.IsDefault) || _defaultValueRule.ShouldSendToEddEngine(unscaledValue))
                {
                    value = unscaledValue.Data;
                }
            }

            if (value == null)
            {
                return ConfigurationBuiltinArgumentReturnValues.Failure;
            }

            ((IConfigurationBuiltinVariantArgument)argument2).SetVariant(value);
            return ConfigurationBuiltinArgumentReturnValues.Success;
        }
    }
}
