/*
 * Wraps an HSI request so the work queue can cancel it: Cancel completes the request with an
 * Aborted error status and a null result.
 */
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;


namespace Velledex.CCS.Hsi.Async
{
    public class HsiQueueRequest : ICancellable
    {
        public HsiQueueRequest(HsiRequestBase request)
        {
            Request = request;
        }

        public HsiRequestBase Request { get; set; }

        /// <summary>
        /// Request must actually be an HsiRequestBase&lt;SendRequestSpecifier,
        /// SendRequestResult&gt;, otherwise the cast throws InvalidCastException.
        /// </summary>
        public void Cancel()
        {
            ((HsiRequestBase<SendRequestSpecifier, SendRequestResult>)Request).SetAsCompleted(new Common.Status.Status(Common.Status.StatusCodes.CommonStatus.Aborted, Common.Status.StatusType.Error, false), null);
        }
    }
}
