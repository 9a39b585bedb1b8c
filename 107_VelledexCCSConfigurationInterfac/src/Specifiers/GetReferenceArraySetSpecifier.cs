using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A GetReferenceArraySet is an operation performed on the configuration data server that
    /// retrieves all the ReferenceArray's under the parentReferenceIdentifier as objects.
    /// </summary>
    public class GetReferenceArraySetSpecifier : ISpecifier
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
        /// Initializes a new instance of the <see cref="GetReferenceArraySetSpecifier"/> class.
        /// </summary>
        /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">parentReferenceIdentifier</exception>
        public GetReferenceArraySetSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallContext context)
        {
            // Only the parent is required. The context is stored even when it is null.
            if (parentReferenceIdentifier == null)
            {
                throw new System.ArgumentNullException("parentReferenceIdentifier");
            }

            // No workspace handle is taken, unlike the by-name lookup of reference arrays.
            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            this.Context = context;
        }
    }
}
