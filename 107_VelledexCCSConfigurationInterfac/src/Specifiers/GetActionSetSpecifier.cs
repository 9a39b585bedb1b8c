/*
 * Pairs a required parent reference identifier with a CallContext as an immutable ISpecifier.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetActionSetSpecifier : ISpecifier
    {
        public GetActionSetSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallContext context)
        {
            // Only the parent is validated, and it is checked before any assignment; a null
            // context is accepted and stored as is.
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }
            ParentReferenceIdentifier = parentReferenceIdentifier;
            Context = context;
        }

        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        public CallContext Context { get; private set; }
    }
}
