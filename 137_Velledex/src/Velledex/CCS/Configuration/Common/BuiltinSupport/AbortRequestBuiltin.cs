/*
 * Handles the abort-request builtin by branching on argument count. With exactly two arguments it
 * passes a text message and an acknowledgement callback to the action handler. With any other
 * count it only sets the aborting flag for the call context. Both paths return the
 * ignore-if-no-value result.
 */
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    public class AbortRequestBuiltin : IBuiltinSupport
    {
        private readonly IActionHandler _actionHandler;

        public AbortRequestBuiltin(IActionHandler actionHandler)
        {
            _actionHandler = actionHandler;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            switch (argumentList.GetArgumentCount())
            {
                case 2:
                    {
                        // Argument 0 is the message and argument 1 must be an IConfigurationBuiltinUIResponseArgument;
                        // any other type makes the cast throw.
                        argumentList.GetArgument(0, out IConfigurationBuiltinArgument inputMessage);
                        var inputMessageVariant = ((IConfigurationBuiltinVariantArgument)inputMessage).GetVariant();
                        argumentList.GetArgument(1, out IConfigurationBuiltinArgument buttonAckCallback);
                        Velledex.CCS.Fdi.Core.IUIBuiltinCallback callback;
                        ((IConfigurationBuiltinUIResponseArgument)buttonAckCallback).GetAckBuiltinResponseCallback(out callback);
                        // The callback is passed by ref, so the handler can replace the local
                        // reference; the new value is not used after the call.
                        _actionHandler.AcknowledgementRequest(context, inputMessageVariant.ToString(), ref callback);
                        break;
                    }

                // Covers every count other than two, including zero and one; no arguments are read
                // in this branch.
                default:
                    _actionHandler.SetAbortingFlag(context);
                    break;
            }

            return ConfigurationBuiltinArgumentReturnValues.CONFIGURATION_BUILTIN_IGNORE_IF_NO_VALUE;
        }
    }
}
