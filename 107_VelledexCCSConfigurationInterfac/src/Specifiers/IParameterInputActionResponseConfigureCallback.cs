using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// The action specifier containing the information that the input parameter action requires.
    /// </summary>
    public interface IParameterInputActionResponseConfigureCallback
    {
        /// <summary>
        /// Begins an asynchronous operation to the input parameter action with user input result.
        /// </summary>
        /// <param name="actionResponse">Parameter input action response structure specifying the result of user response, and the result of the corresponding action.</param>
        /// <param name="callback"> The callback to invoke notifying that the action is completed.</param>
        /// <param name="state"> The state of this call.</param>
        /// <returns>An asynchronous result</returns>
        IAsyncResult BeginRespondAction(
            ParameterInputActionConfigureResponse actionResponse,
            AsyncCallback callback,
            object state);

        /// <summary>
        /// Completes a pending asynchronous invocation of RespondAction
        /// </summary>
        /// <returns>Status: bad contexts or success</returns>
        Common.Status.Status EndRespondAction(IAsyncResult ar);
    }
}
