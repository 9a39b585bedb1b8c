using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Class representing a callback interface for an asynchronous Simple Action Response
    /// called by the user when a Simple Action response is required
    /// </summary>
    public interface ISimpleActionResponseCallback
    {
        /// <summary>
        /// This method begins an asynchronous operation to send a response to a Simple Action.
        /// </summary>
        /// <param name="actionResponse">Simple Action response code.</param>
        /// <param name="callback">User's callback method when responding is complete.</param>
        /// <param name="state">User's state information, can be null.</param>
        /// <returns>This method returns an IAsyncResult that references the asynchronous request.</returns>
        IAsyncResult BeginRespondAction(SimpleActionResponse actionResponse, AsyncCallback callback, object state);

        /// <summary>
        /// This method ends an asynchronous operation to send a response to a simple action.
        /// </summary>
        /// <param name="ar">Async result returned earlier.</param>
        /// <returns>Status of responding to the every simple action.</returns>
        Status.Status EndRespondAction(IAsyncResult ar);
    }
}
