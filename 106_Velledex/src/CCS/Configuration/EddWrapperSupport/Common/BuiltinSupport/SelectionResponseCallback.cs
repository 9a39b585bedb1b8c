/*
 * Turns a user's answer to a selection prompt into an acknowledgement for the wrapper. The answer
 * is converted to an unsigned number, logged, converted to a wrapper value and passed with an OK
 * or abort completion state to the callback given at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    public class SelectionResponseCallback :
        IUIBuiltinCallback
    {
        private readonly WrapperBuiltinUIResponseCallback _wrapperAcknowledgeCallback;
        private readonly ILogger _logger;
        private readonly WrapperSupportValueConverter _converter;

        /// <summary>
        /// The ref parameter is read only once, so the field keeps what it held then and later
        /// assignments to the caller's variable are not seen here.
        /// </summary>
        public SelectionResponseCallback(ref WrapperBuiltinUIResponseCallback wrapperAcknowledgeCallback,
                                         ILogger logger)
        {
            _wrapperAcknowledgeCallback = wrapperAcknowledgeCallback;
            _logger = logger;
            _converter = new WrapperSupportValueConverter();

        }
        public void UserResponse(bool bAborted, object data)
        {

            var builtinCompletionState = bAborted
                                           ? WrapperBuiltinCompletionState.WrapperBuiltinUIAbortOKButtonMask
                                           : WrapperBuiltinCompletionState.WrapperBuiltinUIOKButtonMask;
            
            // Convert.ToUInt32 turns null into 0 and throws for negative or non-numeric data, so
            // the selection must be a non-negative number.
            var selection = Convert.ToUInt32(data);
            _logger.Log(new LogEntry(
                $"SelectionResponse selection: {selection} state: {builtinCompletionState} ",
                new List<string> { "General", "BuiltinSupport" },
                TraceEventType.Information));
            _converter.ConvertToWrapperValue(selection, out WrapperValueArgument argument);
            _wrapperAcknowledgeCallback.BuiltinAcknowledgement(builtinCompletionState, argument);
        }
    }
}
