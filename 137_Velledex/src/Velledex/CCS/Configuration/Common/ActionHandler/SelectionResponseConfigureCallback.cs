/*
 * Relays a user's choice from a selection prompt back to the waiting built-in. It ends the pending
 * input request, records the abort type for the call context, then gives the acknowledge callback
 * the abort flag and the selected index. It returns an async result already completed as
 * succeeded, so EndRespondAction never blocks.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class SelectionResponseConfigureCallback : ISelectionResponseConfigureCallback
    {
        private readonly IUIBuiltinCallback _selectionCallback;
        private readonly IActionHandler _actionHandler;
        private readonly CallHandleContext _context;

        public SelectionResponseConfigureCallback(ref IUIBuiltinCallback selectionCallback, IActionHandler actionHandler, CallHandleContext context)
        {
            _selectionCallback = selectionCallback;
            _actionHandler = actionHandler;
            _context = context;
        }

        public IAsyncResult BeginRespondAction(
          SelectionConfigureResponse actionResponse,
          AsyncCallback callback,
          object state)
        {
            _actionHandler.LeaveInputRequest(_context);
            // The abort type is stored on the handler for this context before UserResponse is
            // called.
            _actionHandler.SetAbortType(_context, actionResponse.Abort);
            // Any abort type other than None counts as an abort, and the index is passed along
            // even then.
            _selectionCallback.UserResponse(actionResponse.Abort != AbortTypeEnum.None, actionResponse.Index);
            AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
            asyncResult.SetAsCompleted(new Status(null, StatusType.Succeeded, true), null, true);
            return asyncResult;
        }

        /// <summary>
        /// The cast means only results from BeginRespondAction are accepted; anything else throws
        /// InvalidCastException.
        /// </summary>
        public Status EndRespondAction(IAsyncResult ar) => ((AsyncResult<Status>)ar).EndInvoke();
    }
}
