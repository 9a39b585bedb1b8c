using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A strongly typed pause polling request to the CoreClient.
    /// </summary>
    public class PausePollingSpecifier : ISpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PausePollingSpecifier" /> class.
        /// </summary>
        /// <param name="context">The call context.</param>      
        public PausePollingSpecifier(CallContext context)
        {
            // The context is stored as given, with no null check, and it is the only data the
            // request carries, so it names no item or workspace to pause.
            Context = context;
        }

        /// <summary>
        /// Gets the call context. This can be used for tracing requests happening within the CoreClient.
        /// </summary>
        public CallContext Context { get; private set; }
    }
}
