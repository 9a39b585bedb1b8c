/*
 * FfHsiRequest adds no members; it passes the send specifier and the async result for the send
 * straight to HsiRequestBase.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;

namespace FFHsiInterface.Hsi.Common {
    /// <summary>
    ///  Class wraps the application data.
    /// </summary>
    public class FfHsiRequest : HsiRequestBase {
        public FfHsiRequest(SendRequestSpecifier sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult) : base(sendSpec, sendRequestAsyncResult) { }
    }
}
