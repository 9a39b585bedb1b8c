using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// GetScanDeviceProgress is an operation performed on the configuration data server that 
    /// retrieves an object containing the progress so far on an active scan device.
    /// </summary>
    public class GetScanDeviceProgressSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public CallContext Context { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetScanDeviceProgressSpecifier"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public GetScanDeviceProgressSpecifier(CallContext context)
        {
            // The context is stored without a null check. No scan or device identifier is carried;
            // the request holds only this context.
            this.Context = context;
        }
    }
}
