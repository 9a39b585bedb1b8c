/*
 * Binds the generic request base to send requests; its result factory builds a SendRequestResult
 * from the specifier's Device, the status and null.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public abstract class HsiRequestBase : HsiRequestBase<SendRequestSpecifier, SendRequestResult>
    {
        protected HsiRequestBase(SendRequestSpecifier sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult) 
            : base(sendSpec, sendRequestAsyncResult, (sendSpecifier, status) => new SendRequestResult(sendSpecifier.Device, status, null))
        {
        }
    }
}
