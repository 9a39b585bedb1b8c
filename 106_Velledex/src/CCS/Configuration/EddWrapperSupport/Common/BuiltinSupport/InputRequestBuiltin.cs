/*
 * Forwards an input-request builtin to the action handler. It reads five positional arguments: the
 * prompt at 0, the current value at 1, the requested value type at 2, the minimum response time at
 * 3 and a UI-response argument at 4. From the last it obtains a value response callback, which the
 * handler receives by ref. Execute returns success without checking anything the handler does.
 */
namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Fdi.Core;
    using System;

    /// <summary>
    /// Boiler plate implementation for input request
    /// </summary>
    public class InputRequestBuiltin : IBuiltinSupport
    {
        private readonly IActionHandler _actionHandler;

        public InputRequestBuiltin(IActionHandler actionHandler)
        {
            _actionHandler = actionHandler;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            argumentList.GetArgument(0, out var promptArg);
            // The prompt is later turned into text with ToString, so a null prompt throws
            // NullReferenceException.
            var prompt = ((IConfigurationBuiltinVariantArgument)promptArg).GetVariant();

            argumentList.GetArgument(1, out var valueArg);
            var value = ((IConfigurationBuiltinVariantArgument)valueArg).GetVariant();

            var variableTypeResolver = new WrapperBuiltinVariableTypeResolver();
            // The value type is derived from the actual current value, separately from the
            // requested type read from argument 2.
            var valueType = variableTypeResolver.Resolve(value);

            argumentList.GetArgument(2, out var valueTypeArg);
            var returnedValueType = Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)valueTypeArg).GetVariant());

            argumentList.GetArgument(3, out var mradArg);
            var minResponseTime = ((IConfigurationBuiltinVariantArgument)mradArg).GetVariant();

            // The value callback is requested here, so the user's answer is treated as a value
            // rather than an acknowledgement or selection.
            argumentList.GetArgument(4, out var ackCallbackArg);
            ((IConfigurationBuiltinUIResponseArgument)ackCallbackArg).GetValueBuiltinResponseCallback(out var ackCallback);

            _actionHandler.InputRequest(context, prompt.ToString(), returnedValueType, valueType, minResponseTime, ref ackCallback);

            return ConfigurationBuiltinArgumentReturnValues.ReturnSuccess;
        }
    }
}
