/*
 * Bundles the data-item reference, workspace handle and call context needed to fetch a value. The
 * constructor sets all three, and nothing outside the class can change them.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetValueSpecifier : ISpecifier
    {
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

        /// <summary>
        /// Gets the WorkspaceHandle.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public CallContext Context { get; private set; }

        public GetValueSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, WorkspaceHandle workspaceHandle, CallContext context)
        {
            // The reference is the only required input, and a null one throws before any property
            // is set; the workspace handle and context may be null.
            DdItemReferenceIdentifier = ddItemReferenceIdentifier ?? throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));
            WorkspaceHandle = workspaceHandle;
            Context = context;
        }
    }
}
