using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;

// ReSharper disable CheckNamespace
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// This class shall be used when responding to an SendRequest service
    /// invocation.  It is to be sent to an applicable provider for that
    /// provider to perform the prescribed data transfer.
    /// </summary>
    public class GpeHsiRequest : HsiRequestBase
    {
        /// <summary>
        /// Adds no members; both arguments go unchanged to HsiRequestBase, so this type only marks
        /// a request as a Gateway send request.
        /// </summary>
        public GpeHsiRequest(SendRequestSpecifier sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult) : base(sendSpec, sendRequestAsyncResult)
        {
        }
    }
}
