using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Get Clear Config Change Bit permit service specifier
    /// </summary>
    public class GetClearConfigChangeBitPermitSpecifier
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GetClearConfigChangeBitPermitSpecifier(SystemId systemId)
        {
            // Stored without validation; the permit service decides what an unknown system ID
            // means.
            this.SystemId = systemId;
        }

        /// <summary>
        /// Gets the system ID.
        /// </summary>
        public SystemId SystemId { get; private set; }
    }
}
