using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A GetParameterSet is an operation performed on the configuration data server that
    /// retrieves a set of parameter value objects (and ddItem reference identifers) for a 
    /// parameter set.
    /// </summary>
    public class GetParameterSetSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets or sets the parent reference identifier.
        /// </summary>
        /// <value>The parent reference identifier.</value>
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public CallContext Context { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetParameterSetSpecifier"/> class.
        /// </summary>
        /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">parentReferenceIdentifier</exception>
        public GetParameterSetSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallContext context)
        {
            // This is the only validation. The context is stored even when it is null.
            if (parentReferenceIdentifier == null)
            {
                throw new System.ArgumentNullException("parentReferenceIdentifier");
            }

            // Unlike the by-name specifiers, this one has no workspace handle and no name, only
            // the parent and the context.
            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            this.Context = context;
        }
    }
}
