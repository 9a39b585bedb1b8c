/*
 * Adds one settable flag, IsPrimaryMaster, to the base request, which receives the send specifier
 * and async result passed in.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Common
{
    public class HartHsiRequest : HsiRequestBase
    {
        bool _IsPrimaryMaster;

        public bool IsPrimaryMaster
        {
            get => _IsPrimaryMaster;
            set => _IsPrimaryMaster = value;
        }

        public HartHsiRequest(SendRequestSpecifier sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult) : base(sendSpec, sendRequestAsyncResult)
        {
            // New requests start with the flag false until a caller sets it.
            this.IsPrimaryMaster = false;
        }

    }
}
