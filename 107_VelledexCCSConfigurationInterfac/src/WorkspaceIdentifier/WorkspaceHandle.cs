/*
 * Compares workspace handles solely by a private numeric Id, which also drives hashing and
 * ToString; WorkspaceId is carried but ignored in comparison. Both Equals overloads route to the
 * == operator, and != negates it.
 */
using System;

namespace Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier
{
    public class WorkspaceHandle : IEquatable<WorkspaceHandle>
    {
        public WorkspaceHandle(uint id, WorkspaceId workspaceId)
        {
            Id = id;
            WorkspaceId = workspaceId;
        }

        private uint Id { get; set; }

        public WorkspaceId WorkspaceId { get; private set; }

        public bool Equals(WorkspaceHandle workspaceHandle)
        {
            return this == workspaceHandle;
        }

        public override bool Equals(object workspaceHandle)
        {
            return Equals(workspaceHandle as WorkspaceHandle);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static bool operator ==(WorkspaceHandle workspaceHandle1, WorkspaceHandle workspaceHandle2)
        {
            // Casting to object avoids recursing into this operator; if either side is null,
            // object.Equals yields true only when both are. Handles built as (5, a) and (5, b)
            // compare equal.
            if ((object) workspaceHandle1 == null || (object) workspaceHandle2 == null)
            {
                return Equals(workspaceHandle1, workspaceHandle2);
            }

            return workspaceHandle1.Id == workspaceHandle2.Id;
        }

        public static bool operator !=(WorkspaceHandle workspaceHandle1, WorkspaceHandle workspaceHandle2)
        {
            return !(workspaceHandle1 == workspaceHandle2);
        }

        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
