using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Asynchronous entry point for sending, identifying and cancelling, using the Begin/End
    /// pattern. Each End call must receive the IAsyncResult returned by the matching Begin call.
    /// </summary>
    public interface ICommunicationManager
    {
        /// <summary>
        /// Begins sending a request to a given device.
        /// </summary>
        /// <param name="sendSpec">Specifies parameters for call, including device and request.</param>
        /// <param name="callback">Delegate to a method that will be called when the operation is complete.</param>
        /// <param name="state">Optional client object.</param>
        /// <returns>IAsyncResult</returns>
        IAsyncResult BeginSendRequest(Velledex.CCS.Communication.Interfaces.SpecifierBase sendSpec, AsyncCallback callback, object state);

        /// <summary>
        ///  Waits for the pending asynchronous operation to complete, and gets the Send Request Result.
        /// </summary>
        /// <param name="asyncResult">AsyncResult</param>
        /// <returns>Status</returns>
        Velledex.CCS.Communication.Interfaces.SendRequestResult EndSendRequest(IAsyncResult asyncResult);

        /// <summary>
        /// Begins sending a  Request to a given device.
        /// </summary>
        /// <param name="identifyDeviceSpecifier">Specifies parameters for call, including device.</param>
        /// <param name="callback">Delegate to a method that will be called when the operation is complete.</param>
        /// <param name="state">Optional client object.</param>
        /// <returns>IAsyncResult</returns>
        IAsyncResult BeginIdentifyDevice(Velledex.CCS.Communication.Interfaces.IdentifyDeviceSpecifier identifyDeviceSpecifier, AsyncCallback callback, object state);

        /// <summary>
        ///  Waits for the pending asynchronous operation to complete, and gets the identify device result.
        /// </summary>
        /// <param name="asyncResult">AsyncResult</param>
        /// <returns>Status</returns>
        Velledex.CCS.Communication.Interfaces.IdentifyDeviceResult EndIdentifyDevice(IAsyncResult asyncResult);

        /// <summary>
        /// Starts a processing for Cancel Request function.
        /// </summary>
        /// <param name="specifier">Indicate which request can cancel</param>
        /// <param name="callback">Delegate to a method that will be called when the operation is complete.</param>
        /// <param name="state">Optional client object.</param>
        /// <returns>IAsyncResult</returns>
        IAsyncResult BeginCancelRequest(Velledex.CCS.Communication.Interfaces.CancelRequestSpecifier specifier, AsyncCallback callback, object state);

        /// <summary>
        ///  Waits for the pending asynchronous operation to complete, and gets the cancel request result.
        /// </summary>
        /// <param name="asyncResult">AsyncResult</param>
        /// <returns>Status</returns>
        Velledex.CCS.Communication.Interfaces.CancelRequestResult EndCancelRequest(IAsyncResult asyncResult);

        /// <summary>
        /// HostConnectionEvent handler.
        /// </summary>
        event Action<string, bool> HostConnectionEvent;
    }
}
