/*
 * Packs the inputs of an attribute request on a DD item into one ISpecifier value: the item
 * identifier, the workspace handle, the wanted attribute specifiers and the call context, all
 * fixed once it is built.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetAttributesSpecifier : ISpecifier
    {
        public IEnumerable<AttributeSpecifier> Attributes { get; private set; }
        public CallContext Context { get; private set; }
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public GetAttributesSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, WorkspaceHandle workspaceHandle,
            IEnumerable<AttributeSpecifier> attributeSpecifiers, CallContext context)
        {
            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            WorkspaceHandle = workspaceHandle;
            // Stored by reference without a null check, so later changes to the passed collection
            // show through Attributes.
            Attributes = attributeSpecifiers;
            Context = context;
        }
    }
}
