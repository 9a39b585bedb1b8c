using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Callback interface the application must implement so the selection action can get user response for the incoming options.
    /// </summary>
    public interface ISelectionResponseConfigureCallback
    {
        /// <summary>
        /// Begins an asynchronous operation to the selection action with user choice result.
        /// </summary>
        /// <param name="actionResponse">Selection action response structure specifying the result of user selection, and the result of the corresponding action.</param>
        /// <param name="callback"> The callback to invoke notifying that the action is completed.</param>
        /// <param name="state"> The state of this call.</param>
        /// <returns>An asynchronous result</returns>
        IAsyncResult BeginRespondAction(SelectionConfigureResponse actionResponse,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of RespondAction
        /// </summary>
        /// <returns>Status: bad contexts or success</returns>
        Common.Status.Status EndRespondAction(IAsyncResult ar);
    }
}
