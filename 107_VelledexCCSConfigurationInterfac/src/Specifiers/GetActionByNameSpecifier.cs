/*
 * Describes a lookup of an action by symbol name under a parent reference identifier, together
 * with a WorkspaceHandle and a CallContext, as an immutable ISpecifier. The constructor validates
 * before assigning anything, so every created instance has a non-null parent and a non-empty
 * symbol name.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetActionByNameSpecifier : ISpecifier
    {
        public GetActionByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, string actionSymbolName, CallContext context)
        {
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }
            // A null or empty name throws ArgumentException; workspaceHandle and context are not
            // checked and may be stored as null.
            if (string.IsNullOrEmpty(actionSymbolName))
            {
                throw new ArgumentException("actionSymbolName");
            }
            ParentReferenceIdentifier = parentReferenceIdentifier;
            ActionSymbolName = actionSymbolName;
            Context = context;
            WorkspaceHandle = workspaceHandle;
        }

        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        public string ActionSymbolName { get; private set; }

        public CallContext Context { get; private set; }

        public WorkspaceHandle WorkspaceHandle { get; private set; }
    }
}
