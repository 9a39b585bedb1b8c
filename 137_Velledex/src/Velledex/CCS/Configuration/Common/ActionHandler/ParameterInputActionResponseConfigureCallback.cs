/*
 * Relays a user's answer to a parameter-input request back to the waiting built-in. It first tells
 * the action handler the input request for this call context has ended, then passes the abort flag
 * and response code to the acknowledge callback. Finally it hands back an async result that is
 * already completed with a succeeded status, so the Begin/End pair never actually waits.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class ParameterInputActionResponseConfigureCallback : IParameterInputActionResponseConfigureCallback
    {
        private readonly IUIBuiltinCallback _acknowledgeCallback;
        private readonly IActionHandler _actionHandler;
        private readonly CallHandleContext _context;

        public ParameterInputActionResponseConfigureCallback(ref IUIBuiltinCallback acknowledgeCallback, IActionHandler actionHandler, CallHandleContext context)
        {
            _acknowledgeCallback = acknowledgeCallback;
            _actionHandler = actionHandler;
            _context = context;
        }

        public IAsyncResult BeginRespondAction(
          ParameterInputActionConfigureResponse actionResponse,
          AsyncCallback callback,
          object state)
        {
            // Ending the input request comes before the callback is answered, so the handler no
            // longer holds this context as awaiting input by the time UserResponse runs.
            _actionHandler.LeaveInputRequest(_context);
            // The first argument is true only when the code is the user's abort; every other
            // code passes false, and the raw code goes along as the second argument.
            _acknowledgeCallback.UserResponse(actionResponse.ResponseCode == Velledex.CCS.Common.Actions.ParameterInputActionResponseCode.UserAborted, actionResponse.ResponseCode);
            AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
            // The result is completed before it is returned, so any work a caller's AsyncCallback
            // does may run inside this call.
            asyncResult.SetAsCompleted(new Status(null, StatusType.Succeeded, true), null, true);
            return asyncResult;
        }

        /// <summary>
        /// The cast means an IAsyncResult not created by BeginRespondAction fails with
        /// InvalidCastException.
        /// </summary>
        public Status EndRespondAction(IAsyncResult ar) => ((AsyncResult<Status>)ar).EndInvoke();
    }
}
