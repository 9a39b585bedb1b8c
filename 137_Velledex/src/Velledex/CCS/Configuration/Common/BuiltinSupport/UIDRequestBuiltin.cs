/*
 * Passes a UID request from a builtin to the action handler and reports whether the handler
 * accepted it. Four positional arguments are read: a uid, a reference resolved with that uid, a
 * message index and a UI-response argument that supplies the callback. The handler receives the
 * callback so it can deliver the user's answer later.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    public class UIDRequestBuiltin : IBuiltinSupport
    {
        private readonly IActionHandler _actionHandler;

        /// <inheritdoc />
        public UIDRequestBuiltin(IActionHandler actionHandler)
        {
            _actionHandler = actionHandler;
        }

        /// <inheritdoc />
        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
        {
            var returnValue = ConfigurationBuiltinArgumentReturnValues.Success;

            argumentList.GetArgument(0, out var argument0);
            // The uid is read as an unsigned value but cast to int for the resolver, so values
            // above int.MaxValue wrap to negative.
            var uid = System.Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)argument0).GetVariant());
            argumentList.GetArgument(1, out var argument1);
            var referenceIdentifier = ((IArgumentReferenceResolver)argument1).GetNonValueReference((int)uid, context);
            argumentList.GetArgument(2, out var argument2);
            // The message index is passed on as its string form rather than as a number.
            var msgIndex = ((IConfigurationBuiltinVariantArgument)argument2).GetVariant();
            argumentList.GetArgument(3, out var argument3);
            ((IConfigurationBuiltinUIResponseArgument)argument3).GetSelectBuiltinResponseCallback(out var uiBuiltinCallback);

            // The callback is passed by ref, so the handler may replace the instance obtained from
            // argument 3.
            if (!_actionHandler.UidRequest(context, referenceIdentifier, msgIndex.ToString(), ref uiBuiltinCallback))
                returnValue = ConfigurationBuiltinArgumentReturnValues.Failure;

            return returnValue;
        }
    }
}
