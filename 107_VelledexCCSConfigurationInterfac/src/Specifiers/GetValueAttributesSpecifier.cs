using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// The one descriptor here that checks none of its inputs: the item reference, workspace
    /// handle, attribute list and context are all stored even when null.
    /// </summary>
    public class GetValueAttributesSpecifier : ISpecifier
    {
        /// <summary>
        ///     Gets the attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public IEnumerable<ValueAttributeSpecifier> Attributes { get; private set; }

        /// <summary>
        ///     Gets the context.
        /// </summary>
        /// <value>The context.</value>
        public CallContext Context { get; private set; }

        /// <summary>
        ///     Gets the DD item reference identifier.
        /// </summary>
        /// <value>The DD item reference identifier.</value>
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

        /// <summary>
        ///     Gets the WorkspaceHandle.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public GetValueAttributesSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier,
            WorkspaceHandle workspaceHandle, IEnumerable<ValueAttributeSpecifier> valueAttributeSpecifiers,
            CallContext context)
        {
            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            WorkspaceHandle = workspaceHandle;
            // The attribute sequence is kept as passed, not copied or enumerated, so a lazy or
            // later-changed sequence is read only when a consumer enumerates Attributes, and a
            // null one reaches consumers as null.
            Attributes = valueAttributeSpecifiers;
            Context = context;
        }
    }
}
