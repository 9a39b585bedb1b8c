/*
 * Contract for an HSI communication object that is initialized and shut down, queues send and
 * identify requests reported through the given AsyncResult, handles cancel requests, and raises a
 * connection event.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Interfaces;
using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public interface IHsiComm
    {
        void QueueSendRequest(SpecifierBase sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult);
        void QueueIdentifyRequest(IdentifyDeviceSpecifier identifyDeviceSpecifier, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult);
        void Shutdown();
        void Initialize();
        bool Initialized { get; }
        void CancelRequest(CancelRequestSpecifier spec, AsyncResult<CancelRequestResult> cancelRequestAsyncResult);

        event Action<string, bool> HostConnectionEvent;
    }
}
