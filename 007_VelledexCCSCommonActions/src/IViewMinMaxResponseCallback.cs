using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Class representing a callback interface for an asynchronous View Min Max Response.
    /// This interface is called by the user when a View Min Max response is required.
    /// </summary>
    public interface IViewMinMaxResponseCallback
    {
        /// <summary>
        /// This method begins an asynchronous operation to send a response to a View Min Max action.
        /// </summary>
        /// <param name="actionResponse">View Min Max action response code.</param>
        /// <param name="callback">User's callback method when responding is complete.</param>
        /// <param name="state">User's state information, can be null.</param>
        /// <returns>This method returns an IAsyncResult that references the asynchronous request.</returns>
        IAsyncResult BeginRespondAction(ViewMinMaxResponse actionResponse, AsyncCallback callback, object state);

        /// <summary>
        /// This method ends an asynchronous operation to send a response to a 
        /// view min max action.
        /// </summary>
        /// <param name="ar">Async result returned earlier.</param>
        /// <returns>Status of responding to the view min max action.</returns>
        Status.Status EndRespondAction(IAsyncResult ar);
    }
}
