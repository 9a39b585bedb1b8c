/*
 * Identify request for HART devices whose result factory builds an IdentifyDeviceResult from null
 * and the status. It adds a settable IsPrimaryMaster flag, which stays false until set.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public class HartIdentifyRequest : IdentifyRequest
    {
        private bool _isPrimaryMaster;

        public bool IsPrimaryMaster { get => _isPrimaryMaster; set => _isPrimaryMaster = value; }

        public HartIdentifyRequest(IdentifyDeviceSpecifier spec, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult)
            : base(spec, identifyRequestAsyncResult, 
                  (IdentifyDeviceSpecifier, status) => new IdentifyDeviceResult(null, status))
        {
        }
    }
}
