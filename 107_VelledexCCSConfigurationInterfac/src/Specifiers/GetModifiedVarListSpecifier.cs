using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A GetModifiedVarList is an operation performed on the configuration data
    /// server that retrieves a list of parameters that are restore points 
    /// and have been modified since the last time.
    /// </summary>
    public class GetModifiedVarListSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public CallContext Context { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetModifiedVarListSpecifier"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public GetModifiedVarListSpecifier(CallContext context)
        {
            // The context is stored without a null check, so a null context is accepted here. This
            // specifier carries no parent, name or workspace, only the caller's context.
            this.Context = context;
        }
    }
}
