/*
 * Turns a user's answer to a value prompt into an acknowledgement for the wrapper, passing an OK
 * or abort state and the converted value to the callback given at construction.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    public class ValueResponseCallback :
        IUIBuiltinCallback
    {
        private readonly WrapperBuiltinUIResponseCallback _wrapperAcknowledgeCallback;
        private readonly ILogger _logger;
        private readonly WrapperSupportValueConverter _converter;

        public ValueResponseCallback(ref WrapperBuiltinUIResponseCallback wrapperAcknowledgeCallback, ILogger logger)
        {
            _wrapperAcknowledgeCallback = wrapperAcknowledgeCallback;
            _logger = logger;
            _converter = new WrapperSupportValueConverter();
        }
        public void UserResponse(bool bAborted, object data)
        {

            // An aborted answer still carries its data through conversion and acknowledgement;
            // only the completion state differs.
            var builtinCompletionState = bAborted
                                           ? WrapperBuiltinCompletionState.WrapperBuiltinUIAbortOKButtonMask
                                           : WrapperBuiltinCompletionState.WrapperBuiltinUIOKButtonMask;
            _logger.Log(new LogEntry(
                $"ValueResponse selection: {data} state: {builtinCompletionState} ",
                new List<string> { "General", "BuiltinSupport" },
                TraceEventType.Information));
            // Unlike the selection callback, data is not turned into a number first, so the
            // converter receives whatever runtime type the answer has, and the log above shows
            // that raw value.
            _converter.ConvertToWrapperValue(data, out WrapperValueArgument argument);
            _wrapperAcknowledgeCallback.BuiltinAcknowledgement(builtinCompletionState, argument);
        }
    }
}
