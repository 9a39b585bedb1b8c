using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A strongly typed Invalidate Parameter Cache Request to the CoreClient.
    /// </summary>
    public class InvalidateParameterCacheSpecifier : ISpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidateParameterCacheSpecifier" /> class.
        /// </summary>
        /// <param name="context">The call context.</param>
        public InvalidateParameterCacheSpecifier(CallContext context)
        {
            // The context is stored as given, with no null check, and it is the only data this
            // request carries, so the request names no item or workspace and applies to the cache
            // as a whole.
            Context = context;
        }

        /// <summary>
        /// Gets the call context. This can be used for tracing requests happening within the CoreClient.
        /// </summary>
        public CallContext Context { get; private set; }
    }
}
