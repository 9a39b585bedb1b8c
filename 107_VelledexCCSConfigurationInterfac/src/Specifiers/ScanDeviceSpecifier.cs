using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A strongly typed Scan Device Request to the CoreClient.
    /// </summary>
    public class ScanDeviceSpecifier : ISpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScanDeviceSpecifier" /> class.
        /// </summary>
        /// <param name="systemId">The system ID.</param>
        /// <param name="context">The call context.</param>
        public ScanDeviceSpecifier(SystemId systemId, CallContext context)
        {
            // The two values are stored in the reverse order of the parameters; they are
            // independent, so the order has no effect, and neither value is checked for null.
            Context = context;
            SystemId = systemId;
        }

        /// <summary>
        /// Gets the system ID.
        /// </summary>
        public SystemId SystemId { get; private set; }

        /// <summary>
        /// Gets the call context. This can be used for tracing requests happening within the CoreClient.
        /// </summary>
        public CallContext Context { get; private set; }
    }
}
