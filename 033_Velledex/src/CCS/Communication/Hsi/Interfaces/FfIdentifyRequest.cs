/*
 * Identify request for FF devices; the result factory it hands the base ignores the specifier and
 * builds an IdentifyDeviceResult from null and the status.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public class FfIdentifyRequest : IdentifyRequest
    {
        public FfIdentifyRequest(IdentifyDeviceSpecifier spec, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult) 
            : base(spec, identifyRequestAsyncResult, 
                  (IdentifyDeviceSpecifier, status) => new IdentifyDeviceResult(null, status))
        {
        }
    }
}
