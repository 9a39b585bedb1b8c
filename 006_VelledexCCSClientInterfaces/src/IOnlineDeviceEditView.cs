namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data.SendRequest;
    using Common.Subscription.Interfaces;
    using Communication.Interfaces;
    using Results;
    using Specifiers;
    using System;

    /// <summary>
    /// In PB infomration model these are NON-UID nodes.
    /// </summary>
    /// <seealso cref="Velledex.CCS.Client.Interfaces.IView" />
    /// <seealso cref="Velledex.CCS.Client.Interfaces.IBaseNode" />
    public interface IOnlineDeviceEditView : IView
    {
        /// <summary>
        /// Sends a request to the device and returns the parameter values it reports back.
        /// </summary>
        ResultList<ParameterValuePair> SendRequest(SendRequestPayload sendRequestPayload);

        /// <summary>
        /// Asynchronous form of SendRequest; the result comes from EndSendRequest.
        /// </summary>
        IAsyncResult BeginSendRequest(SendRequestPayload sendRequestPayload, AsyncCallback callback, object state);

        ResultList<ParameterValuePair> EndSendRequest(IAsyncResult ar);

        /// <summary>
        /// Takes and returns communication-layer request and response objects without mapping them
        /// to parameters.
        /// </summary>
        SingleResult<ResponseBase> SendRawRequest(RequestBase request);

        /// <summary>
        /// ExitDirectAccess with a DirectAccessExitSpecifier ends the direct access session this
        /// call starts.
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
        /// Stops the view from polling the device; ResumePolling starts it again.
        /// </summary>
        SingleResult<string> PausePolling();

        SingleResult<string> ResumePolling();
    }
}
