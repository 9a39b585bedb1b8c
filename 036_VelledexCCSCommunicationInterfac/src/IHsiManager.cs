using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Queue-based counterpart of ICommunicationManager. Each method hands the caller's AsyncResult
    /// to the manager, which completes it later.
    /// </summary>
    public interface IHsiManager
    {
        /// <summary>
        /// Queues a Send request from HSI manager.
        /// </summary>
        /// <param name="sendSpec">Send parameters</param>
        /// <param name="sendRequestAsyncResult">AppExchange operation result</param>
        void QueueHsiSendRequest(SpecifierBase sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult);

        /// <summary>
        /// Queues a identify request from HSI manager.
        /// </summary>
        /// <param name="identifySpec">identify Send parameters</param>
        /// <param name="identifyDeviceAsyncResult">AppExchange operation result</param>
        void QueueHsiIdentifyDevice(IdentifyDeviceSpecifier identifySpec, AsyncResult<IdentifyDeviceResult> identifyDeviceAsyncResult);

        /// <summary>
        /// Queues a Cancel request from HSI manager.
        /// </summary>
        /// <param name="specifier">Cancel Spec</param>
        /// <param name="cancelRequestAsyncResult">AppExchange operation result</param>
        void QueueHsiCancelRequest(CancelRequestSpecifier specifier, AsyncResult<CancelRequestResult> cancelRequestAsyncResult);

        /// <summary>
        /// HostConnectionEvent handler.
        /// </summary>
        event Action<string, bool> HostConnectionEvent;
    }
}
