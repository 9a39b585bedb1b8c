/*
 * Holds the parent configuration reference and call context for fetching a parent's set of blocks,
 * and requires the parent when built.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetBlockSetSpecifier : ISpecifier
    {
        public ConfigurationReferenceIdentifier ParentReferenceIdentifier { get; private set; }
        public CallContext Context { get; private set; }

        public GetBlockSetSpecifier(ConfigurationReferenceIdentifier parenReferenceIdentifier, CallContext context)
        {
            // Only the parent is checked, and a null context is stored as it is.
            if (parenReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(parenReferenceIdentifier));

            ParentReferenceIdentifier = parenReferenceIdentifier;
            Context = context;
        }
    }
}
