/*
 * Packs a parent configuration reference identifier, a workspace handle and a call context into a
 * read-only input for a critical parameters query.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class GetCriticalParametersSpecifier : ISpecifier
    {
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public CallContext Context { get; private set; }

        public ReferenceIdentifier.ConfigurationReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        /// <summary>
        /// Unlike most of the other specifiers, this constructor checks nothing. A null parent
        /// identifier, handle or context is stored unchanged.
        /// </summary>
        public GetCriticalParametersSpecifier(ReferenceIdentifier.ConfigurationReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, CallContext context)
        {
            ParentReferenceIdentifier = parentReferenceIdentifier;
            WorkspaceHandle = workspaceHandle;
            Context = context;
        }
    }
}
