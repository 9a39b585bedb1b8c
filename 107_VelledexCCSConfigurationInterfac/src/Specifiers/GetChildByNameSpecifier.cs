/*
 * Carries the inputs for finding a child of a DD item by name within a workspace, plus the call
 * context, and checks the item and the name when built.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using System;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetChildByNameSpecifier : ISpecifier
    {
        public string Name { get; private set; }
        public CallContext Context { get; private set; }
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public GetChildByNameSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, WorkspaceHandle workspaceHandle,
            string name, CallContext context)
        {
            if (ddItemReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));
            // Null or empty names throw, but whitespace-only names pass, and the name is stored
            // unchanged with no trimming or case change.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException(nameof(name));

            // The workspace handle and context are not checked.
            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            Name = name;
            Context = context;
            WorkspaceHandle = workspaceHandle;
        }
    }
}
