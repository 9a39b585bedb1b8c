/*
 * Holds the inputs for looking up a named block under a parent configuration reference, and checks
 * them when built so that holders can rely on a parent and a non-empty name.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetBlockByNameSpecifier : ISpecifier
    {
        public ConfigurationReferenceIdentifier ParentReferenceIdentifier { get; private set; }
        public string BlockName { get; private set; }
        public CallContext Context { get; private set; }

        public GetBlockByNameSpecifier(ConfigurationReferenceIdentifier parentReferenceIdentifier, string blockName,
            CallContext context)
        {
            if (parentReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            // Rejects both null and an empty string, but a whitespace-only name still passes.
            if (string.IsNullOrEmpty(blockName))
                throw new ArgumentException(nameof(blockName));

            ParentReferenceIdentifier = parentReferenceIdentifier;
            BlockName = blockName;
            Context = context;
        }
    }
}
