/*
 * Holds one stored view limit: the value set for ViewMax or ViewMin and the workspace handle given
 * with it, both fixed when the object is created.
 */
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class ViewMinMaxValue
    {
        public WorkspaceHandle WorkspaceHandle { get; private set; }
        public object Value { get; private set; }
        
        public ViewMinMaxValue(WorkspaceHandle workspaceHandle, object value)
        {
            WorkspaceHandle = workspaceHandle;
            Value = value;
        }
    }
}
