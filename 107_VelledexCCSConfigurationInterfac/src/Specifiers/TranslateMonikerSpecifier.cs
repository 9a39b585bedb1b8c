/*
 * Names a moniker to translate relative to a parent reference identifier within a workspace,
 * together with the call context. The constructor validates its arguments before assigning
 * anything, so when it throws, no instance is produced.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class TranslateMonikerSpecifier : ISpecifier
    {
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }
        public WorkspaceHandle WorkspaceHandle { get; private set; }
        public string Moniker { get; private set; }
        public CallContext Context { get; private set; }

        public TranslateMonikerSpecifier(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, string moniker, CallContext context)
        {
            // The parent is checked first, so if both the parent and the moniker are invalid, the
            // caller sees only the ArgumentNullException for the parent.
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier", "ParentReferenceIdentifier cannot be null");
            }
            else if (string.IsNullOrEmpty(moniker))
            {
                // Both null and "" are rejected with ArgumentException naming the moniker
                // parameter, while a whitespace-only moniker such as " " passes.
                throw new ArgumentException("Moniker cannot be null or empty.", "moniker");
            }

            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            // The workspace handle and the context are not checked.
            this.WorkspaceHandle = workspaceHandle;
            this.Moniker = moniker;
            this.Context = context;
        }
    }
}
