/*
 * Hierarchy node that adds a settable Name to the base item's host path, extra data and children.
 */
namespace Velledex.CCS.Communication.Hsi.Hierarchy
{
    public class DeviceHierarchyItem : HierarchyItem
    {
        public string Name { get; set; }
    }
}
