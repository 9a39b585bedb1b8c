/*
 * Holds the parent reference and call context for fetching the top-level menu under that parent,
 * both fixed by the constructor.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetTopLevelMenuSpecifier : ISpecifier
    {
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        public CallContext Context { get; private set; }

        public GetTopLevelMenuSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallContext context)
        {
            ParentReferenceIdentifier = parentReferenceIdentifier ?? throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            // Only the parent is required; a null context is stored as given.
            Context = context;
        }
    }
}
