/*
 * Carries the inputs for finding a child of a DD item by attribute keyword within a workspace,
 * together with the call context, and the values are fixed at construction.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetChildByAttributeKeywordSpecifier : ISpecifier
    {
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }
        public AttributeKeyword AttributeKeyword { get; private set; }
        public CallContext Context { get; private set; }
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public GetChildByAttributeKeywordSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, WorkspaceHandle workspaceHandle,
            AttributeKeyword attributeKeyword, CallContext context)
        {
            // Only the item identifier is required: the workspace handle and context may be null,
            // and the keyword is kept without any check.
            if (ddItemReferenceIdentifier == null)
                throw new ArgumentNullException(nameof(ddItemReferenceIdentifier));

            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            AttributeKeyword = attributeKeyword;
            Context = context;
            WorkspaceHandle = workspaceHandle;
        }
    }
}
