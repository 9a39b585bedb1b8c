namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data.SendRequest;
    using Communication.Interfaces;
    using Results;
    using Specifiers;
    using System;

    //In PB infomration model these are NON-UID nodes.
    public interface IOnlineDeviceView : IView
    {
        /// <summary>
        /// Has the same members as IOnlineDeviceEditView, but this view is not an edit view.
        /// </summary>
        ResultList<ParameterValuePair> SendRequest(SendRequestPayload sendRequestPayload);

        IAsyncResult BeginSendRequest(SendRequestPayload sendRequestPayload, AsyncCallback callback, object state);

        ResultList<ParameterValuePair> EndSendRequest(IAsyncResult ar);

        /// <summary>
        /// The request and response types come straight from the communication layer.
        /// </summary>
        SingleResult<ResponseBase> SendRawRequest(RequestBase request);

        /// <summary>
        /// A session opened here is ended with ExitDirectAccess.
        /// </summary>
        SingleResult<string> EnterDirectAccess();

        /// <summary>
        /// Exits the direct access.
        /// </summary>
        /// <param name="exitDirectAccessSpecifier">The exit direct access specifier.</param>
        /// <returns>SingleResult string.</returns>
        SingleResult<string> ExitDirectAccess(DirectAccessExitSpecifier exitDirectAccessSpecifier);

        /// <summary>
        /// Transfers the specified transfer data.
        /// </summary>
        /// <param name="transferData">The transfer data.</param>
        /// <returns>SingleResult string.</returns>
        SingleResult<string> Transfer(string transferData);

        /// <summary>
        /// Polling stays paused until ResumePolling is called.
        /// </summary>
        SingleResult<string> PausePolling();

        SingleResult<string> ResumePolling();
    }
}
