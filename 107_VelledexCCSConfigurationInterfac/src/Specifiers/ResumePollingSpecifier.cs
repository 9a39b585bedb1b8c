using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A strongly typed resume polling Request to the CoreClient.
    /// </summary>
    public class ResumePollingSpecifier : ISpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResumePollingSpecifier" /> class.
        /// </summary>
        /// <param name="context">The call context.</param>      
        public ResumePollingSpecifier(CallContext context)
        {
            // As with the pause request, only the context is stored, with no null check, so the
            // request names no item or workspace to resume.
            Context = context;
        }

        /// <summary>
        /// Gets the call context. This can be used for tracing requests happening within the CoreClient.
        /// </summary>
        public CallContext Context { get; private set; }
    }
}
