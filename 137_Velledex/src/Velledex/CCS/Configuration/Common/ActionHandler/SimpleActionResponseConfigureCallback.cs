/*
 * Relays a plain acknowledgement from the user back to the waiting built-in. It ends the pending
 * input request, stores the abort type for the call context, and signals the callback with only an
 * abort flag. The returned async result is already completed with a succeeded status, so
 * EndRespondAction returns at once.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class SimpleActionResponseConfigureCallback : ISimpleActionResponseConfigureCallback
    {
        private readonly IUIBuiltinCallback _acknowledgeCallback;
        private readonly IActionHandler _actionHandler;
        private readonly CallHandleContext _context;

        public SimpleActionResponseConfigureCallback(
          ref IUIBuiltinCallback acknowledgeCallback,
          IActionHandler actionHandler,
          CallHandleContext context)
        {
            _acknowledgeCallback = acknowledgeCallback;
            _actionHandler = actionHandler;
            _context = context;
        }

        public IAsyncResult BeginRespondAction(
          SimpleActionConfigureResponse actionResponse,
          AsyncCallback callback,
          object state)
        {
            _actionHandler.LeaveInputRequest(_context);
            _actionHandler.SetAbortType(_context, actionResponse.Abort);
            // No value goes with a simple acknowledgement, so the second argument is null; the
            // flag is false only when Abort is None, and every other abort type gives true.
            _acknowledgeCallback.UserResponse(actionResponse.Abort != AbortTypeEnum.None, null);
            AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
            asyncResult.SetAsCompleted(new Status(null, StatusType.Succeeded, true), null, true);
            return asyncResult;
        }

        /// <summary>
        /// Accepts only results made by BeginRespondAction; any other IAsyncResult fails the cast.
        /// </summary>
        public Status EndRespondAction(IAsyncResult ar) => ((AsyncResult<Status>)ar).EndInvoke();
    }
}
