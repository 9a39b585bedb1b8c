using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A specifier class used to process the write-as-one set.
    /// </summary>
    /// <seealso cref="ISpecifier" />
    /// <remarks>
    /// This specifier is used to process the get write-as-one set.
    /// </remarks>
    public class GetWriteAsOneSetSpecifier : ISpecifier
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
        /// Only the parent reference is required; a null context is accepted and passed on as is.
        /// </summary>
        public GetWriteAsOneSetSpecifier(
            ReferenceIdentifier parentReferenceIdentifier,
            CallContext context)
        {
            // Throws ArgumentNullException for a missing parent, so ParentReferenceIdentifier is
            // never null on a built instance.
            ParentReferenceIdentifier = parentReferenceIdentifier ?? throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            Context = context;
        }
    }
}
