using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// GetRefreshRelationSet is an operation performed on the configuration data server that
    /// retrieves all the RefreshRelation objects under the parentReferenceIdentifier
    /// </summary>
    public class GetRefreshRelationSetSpecifier : ISpecifier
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
        /// Initializes a new instance of the <see cref="GetRefreshRelationSetSpecifier"/> class.
        /// </summary>
        /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">parentReferenceIdentifier</exception>
        public GetRefreshRelationSetSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallContext context)
        {
            // Only the parent is required. The context is stored as given, even when it is null.
            if (parentReferenceIdentifier == null)
            {
                throw new System.ArgumentNullException("parentReferenceIdentifier");
            }

            // The properties have private setters, so the parent and context are fixed once the
            // object is built.
            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            this.Context = context;
        }
    }
}
