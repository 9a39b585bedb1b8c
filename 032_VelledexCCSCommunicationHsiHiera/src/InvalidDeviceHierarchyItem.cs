/*
 * Node that records a Status and has no Name, because it derives from HierarchyItem directly.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Communication.Hsi.Hierarchy
{
    public class InvalidDeviceHierarchyItem : HierarchyItem
    {
        public Status Status { get; set; }
    }
}
