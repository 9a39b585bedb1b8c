/*
 * Adapts the shared HSI communication base to a Foundation Fieldbus back end. Startup succeeds
 * only when Cfg770.Is770ServerRunning reports true. Identify and send calls are wrapped in
 * Fieldbus-specific request objects and placed on the incoming request queue supplied through the
 * constructor. Shutdown disposes the Fieldbus instance.
 */
using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.FoundationFieldbus;
using Communication = Velledex.CCS.Communication;

public class HsiComm : HsiCommBase
{
    //===============================
    // Construction/Initialization
    //===============================

    public HsiComm(IHsiIncomingRequestQueue incomingRequestQueue, IHsiConfiguration hsiConfiguration, IHostComm hostComm)
        : base(incomingRequestQueue, hsiConfiguration, hostComm)
    {
    }

    protected override bool InitializeHsi()
    {
        // The initialization result is exactly this check's result; no other setup is done here.
        return Cfg770.Is770ServerRunning();
    }

    //===============================
    // Impl of Protected Abstract Methods
    //===============================

    protected override void HsiCancelRequest(Communication.Interfaces.CancelRequestSpecifier cancelSpec, AsyncResult<Communication.Interfaces.CancelRequestResult> cancelRequestAsyncResult)
    {
        throw new NotImplementedException();
    }

    protected override void AddRequestToIncomingQueue(Communication.Interfaces.IdentifyDeviceSpecifier identifyDeviceSpecifier, AsyncResult<Communication.Interfaces.IdentifyDeviceResult> identifyRequestAsyncResult)
    {
        FfIdentifyRequest request = new FfIdentifyRequest(identifyDeviceSpecifier, identifyRequestAsyncResult);
        // The explicit cast fixes which AddRequest overload is bound at compile time.
        IncomingRequestQueue.AddRequest((IdentifyRequest)request);
    }

    protected override void AddRequestToIncomingQueue(Communication.Interfaces.SpecifierBase sendSpec, AsyncResult<Communication.Interfaces.SendRequestResult> sendRequestAsyncResult)
    {
        // sendSpec arrives typed as SpecifierBase; any instance that is not a SendRequestSpecifier
        // throws InvalidCastException here, before anything is queued.
        FfHsiRequest request = new FfHsiRequest((Communication.Interfaces.SendRequestSpecifier)sendSpec, sendRequestAsyncResult);
        IncomingRequestQueue.AddRequest((HsiRequestBase)request);
    }

    protected override void OnHsiConfigChange(object sender, EventArgs<IHsiConfiguration> e)
    {
    }

    protected override void ShutdownHsi()
    {
        // Releases the instance reached through Fieldbus.Instance when the HSI shuts down.
        Fieldbus.Instance.Dispose();
    }
}
