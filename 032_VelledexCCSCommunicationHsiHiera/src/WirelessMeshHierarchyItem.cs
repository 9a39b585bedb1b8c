/*
 * Named device node that adds no members, so only its type sets it apart from other device nodes.
 */
namespace Velledex.CCS.Communication.Hsi.Hierarchy
{
    public class WirelessMeshHierarchyItem : DeviceHierarchyItem
    {
    }
}
