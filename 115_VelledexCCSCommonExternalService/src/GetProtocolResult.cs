using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Get protocol service result
    /// </summary>
    public class GetProtocolResult
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GetProtocolResult(Velledex.CCS.Common.Status.Status status, IProtocol protocol)
        {
            // As with the device type result, a null protocol is accepted here even on Success, so
            // the producer must honour the documented contract.
            this.Status = status;
            this.Protocol = protocol;
        }

        /// <summary>
        /// Gets the result status.
        /// </summary>
        public Status.Status Status { get; private set; }

        /// <summary>
        /// Gets the protocol.
        /// Must not be <c>null</c> if <see cref="Status"/> is <see cref="DeviceInformationServiceStatusCode.Success"/>.
        /// May be <c>null</c> if <see cref="Status"/> is <see cref="DeviceInformationServiceStatusCode.NoPath"/>.
        /// </summary>
        public IProtocol Protocol { get; private set; }
    }
}
