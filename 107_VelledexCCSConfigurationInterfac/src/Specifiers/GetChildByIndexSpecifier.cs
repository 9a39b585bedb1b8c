/*
 * Carries the inputs for picking a child of a DD item by position within a workspace, plus the
 * call context, fixed once constructed.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetChildByIndexSpecifier : ISpecifier
    {
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }
        /// <summary>
        /// Unsigned, so a negative position cannot be passed, but no upper bound is checked here.
        /// </summary>
        public uint Index { get; private set; }
        public CallContext Context { get; private set; }
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public GetChildByIndexSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, WorkspaceHandle workspaceHandle,
            uint index, CallContext context)
        {
            // Only the item identifier is checked, and the workspace handle and context are stored
            // even when null.
            if (ddItemReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));

            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            Index = index;
            Context = context;
            WorkspaceHandle = workspaceHandle;
        }
    }
}
