/*
 * Implements a builtin that reads a message from argument 0 and a UI response callback from
 * argument 1, then hands both to the action handler's acknowledgement request and returns no
 * value.
 */
namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    using Velledex.CCS.Fdi.Core;

    public class AcknowledgementRequestBuiltin : IBuiltinSupport
    {
        readonly IActionHandler _actionHandler;

        public AcknowledgementRequestBuiltin(IActionHandler actionHandler)
        {
            this._actionHandler = actionHandler;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context,
                                                                IConfigurationBuiltinArgumentList argumentList)
        {
            IConfigurationBuiltinArgument argument;
            argumentList.GetArgument(0, out argument);

            var message = ((IConfigurationBuiltinVariantArgument)argument).GetVariant();

            argumentList.GetArgument(1, out argument);

            IUIBuiltinCallback callback;
            ((IConfigurationBuiltinUIResponseArgument)argument).GetAckBuiltinResponseCallback(out callback);

            // The message variant is passed as its string form, and the callback goes by
            // reference, so the handler may use it or assign a different one.
            _actionHandler.AcknowledgementRequest(context, message.ToString(), ref callback);

            return ConfigurationBuiltinArgumentReturnValues.NoReturnValue;
        }
    }
}
