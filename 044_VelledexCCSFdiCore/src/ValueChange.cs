/*
 * Holds one value update: the item reference, its workspace, a dependent-attribute string, the new
 * SourceValue snapshot and the call context. The constructor stores its arguments as given, with
 * no null checks. Private setters keep the properties fixed after construction.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public class ValueChange
    {
        public SourceValue Value { get; private set; }

        public string DependentAttribute { get; private set; }

        public IdedValueItemReferenceIdentifier ReferenceIdentifier { get; private set; }

        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public CallHandleContext Context { get; private set; }

        public ValueChange(IdedValueItemReferenceIdentifier referenceid, WorkspaceHandle workspaceHandle, string dependentAttribute, SourceValue value, CallHandleContext context)
        {
            this.DependentAttribute = dependentAttribute;
            this.Value = value;
            this.ReferenceIdentifier = referenceid;
            this.WorkspaceHandle = workspaceHandle;
            this.Context = context;
        }
    }
}
