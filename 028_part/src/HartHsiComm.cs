using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;

public sealed class HartHsiComm : HsiCommBase, IHartComm, IHsiComm
{
    /// <summary>
    /// Set only by InitializeHsi and copied onto every queued request, so requests queued before
    /// initialization are marked secondary.
    /// </summary>
    private bool m_PrimaryMaster;

    public HartHsiComm(IHsiIncomingRequestQueue incomingReqQ, IHsiConfiguration hsiCfg, IHostComm hostComm) : base(incomingReqQ, hsiCfg, hostComm)
    {

    }

    protected override void HsiCancelRequest(CancelRequestSpecifier cancelSpec, AsyncResult<CancelRequestResult> cancelRequestAsyncResult)
    {
        // We do not have a provision to cancel an existing request in this HSI
        throw new System.NotImplementedException();
    }

    protected override void AddRequestToIncomingQueue(SpecifierBase sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult)
    {
        HartHsiRequest req = new HartHsiRequest((SendRequestSpecifier)sendSpec, sendRequestAsyncResult);
        // The master flag is fixed per request when it is queued and is not changed afterwards.
        req.IsPrimaryMaster = m_PrimaryMaster;

        IncomingRequestQueue.AddRequest(req);
    }

    protected override void AddRequestToIncomingQueue(IdentifyDeviceSpecifier spec, AsyncResult<IdentifyDeviceResult> asyncResult)
    {
        HartIdentifyRequest req = new HartIdentifyRequest(spec, asyncResult);
        req.IsPrimaryMaster = m_PrimaryMaster;

        IncomingRequestQueue.AddRequest(req);
    }

    /// <summary>
    /// Initialize the HSI.
    /// </summary>
    /// <returns>A result stating the success or failure of the initialization.</returns>
    protected override bool InitializeHsi()
    {
        // Only a MasterType of exactly 128 selects primary master; any other value, including 0,
        // selects secondary. When the key is absent the default of 128 makes this HSI primary.
        switch (HsiConfig.Get<ushort>("MasterType", (ushort)MasterType.Primary))
        {
            case (ushort)MasterType.Primary:
                m_PrimaryMaster = true;
                break;
            default:
                m_PrimaryMaster = false;
                break;
        }

        // Initialization always succeeds, even for unrecognized MasterType values.
        return true;
    }

    protected override void OnHsiConfigChange(object sender, EventArgs<IHsiConfiguration> e)
    {
        // No configuration changes are applied to this HSI
    }

    protected override void ShutdownHsi()
    {
        // No HSI specific shutdown activities
    }
}
