/*
 * Adapts the generic HSI base to HART. Each send or identify call from the base becomes a HART
 * request object that carries the primary-master flag and is placed on the incoming request queue.
 * The flag is read from configuration in InitializeHsi, so requests queued before that call carry
 * false. Configuration changes are passed to the host comm, which must be an AvengerHartHostComm.
 * Cancel and shutdown do nothing.
 */
using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.Communication.HartInterfaces.AvengerXP;


namespace Velledex.Communication.HartImplementation.AvengerXP
{
    /// <summary>
    /// HART implementation of the HSI
    /// </summary>
    public class AvengerHartHsi : HsiCommBase
    {
        /// <summary>
        /// Cached from configuration by InitializeHsi and copied into every request queued
        /// afterwards; false until then.
        /// </summary>
        private bool _isPrimaryMaster; 

        /// <summary>
        /// Constructor
        /// </summary>
        public AvengerHartHsi(IHsiIncomingRequestQueue incomingQueue, IHsiConfiguration hsiConfig, IHostComm hostComm)
            : base(incomingQueue, hsiConfig, hostComm)
        {
            // These checks run only after the base constructor has already received the same
            // arguments.
            if (incomingQueue == null)
            {
                throw new ArgumentNullException("incomingQueue");
            }

            if (hsiConfig == null)
            {
                throw new ArgumentNullException("hsiConfig");
            }

            if (hostComm == null)
            {
                throw new ArgumentNullException("hostComm");
            }
        }

        protected override void HsiCancelRequest(CancelRequestSpecifier spec, AsyncResult<CancelRequestResult> cancelRequestAsyncResult)
        {
            // Not applicable to HART at this point.
        }

      
        protected override void AddRequestToIncomingQueue(SpecifierBase sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult)
        {
            // The cast assumes the base passes a SendRequestSpecifier; any other specifier type
            // throws InvalidCastException here.
            var request = new Velledex.CCS.Communication.Hsi.Common.HartHsiRequest((SendRequestSpecifier)sendSpec, sendRequestAsyncResult) {IsPrimaryMaster = _isPrimaryMaster};

            IncomingRequestQueue.AddRequest(request);
        }

        protected override void AddRequestToIncomingQueue(IdentifyDeviceSpecifier sendSpec, 
                                                                AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult)
        {
            var request = new HartIdentifyRequest(sendSpec, identifyRequestAsyncResult) {IsPrimaryMaster = _isPrimaryMaster};
            IncomingRequestQueue.AddRequest(request);
        }

        /// <summary>
        /// Raised when the HSI configuration changes; the new configuration in e.Value goes
        /// straight to the host comm.
        /// </summary>
        protected override void OnHsiConfigChange(object sender, EventArgs<IHsiConfiguration> e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Subsequent SEND requests will use the new configuration.
            var hartHostComm = (AvengerHartHostComm)HostComm;
            // UpdateHsiConfig forwards only while the host comm is initialized, so a change before
            // initialization is dropped.
            hartHostComm.UpdateHsiConfig(e.Value);
        }

        protected override void ShutdownHsi()
        {
        }

        /// <summary>
        /// Reads the primary master setting from the HSI configuration.
        /// </summary>
        protected override bool InitializeHsi()
        {
            // A missing IsPrimaryMaster key yields false. Returning true reports successful
            // initialization to the base.
            _isPrimaryMaster = HsiConfig.Get<bool>(AvengerHartHostComm.IsPrimaryMaster, false);

            return true;
        }
    }
}
