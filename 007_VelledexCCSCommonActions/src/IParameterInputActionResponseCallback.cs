using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Class representing a callback interface for an asynchronous Parameter Input Action response.
    /// This interface is called by the user when a view parameter input action is required.
    /// </summary>
    public interface IParameterInputActionResponseCallback
    {
        /// <summary>
        /// This method begins an asynchronous operation to send a response to a Parameter Input action.
        /// </summary>
        /// <param name="actionResponse">Parameter Input action response code.</param>
        /// <param name="callback">User's callback method when responding is complete.</param>
        /// <param name="state">User's state information, can be null.</param>
        /// <returns>This method returns an IAsyncResult that references the asynchronous request.</returns>
        IAsyncResult BeginRespondAction(ParameterInputActionResponse actionResponse, AsyncCallback callback, object state);

        /// <summary>
        /// This method ends an asynchronous operation to send a response for a 
        /// parameter input action.
        /// </summary>
        /// <param name="ar">Async result returned earlier.</param>
        /// <returns>Status of responding to the parameter input action.</returns>
        Status.Status EndRespondAction(IAsyncResult ar);
    }
}
