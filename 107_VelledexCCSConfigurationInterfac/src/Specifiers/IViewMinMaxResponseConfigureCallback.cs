using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// The action specifier containing the information that the view min max action requires.
    /// </summary>
    public interface IViewMinMaxResponseConfigureCallback
    {
        /// <summary>
        /// Begins an asynchronous operation to perfrom the view min max action.
        /// </summary>
        /// <param name="actionResponse">View min max action response structure specifying the result of any dialog, and the result of the corresponding action.</param>
        /// <param name="callback"> The callback to invoke notifying that the action is completed.</param>
        /// <param name="state"> The state of this call.</param>
        /// <returns>An asynchronous result</returns>
        IAsyncResult BeginRespondAction(ViewMinMaxConfigureResponse actionResponse,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of RespondAction
        /// </summary>
        /// <returns>Status: bad contexts or success</returns>
        Common.Status.Status EndRespondAction(IAsyncResult ar);
    }
}
