/*
 * Identify request with no protocol-specific data; its result factory ignores the specifier and
 * returns an IdentifyDeviceResult built from null and the status.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public class NoProtocolIdentifyRequest : IdentifyRequest
    {
        public NoProtocolIdentifyRequest(IdentifyDeviceSpecifier spec, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult)
            : base(spec, identifyRequestAsyncResult,
                  (IdentifyDeviceSpecifier, status) => new IdentifyDeviceResult(null, status))
        {
        }
    }
}
