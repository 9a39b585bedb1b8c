using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Class representing a callback interface for an asynchronous Selection Response.
    /// This interface is called by the user when a selection response is required.
    /// </summary>
    public interface ISelectionResponseCallback
    {
        /// <summary>
        /// This method begins an asynchronous operation to send a response to a Selection Action.
        /// </summary>
        /// <param name="actionResponse">Selection action response code.</param>
        /// <param name="callback">User's callback method when responding is complete.</param>
        /// <param name="state">User's state information, can be null.</param>
        /// <returns>This method returns an IAsyncResult that references the asynchronous request.</returns>
        IAsyncResult BeginRespondAction(SelectionResponse actionResponse, AsyncCallback callback, object state);

        /// <summary>
        /// This method ends an asynchronous operation to send a response to a selection action.
        /// </summary>
        /// <param name="ar">Async result returned earlier.</param>
        /// <returns>status of responding to the selection action.</returns>
        Status.Status EndRespondAction(IAsyncResult ar);
    }
}
