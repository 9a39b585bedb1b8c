using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Class representing a callback interface for an asynchronous input local response.
    /// This interface is called by the user when a input local response is required.
    /// </summary>
    public interface IInputLocalResponseCallback
    {
        /// <summary>
        /// This method begins an asynchronous operation to send a response to an input local action.
        /// </summary>
        /// <param name="actionResponse">Input local action response code.</param>
        /// <param name="callback">User's callback method when responding is complete.</param>
        /// <param name="state">User's state information, can be null.</param>
        /// <returns>This method returns an IAsyncResult that references the asynchronous request.</returns>
        IAsyncResult BeginRespondAction(InputLocalResponse actionResponse, AsyncCallback callback, object state);

        /// <summary>
        /// This method ends an asynchronous operation to send a response to a 
        /// input local action.
        /// </summary>
        /// <param name="ar">Async result returned earlier</param>
        /// <returns>status of responding to the input local action.</returns>
        Status.Status EndRespondAction(IAsyncResult ar);
    }
}
