/*
 * Describes a lookup of a named item under a parent reference within a workspace, together with
 * the call context. The constructor rejects a null parent and a null or empty name before any
 * property is assigned, so a half-built specifier never exists.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetItemByNameSpecifier : ISpecifier
    {
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        public string ItemName { get; private set; }

        public CallContext Context { get; private set; }

        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public GetItemByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, string itemName, CallContext context)
        {
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            }

            // The name check accepts whitespace-only names such as " " and rejects only null and
            // "".
            if (string.IsNullOrEmpty(itemName))
            {
                // The parameter name becomes the exception message, because this constructor
                // overload takes the message as its first argument.
                throw new ArgumentException(nameof(itemName));
            }

            ParentReferenceIdentifier = parentReferenceIdentifier;
            ItemName = itemName;
            Context = context;
            // The workspace handle, like the context, is assigned without any null check.
            WorkspaceHandle = workspaceHandle;
        }
    }
}
