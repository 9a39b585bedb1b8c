/*
 * Turns the user's answer to a parameter-input request into a wrapper completion state and sends
 * it to the wrapper acknowledgement callback. The abort flag always yields Abort. Otherwise,
 * non-null data is converted to an unsigned response code and mapped: Cancel to Abort, Complete to
 * Normal, Timeout to Timeout. Any other code is logged as an error and treated as Abort, and null
 * data counts as Normal. The chosen state is logged and sent with null data, so no value travels
 * back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    public class ParameterInputResponseCallback : IUIBuiltinCallback
    {
        /// <summary>
        /// Wrapper callback obtained from the UI-response argument; it receives exactly one
        /// acknowledgement per UserResponse call.
        /// </summary>
        private readonly WrapperBuiltinUIResponseCallback _wrapperAcknowledgeCallback;
        private readonly ILogger _logger;

        public ParameterInputResponseCallback(
            ref WrapperBuiltinUIResponseCallback wrapperAcknowledgeCallback,
            ILogger logger)
        {
            _wrapperAcknowledgeCallback = wrapperAcknowledgeCallback;
            _logger = logger;
        }
        public void UserResponse(bool bAborted, object data)
        {
            uint intData;
            ParameterInputActionResponseCode paramInputReturnStatus;
            WrapperBuiltinCompletionState state;
            // The abort flag takes precedence, so data is ignored whenever it is set.
            if (bAborted)
            {
                state = WrapperBuiltinCompletionState.EddStateAbort;
            }
            else
            {
                if (null != data)
                {
                    // Convert.ToUInt32 throws for negative numbers such as -1 or for non-numeric
                    // strings, and then no acknowledgement is sent.
                    intData = Convert.ToUInt32(data);
                    paramInputReturnStatus = (ParameterInputActionResponseCode)intData;
                    switch (paramInputReturnStatus)
                    {
                        case ParameterInputActionResponseCode.Cancel:
                            state = WrapperBuiltinCompletionState.EddStateAbort;
                            break;
                        case ParameterInputActionResponseCode.Complete:
                            state = WrapperBuiltinCompletionState.EddStateNormal;
                            break;
                        case ParameterInputActionResponseCode.Timeout:
                            state = WrapperBuiltinCompletionState.EddStateTimeout;
                            break;
                        // A code outside the three handled members is logged as an error and still
                        // completes the builtin, as an abort.
                        default:
                            _logger.Log(new LogEntry($"ParameterInput unhandled state: {intData} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Error));
                            state = WrapperBuiltinCompletionState.EddStateAbort;
                            break;
                    }
                }
                else
                {
                    // Absent data without an abort is treated as normal completion.
                    state = WrapperBuiltinCompletionState.EddStateNormal;
                }
            }

            _logger.Log(new LogEntry($"ParameterInputResponse state: {state.ToString()} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));

            // Data is always null here; only the completion state reaches the wrapper.
            _wrapperAcknowledgeCallback.BuiltinAcknowledgement(state, null);
        }
    }
}
