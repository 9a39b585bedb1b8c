using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Get Clear Config Change Bit permit service result
    /// </summary>
    public class GetClearConfigChangeBitPermitResult
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GetClearConfigChangeBitPermitResult(Velledex.CCS.Common.Status.Status status, bool allowed)
        {
            // Status and Allowed are kept independently, so callers should check Status before
            // trusting Allowed.
            this.Status = status;
            this.Allowed = allowed;
        }

        /// <summary>
        /// Gets the result status.
        /// </summary>
        public Status.Status Status { get; private set; }

        /// <summary>
        /// True if clear configuration change bit is allowed.
        /// </summary>
        public bool Allowed { get; private set; }
    }
}
