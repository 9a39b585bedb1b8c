/*
 * Pairs a parent reference identifier with a call context as the read-only input of a collection
 * set lookup.
 */
using System;
using Velledex.CCS.Common.Contexts;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetCollectionSetSpecifier : ISpecifier
    {
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }
        public CallContext Context { get; private set; }

        public GetCollectionSetSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallContext context)
        {
            // A null parent throws here, so ParentReferenceIdentifier is never null once the
            // object exists, while Context may still be null.
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            }

            ParentReferenceIdentifier = parentReferenceIdentifier;
            Context = context;
        }
    }
}
