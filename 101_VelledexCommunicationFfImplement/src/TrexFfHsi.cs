using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CdbServices.FfLib.Interfaces;

namespace Velledex.Communication.Ff.Implementation
{
    public class TrexFfHsi : HsiCommBase
    {
        public TrexFfHsi(IHsiIncomingRequestQueue incomingQueue, IHsiConfiguration hsiConfig, IHostComm hostComm)
            : base(incomingQueue, hsiConfig, hostComm)
        {
        }

        #region HsiCommBase methods

        /// <summary>
        /// Cancel requests are accepted but ignored, so cancelRequestAsyncResult is never completed
        /// by this class and an already queued request still runs.
        /// </summary>
        protected override void HsiCancelRequest(CancelRequestSpecifier spec, AsyncResult<CancelRequestResult> cancelRequestAsyncResult)
        {
        }

        /// <summary>
        /// This method adds a FF request into the Incomming queue.
        /// </summary>
        /// <param name="sendSpec">An instance of SendCommandSpecifier with appropriate details about the command.</param>
        /// <param name="sendRequestAsyncResult">An instance of AsyncResult to store the result of sending the Request.
        /// This parameter should not be null.</param>
        protected override void AddRequestToIncomingQueue(SpecifierBase sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult)
        {
            // The cast assumes the base only routes SendRequestSpecifier here; any other
            // SpecifierBase throws InvalidCastException before anything is queued.
            FfHsiRequest request = new FfHsiRequest((SendRequestSpecifier)sendSpec, sendRequestAsyncResult);
            // Queuing is the only work done here; the result is completed later by whichever
            // background worker services the request, not by this call.
            IncomingRequestQueue.AddRequest(request);

            //Newly created request may or may not be immediately serviced by background threads hence must not process the request here.
        }

        /// <summary>
        /// This method adds an Identify request into the Incomming queue.
        /// </summary>
        /// <param name="sendSpec">An instance of SendCommandSpecifier with appropriate details about the command.</param>
        /// <param name="identifyRequestAsyncResult">An instance of the AsyncResult to store the result of Identify Request.
        /// This parameter should not be null.</param>
        protected override void AddRequestToIncomingQueue(IdentifyDeviceSpecifier sendSpec, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult)
        {
            FfIdentifyRequest request = new FfIdentifyRequest(sendSpec, identifyRequestAsyncResult);
            IncomingRequestQueue.AddRequest(request);

            //Newly created request may or may not be immediately serviced by background threads hence must not process the request here.
        }

        #endregion

        #region Virtual Method Implementation

        /// <summary>
        /// Configuration changes have no effect on this implementation; requests already queued
        /// keep the settings they were created with.
        /// </summary>
        protected override void OnHsiConfigChange(object sender, CCS.Communication.Hsi.Interfaces.EventArgs<IHsiConfiguration> e)
        {
        }

        /// <summary>
        /// Nothing is released on shutdown; requests left in the incoming queue are not drained or
        /// cancelled here.
        /// </summary>
        protected override void ShutdownHsi()
        {
        }

        /// <summary>
        /// Start-up needs no setup here, so it always reports success.
        /// </summary>
        protected override bool InitializeHsi()
        {
            return true;
        }
        #endregion
    }
}
