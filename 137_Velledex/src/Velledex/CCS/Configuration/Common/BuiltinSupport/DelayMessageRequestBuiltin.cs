/*
 * Implements a delay-message builtin whose behaviour depends on how many arguments it receives.
 * With three arguments, it reads a message, a delay time and a UI response callback and forwards
 * them to the action handler's delay message request. Every path returns NoReturnValue, including
 * unsupported argument counts.
 */
namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    using Velledex.CCS.Fdi.Core;
    using System;

    public class DelayMessageRequestBuiltin : IBuiltinSupport
    {
        readonly IActionHandler _actionHandler;

        public DelayMessageRequestBuiltin(IActionHandler actionHandler)
        {
            this._actionHandler = actionHandler;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context,
                                                                IConfigurationBuiltinArgumentList argumentList)
        {
            object message;
            uint time;
            IUIBuiltinCallback callback;

            switch (argumentList.GetArgumentCount())
            {
                case 2:
                    {
                        IConfigurationBuiltinArgument argument;
                        argumentList.GetArgument(0, out argument);
                        message = ((IConfigurationBuiltinVariantArgument)argument).GetVariant();

                        argumentList.GetArgument(1, out argument);
                        time = Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)argument).GetVariant());

                        if (time >= 0)
                        {
                            break;
                        }
                        else
                        {
                            return ConfigurationBuiltinArgumentReturnValues.NoReturnValue;
                        }
                    }
                case 3:
                    {
                        IConfigurationBuiltinArgument argument;
                        argumentList.GetArgument(0, out argument);
                        message = ((IConfigurationBuiltinVariantArgument)argument).GetVariant();

                        argumentList.GetArgument(1, out argument);
                        // The time is converted with Convert.ToUInt32, so a negative or
                        // out-of-range variant throws rather than wrapping.
                        time = Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)argument).GetVariant());

                        // Argument 2 must be a UI response argument, because it supplies the
                        // callback that the handler receives by reference.
                        argumentList.GetArgument(2, out argument);
                        ((IConfigurationBuiltinUIResponseArgument)argument).GetAckBuiltinResponseCallback(out callback);

                        // The message is sent as its string form, and the time is passed unchanged
                        // as the unsigned value read above.
                        _actionHandler.DelayMessageRequest(context, message.ToString(), time, ref callback);
                        break;
                    }
                // For example, a call with one or four arguments reads nothing and reaches no
                // handler.
                default: return ConfigurationBuiltinArgumentReturnValues.NoReturnValue;
            }

            return ConfigurationBuiltinArgumentReturnValues.NoReturnValue;
        }
    }
}
