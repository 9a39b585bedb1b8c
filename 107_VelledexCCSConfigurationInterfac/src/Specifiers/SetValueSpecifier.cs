/*
 * Bundles the arguments of a write request: the item to write, the value, the workspace handle
 * identifying the call and the call context. The constructor checks the value, then stores
 * everything in properties with private setters, so the specifier cannot be changed from outside
 * once built.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class SetValueSpecifier : ISpecifier
    {
        /// <summary>
        /// Workspace handle to identify setValue call
        /// </summary>
        public WorkspaceHandle WorkspaceHandle { get; private set; }
        /// <summary>
        /// CallContext
        /// </summary>
        public CallContext Context { get; private set; }
        /// <summary>
        /// Value to write
        /// </summary>
        public object Value { get; private set; }
        /// <summary>
        /// Reference ID to item
        /// </summary>
        public DdItemReferenceIdentifier ReferenceIdentifier { get; private set; }

        /// <summary>
        /// Ctor
        /// </summary>
        public SetValueSpecifier(DdItemReferenceIdentifier referenceIdentifier, object value, WorkspaceHandle workspaceHandle,
                                    CallContext context)
        {
            // A null value is rejected with ArgumentNullException before any property is set; the
            // reference identifier, handle and context are stored as given.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Value = value;
            ReferenceIdentifier = referenceIdentifier;
            WorkspaceHandle = workspaceHandle;
            Context = context;
        }
    }
}
