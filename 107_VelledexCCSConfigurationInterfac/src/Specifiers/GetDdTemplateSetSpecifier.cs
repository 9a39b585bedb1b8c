/*
 * Pairs a required parent reference identifier with a call context as the read-only input of a Dd
 * template set lookup.
 */
using System;
using Velledex.CCS.Common.Contexts;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetDdTemplateSetSpecifier : ISpecifier
    {
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }
        public CallContext Context { get; private set; }

        /// <summary>
        /// The parent must not be null. The context is kept as passed, including null.
        /// </summary>
        public GetDdTemplateSetSpecifier(ReferenceIdentifier parentReferenceIdentifier, CallContext context)
        {
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            }

            ParentReferenceIdentifier = parentReferenceIdentifier;
            Context = context;
        }
    }
}
