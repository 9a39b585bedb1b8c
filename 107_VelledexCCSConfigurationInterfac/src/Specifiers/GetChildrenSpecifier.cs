/*
 * Carries the inputs for a request about the children of a Dd item: the item's identifier, a
 * workspace handle and the call context. All setters are private, so the values are fixed once the
 * constructor has run.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetChildrenSpecifier : ISpecifier
    {
        public ReferenceIdentifier.DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public CallContext Context { get; private set; }

        public GetChildrenSpecifier(ReferenceIdentifier.DdItemReferenceIdentifier ddItemReferenceIdentifier, WorkspaceHandle workspaceHandle, CallContext context)
        {
            // Only the item identifier is checked. A null workspace handle or context is stored
            // exactly as given.
            if (ddItemReferenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));
            }

            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            WorkspaceHandle = workspaceHandle;
            Context = context;
        }
    }
}
