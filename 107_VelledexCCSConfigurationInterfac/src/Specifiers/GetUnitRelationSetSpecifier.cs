using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A specifier class used to process the unit relation set.
    /// </summary>
    /// <seealso cref="ISpecifier" />
    /// <remarks>
    /// This specifier is used to process the get unit relation set.
    /// </remarks>
    public class GetUnitRelationSetSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets the parent reference identifier.
        /// </summary>
        /// <value>The parent reference identifier.</value>
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        public CallContext Context { get; private set; }

        /// <summary>
        /// The parent reference must be non-null or this throws ArgumentNullException; the context
        /// is not checked and may be null.
        /// </summary>
        public GetUnitRelationSetSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallContext context)
        {
            // Checked first, so nothing is assigned when the parent reference is missing.
            ParentReferenceIdentifier = parentReferenceIdentifier ?? throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            Context = context;
        }
    }
}
