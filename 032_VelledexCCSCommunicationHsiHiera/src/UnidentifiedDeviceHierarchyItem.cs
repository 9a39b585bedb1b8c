/*
 * Named device node that adds no members, so only its type marks it as unidentified.
 */
namespace Velledex.CCS.Communication.Hsi.Hierarchy
{
    public class UnidentifiedDeviceHierarchyItem : DeviceHierarchyItem
    {
    }
}
