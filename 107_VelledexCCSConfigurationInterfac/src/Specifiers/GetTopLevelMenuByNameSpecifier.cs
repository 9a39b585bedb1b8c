/*
 * Carries the inputs for looking up one top-level menu by name under a parent reference: the
 * parent identifier, a workspace handle, the menu name and a call context. The constructor sets
 * all four, and they are read-only outside the class.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetTopLevelMenuByNameSpecifier : ISpecifier
    {
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        public string TopLevelMenuName { get; private set; }

        public CallContext Context { get; private set; }

        /// <summary>
        /// Gets the WorkspaceHandle.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public GetTopLevelMenuByNameSpecifier(
            ReferenceIdentifier parentReferenceIdentifier,
            WorkspaceHandle workspaceHandle,
            string topLevelMenuName,
            CallContext context)
        {
            // The parent is checked before the name, so a null parent together with an empty name
            // throws ArgumentNullException for the parent.
            ParentReferenceIdentifier = parentReferenceIdentifier ?? throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            if (string.IsNullOrEmpty(topLevelMenuName))
            {
                throw new ArgumentException(nameof(topLevelMenuName));
            }
            TopLevelMenuName = topLevelMenuName;
            // The context and workspace handle are stored unchecked and may be null.
            Context = context;
            WorkspaceHandle = workspaceHandle;
        }
    }
}
