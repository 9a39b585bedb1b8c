/*
 * Describes a lookup of a Dd template by its symbol name under a parent reference, within a
 * workspace and carrying the call context. The constructor rejects a missing parent or name, and
 * the private setters keep the result read-only.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetDdTemplateByNameSpecifier : ISpecifier
    {
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        public string TemplateSymbolName { get; private set; }

        public CallContext Context { get; private set; }

        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public GetDdTemplateByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, string templateSymbolName, CallContext context)
        {
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            }

            // Both null and "" are rejected, but a name made only of whitespace, such as " ",
            // passes.
            if (string.IsNullOrEmpty(templateSymbolName))
            {
                // nameof is passed as the message argument of this ArgumentException overload, so
                // ParamName stays unset.
                throw new ArgumentException(nameof(templateSymbolName));
            }

            ParentReferenceIdentifier = parentReferenceIdentifier;
            TemplateSymbolName = templateSymbolName;
            Context = context;
            // The workspace handle and context are not checked and may be null.
            WorkspaceHandle = workspaceHandle;
        }
    }
}
